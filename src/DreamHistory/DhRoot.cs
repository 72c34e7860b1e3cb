/*
 * Holds the game's root. On Awake it becomes the static Instance and loads the data table from
 * Resources, and on Start it asks JSceneManager to change to the lobby scene by name. It also
 * carries both scenes, the main canvas and a per-stage level limit.
 */
using System;
using UnityEngine;

namespace Zensator.DreamHistory
{
    /// <summary>
    /// The start: loads the data table and opens the lobby scene.
    /// </summary>
    public class DhRoot : MonoBehaviour
    {
        [Serializable]
        public class NManager
        {
            public Canvas MainCanvas;
        }

        [Serializable]
        public class NGameSetting
        {
            public int MaxLevelPerStage = 3;
        }

        public static DhRoot Instance;

        public DhScene_Lobby Scene_Lobby;
        public DhScene_MainGame Scene_MainGame;
        public NManager Manager = new NManager();
        public NGameSetting GameSetting = new NGameSetting();

        public void Awake()
        {
            Instance = this;

            // Awake runs before Start, so the table is loaded before the lobby opens.
            DhDataInfoManager.LoadAll(Resources.Load<TextAsset>("99. DataInfo/DataTable"));
        }

        public void Start()
        {
            ChangeToLobby();
        }

        public void ChangeToLobby()
        {
            JSceneManager.Instance.ChangeScene(Scene_Lobby.name).WrapErrors();
        }
    }
}
