using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public class JSceneManager : MonoBehaviour
    {
        public static JSceneManager Instance;
        public static bool isMobile { get { return Application.isMobilePlatform; } }

        /// <summary>
        /// The scene objects; a scene is named by its object.
        /// </summary>
        public JScene[] Scenes;

        public void Awake()
        {
            Instance = this;
        }

        /// <summary>
        /// Deactivates the other scenes, then activates the one named, before the task returns.
        /// </summary>
        public Task ChangeScene(string sceneName)
        {
            foreach (var scene in Scenes)
            {
                if (scene.name != sceneName)
                    scene.gameObject.SetActive(false);
            }
            foreach (var scene in Scenes)
            {
                if (scene.name == sceneName)
                    scene.gameObject.SetActive(true);
            }
            return Task.CompletedTask;
        }
    }
}
