/*
 * Runs the main game scene: enabling it opens the current stage at level 1 and starts its music,
 * and disabling it destroys the loaded level. OpenStage replaces the level prefab and resets the
 * timing, window, camera and the book and help handlers. PlayLevel and PauseLevel switch the game
 * state, the level's objects and camera control together. OpenNextLevel moves to the next level
 * inside a stage and opens the result popup once the last level is passed; Awake publishes the
 * static Instance used by the window and handlers.
 */
using Zensator.DreamHistory;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamHistory
{
    public class DhScene_MainGame : JScene
    {
        public static DhScene_MainGame Instance;
        [Serializable]
        public class NSetting
        {
            public DhCameraController CameraController;
            public DhWindow_MainGame Window_MainGame;
        }
        public NSetting Setting = new NSetting();

        /// <summary>
        /// Set once the result sound has played; RestartLevel clears it so the sound can play again
        /// after a retry.
        /// </summary>
        public bool OneCallSound = false;

        public DhRoot Root { get { return DhRoot.Instance; } }
        
        public Camera Camera;

        DhStageGameLevel _gameLevelRoot;
        public DhStageGameLevel GetGameLevel { get { return _gameLevelRoot; } }

        public Camera UnityCamera => Setting.CameraController.UnityCamera;

        public void Awake()
        {
            Instance = this;
        }

        public override void OnEnable()
        {
            base.OnEnable();

            DhRoot.Instance.Manager.MainCanvas.worldCamera = Camera;
            Setting.Window_MainGame.gameObject.SetActive(true);

            // Set before OpenStage so the loop there that hides objects of earlier levels runs
            // zero times on entry.
            DhNetDataCenter.GameLevel = 1;


            OpenStage(DhNetDataCenter.Stage);

            
            DhGameSound.PlayBGM_Stage(DhNetDataCenter.Stage);
        }

        public override void OnDisable()
        {
            if (_gameLevelRoot != null)
            {
                Destroy(_gameLevelRoot.gameObject);
            }
            // Unity's null check, because the window may already be destroyed when Unity tears the
            // scene down.
            if (Setting?.Window_MainGame != null)
                Setting.Window_MainGame.gameObject.SetActive(false);
            base.OnDisable();
        }

        public void OpenStage(int stage)
        {
            DhNetDataCenter.Stage = stage;

            if (_gameLevelRoot != null)
            {
                // Destroy waits for the end of the frame; inactive, the old level stops its Update
                // (and its clear check) at once.
                _gameLevelRoot.gameObject.SetActive(false);
                Destroy(_gameLevelRoot.gameObject);
            }

            // The stage number is padded to two digits, so stage 3 loads "02. Levels/GameLevel03"
            // and stage 12 loads "GameLevel12".
            var prefab = Resources.Load<GameObject>($"02. Levels/GameLevel{stage:00}");
            _gameLevelRoot = Instantiate(prefab, Vector3.zero, Quaternion.identity, this.transform).GetComponent<DhStageGameLevel>();
            
            DhNetDataCenter.InitGameLevel(_gameLevelRoot.Setting.GameTime);

            Setting.Window_MainGame.RefreshWindow();

            var cameraController = UnityCamera.transform.GetComponent<DhCameraController>();
            cameraController.SetLerpZoomInOut();
            cameraController.SetLerpPostion();
            DhWindow_MainGame.Instance.StageGuide();
            
            Dh_UI_BookHandler.Instance.Initialize();
            Dh_UI_HelpHandler.Instance.Initialize();

            // Objects of levels already passed stay hidden on reload: with GameLevel 3, every
            // DhStageObject under GameLevels[0] and [1] is deactivated. This goes through
            // DhStageGameLevel.Instance, not _gameLevelRoot.
            for (int i = 0; i < DhNetDataCenter.GameLevel - 1; i++)
            {
                foreach (var item in DhStageGameLevel.Instance.Setting.GameLevels[i].GetComponentsInChildren<DhStageObject>())
                {
                    item.gameObject.SetActive(false);
                }
            }
        }

        public void PlayLevel()
        {
            DhNetDataCenter.GameState = eGameState.Playing;
            DhStageGameLevel.Instance.AllObjectPlay(true);
            UnityCamera.transform.GetComponent<DhCameraController>().Setting.CameraAction = true;
        }
        public void PauseLevel()
        {
            DhNetDataCenter.GameState = eGameState.Pause;
            DhStageGameLevel.Instance.AllObjectPlay(false);
            UnityCamera.transform.GetComponent<DhCameraController>().Setting.CameraAction = false;
        }
        public void RestartLevel()
        {
            // Keeps DhNetDataCenter.GameLevel as it is; OnClickResult_Retry sets it to 1 first so
            // the stage restarts from its first level.
            OneCallSound = false;
            OpenStage(DhNetDataCenter.Stage);
        }

        //============================================================================
        public bool OpenNextLevel(bool clear, int selctLevel = 0)
        {
            // Returns true only when a next level inside the stage was set up. A non-zero
            // selctLevel jumps straight to that level instead of adding one.
            if (!clear) return false;
            // Once the stage is finished or the result popup is open, later clear events are
            // ignored so the level cannot advance twice.
            if (DhWindow_MainGame.Instance.ResultPopup.Root.activeSelf || DhNetDataCenter.GameLevel > Root.GameSetting.MaxLevelPerStage)
            {
                return false;
            }

            
            if (selctLevel != 0) 
            {
                DhNetDataCenter.GameLevel = selctLevel;
            }
            else
            {
                DhNetDataCenter.GameLevel++;
            }
            
            // Example with MaxLevelPerStage 3: clearing level 3 makes GameLevel 4, which opens the
            // result popup and returns false. GameLevel then stays above the maximum, so the guard
            // above rejects later calls.
            if (DhNetDataCenter.GameLevel > Root.GameSetting.MaxLevelPerStage)  //한 스테이지에 레벨의 최대치
            {
                DhWindow_MainGame.Instance.OnclickResult_Open();
                Debug.Log("Last Level");
                return false;
            }

            DhCameraController _camera = UnityCamera.transform.GetComponent<DhCameraController>();
            // Rebuilds the item slots for the new level, then refreshes the level's find list and
            // camera before the guide panel announces the level.
            DhWindow_MainGame.Instance.Initialize(GetGameLevel);
            DhStageGameLevel.Instance.RefreshFindObjectList();
            DhStageGameLevel.Instance.StageLevelCameraSet(DhNetDataCenter.GameLevel);
            _camera.SetLerpPostion();
            _camera.SetLerpZoomInOut();
            DhWindow_MainGame.Instance.StageGuide();

            return true;
        }
    }
}
