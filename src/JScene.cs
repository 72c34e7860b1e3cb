using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Base of a scene's root object; JSceneManager activates one scene at a time.
    /// </summary>
    public class JScene : MonoBehaviour
    {
        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }
    }
}
