/*
 * Plays the lobby background music and shows the lobby window while this scene is enabled, and
 * hides the window again when it is disabled.
 */
using UnityEngine;
using UnityEngine.Events;


namespace Zensator.DreamHistory
{
    public class DhScene_Lobby : JScene
    {
        public GameObject Window_Lobby;
        public Camera SceneCamera;

        #region Common Functions


        public override void OnEnable()
        {
            base.OnEnable();

            JSoundManager.Instance.PlayBGM("Lobby");
            Window_Lobby?.SetActive(true);
        }

        public override void OnDisable()
        {
            base.OnDisable();

            Window_Lobby?.SetActive(false);
        }

        #endregion
        
    }
}
