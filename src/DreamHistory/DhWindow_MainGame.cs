/*
 * Drives the in-game interface: the level, timer and score readout, the item slots, the popups and
 * the level guide panel. Awake gathers the popups into an array indexed by ePopupType so that
 * CloseAllPopups can hide them together. Most open handlers close the others and pause the level
 * through DhScene_MainGame, and their close handlers resume it. Initialize and Init_ItemData fill
 * the slots from the item data for the current stage and level and set FindItemCount, which
 * Dh_UI_BookHandler uses to size its list. Retry and stage-select actions run inside a screen
 * fade.
 */
using DG.Tweening;
using Zensator.DreamHistory;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Zensator.DreamHistory
{
    public class DhWindow_MainGame : JWindow_base
    {
        public static DhWindow_MainGame Instance;
        /// <summary>
        /// Full-screen blocker toggled by OnClickOnOff_ClickBlockWindow;
        /// ClickBlockWindow_ResultPopup is a separate blocker used only while the result popup
        /// appears.
        /// </summary>
        public GameObject ClickBlockWindow;
        public GameObject ClickBlockWindow_ResultPopup;
        /// <summary>
        /// Number of book entries for the current stage, set by Init_ItemData;
        /// Dh_UI_BookHandler.Initialize creates that many list entries.
        /// </summary>
        public int FindItemCount = 0;

        [Serializable]
        public class NPopupBase
        {
            public GameObject Root;
        }

        [Serializable]
        public class NGuidePopup : NPopupBase
        {
        }

        [Serializable]
        public class NRetryPopup : NPopupBase
        {
            public Text Score;
            public Text Timer;
        }

        [Serializable]
        public class NResultPopup : NPopupBase
        {
            public Text Score;
            public Text Timer;
        }
        
        [Serializable]
        public class NPausePopup : NPopupBase
        {
        }

        [Serializable]
        public class NRankPopup : NPopupBase
        {
        }

        [Serializable]
        public class NHelpPopup : NPopupBase
        {
        }
        [Serializable]
        public class NBookPopup : NPopupBase
        {
        }
        [Serializable]
        public class NDescriptPopup : NPopupBase
        {
        }


        [Serializable]
        public class NInformation
        {
            public Text Level;
            public Text Timer;
            public Text Score;
        }

        [Serializable]
        public class NItemWindow
        {
            public GameObject[] ListItemPrefabs;
        }

        [Serializable]
        public class NTutorialWindow
        {
            public GameObject WindowRoot;
            public Text TutorialText;
            public bool IsTutorial = true;
        }

        [Serializable]
        public class NUI_View_Handler
        {
            public GameObject Union_Interface;
            public GameObject GameMode_Normal;
            public GameObject Popups;

            public GameObject View_On;
            public GameObject View_Off;

            public GameObject ScroePoint;
        }

        [Serializable]
        public class NStageGuid
        {
            public GameObject GuidPanel;
        }

        [Serializable]
        public class NSlider
        {
            public Slider Slider;
        }


        public NGuidePopup GuidePopup = new NGuidePopup();
        public NRetryPopup RetryPopup = new NRetryPopup();
        public NResultPopup ResultPopup = new NResultPopup();
        public NPausePopup PausePopup = new NPausePopup();
        public NRankPopup RankPopup = new NRankPopup();
        public NHelpPopup HelpPopup = new NHelpPopup();
        public NBookPopup BookPopup = new NBookPopup();
        public NDescriptPopup DescriptPopup = new NDescriptPopup();

        public NInformation Information = new NInformation();
        public NItemWindow ItemWindow = new NItemWindow();
        public NTutorialWindow TutorialWindow = new NTutorialWindow();
        public NUI_View_Handler UI_View_Handler = new NUI_View_Handler();
        public NStageGuid StageGuid = new NStageGuid();
        public NSlider ZoomSlider = new NSlider();

        /// <summary>
        /// Max is not a popup but the count used to size _popups; GuidePopup has no entry, so
        /// CloseAllPopups leaves it alone.
        /// </summary>
        public enum ePopupType
        {
            Retry, Result, Pause, Rank, Help, Book, Descript, Max
        }

        protected NPopupBase[] _popups;

        public DhRoot Root { get { return DhRoot.Instance; } }
        public DhStageGameLevel StageGameLevel { get { return DhStageGameLevel.Instance; } }

        public override void Awake()
        {
            base.Awake();
            Instance = this;

            // Each slot is filled by its enum value, so a popup added to ePopupType needs a line
            // here or CloseAllPopups meets a null entry.
            _popups = new NPopupBase[(int)ePopupType.Max];
            _popups[(int)ePopupType.Retry] = RetryPopup;
            _popups[(int)ePopupType.Result] = ResultPopup;
            _popups[(int)ePopupType.Pause] = PausePopup;
            _popups[(int)ePopupType.Rank] = RankPopup;
            _popups[(int)ePopupType.Help] = HelpPopup;
            _popups[(int)ePopupType.Book] = BookPopup;
            _popups[(int)ePopupType.Descript] = DescriptPopup;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            // The zoom slider is shown only on mobile; its value becomes the camera's orthographic
            // size in OnValueChanged_CameraZoomInOut.
            ZoomSlider.Slider.gameObject.SetActive(JSceneManager.isMobile);
            RefreshWindow();
        }

        /// <summary>
        /// Shows the stage being played, and the timer and score.
        /// </summary>
        public void RefreshWindow()
        {
            Information.Level.text = $"Stage {DhNetDataCenter.Stage}";
            UpdateInformation();
        }

        //============================================================================
        public void Initialize(DhStageGameLevel gameLevel)
        {
            // Makes the whole interface visible again, in case the player hid it with the view
            // toggle.
            OnClickUIView_On();

            // Array.Clear nulls the old item settings before Init_ItemData replaces the array with
            // a new one.
            if (gameLevel.Setting.Items != null)
                Array.Clear(gameLevel.Setting.Items, 0, gameLevel.Setting.Items.Length);


            // Empties every slot's icon, count and check mark, so slots beyond this level's item
            // count stay blank.
            foreach (var item in ItemWindow.ListItemPrefabs)
            {
                DhListItem_Item.NSetting p = item.GetComponent<DhListItem_Item>().Setting;
                p.Icon.sprite = null;
                p.Count.text = "";
                p.Icon.gameObject.SetActive(false);
                p.Count.gameObject.SetActive(false);
                p.Check.gameObject.SetActive(false);
            }

            //=========================================================
            Init_ItemData(gameLevel);
        }
        
        public void Init_ItemData(DhStageGameLevel gameLevel)
        {

            // Items are looked up by stage and level, while FindItemCount below is looked up by
            // stage only.
            var itemInfos = DhDataInfoManager.FindItemsInStage(DhNetDataCenter.Stage, DhNetDataCenter.GameLevel);
            gameLevel.Setting.Items = new DhStageGameLevel.NItemSetting[itemInfos.Count];

            // Slot i is ItemWindow.ListItemPrefabs[i], so the prefab array must hold at least as
            // many slots as the level has items. The network item copy gets the type, key, count,
            // name and image path, while the setting also keeps the real image path and
            // description for the book.
            for (int i = 0; i < itemInfos.Count; i++)
            {   
                DhNetData_Item netData = new DhNetData_Item();
                DhStageGameLevel.NItemSetting item_set = gameLevel.Setting.Items[i] = new DhStageGameLevel.NItemSetting();
                netData.ItemType = item_set.ItemType = (eItemType)itemInfos[i].ItemType;

                netData.ItemKey = item_set.Key = itemInfos[i].Key;
                netData.MaxCount = item_set.MaxCount = itemInfos[i].MaxCount;
                netData.ItemName = item_set.Name = itemInfos[i].NameKR;
                netData.ItemImgPath = item_set.ImgPath = itemInfos[i].ImgPath;
                item_set.RealImgPath = itemInfos[i].RealImgPath;
                item_set.Descript = itemInfos[i].Desc;

                item_set.Slot = ItemWindow.ListItemPrefabs[i];
                item_set.Slot.GetComponent<DhListItem_Item>().Initialize(netData);
            }

            FindItemCount = DhDataInfoManager.GetFindItemCountInStage(DhNetDataCenter.Stage);
        }

        public override void OnDisable()
        {
            base.OnDisable();
            Dh_UI_BookHandler.Instance.ClearListItem();
            // Disabling the window also deactivates the main game scene object, whose OnDisable
            // destroys the level.
            DhScene_MainGame.Instance.gameObject?.SetActive(false);
        }

        //==========================================================================================
        public void Update()
        {
            // Refreshes the score and timer every frame while the window is active.
            UpdateInformation();
        }

        public void UpdateInformation()
        {
            Information.Score.text = $"{DhNetDataCenter.Score}";
            // Minutes and Seconds are components of the span, not totals: 125 s shows 02:05, and
            // 3725 s also shows 02:05 because the hour is dropped.
            TimeSpan ts = TimeSpan.FromSeconds(DhNetDataCenter.GameTimer);
            Information.Timer.text = $"{ts.Minutes:00}:{ts.Seconds:00}";
        }

        // ======================== 상단 UI
        public void OnClick_ToLobby()
        {
            Root.ChangeToLobby();
        }

        public void OnClickUIView_OnOff()
        {
            // View_On and View_Off are set from Union_Interface's state before it is flipped, so
            // these lines must stay above the toggle. With the interface shown, View_On goes off,
            // View_Off goes on, and then the interface hides. GameMode_Normal and Popups each flip
            // from their own state.
            DhGameSound.PlayEffect_ButtonClick();
            UI_View_Handler.View_On.SetActive(!UI_View_Handler.Union_Interface.activeSelf);
            UI_View_Handler.View_Off.SetActive(UI_View_Handler.Union_Interface.activeSelf);
            UI_View_Handler.Union_Interface.SetActive(!UI_View_Handler.Union_Interface.activeSelf);
            UI_View_Handler.GameMode_Normal.SetActive(!UI_View_Handler.GameMode_Normal.activeSelf);
            UI_View_Handler.Popups.SetActive(!UI_View_Handler.Popups.activeSelf);
        }
        public void OnClickUIView_On()
        {
            UI_View_Handler.View_On.SetActive(true);
            UI_View_Handler.View_Off.SetActive(false);
            UI_View_Handler.Union_Interface.SetActive(true);
            UI_View_Handler.GameMode_Normal.SetActive(true);
            UI_View_Handler.Popups.SetActive(true);
        }

        // ======================== 자동 UI
        public void CloseAllPopups()
        {
            // Hides each popup in _popups and the general click blocker;
            // ClickBlockWindow_ResultPopup is not touched.
            foreach (var popup in _popups)
            {
                popup.Root.SetActive(false);
            }
            OnClickOnOff_ClickBlockWindow(false);
        }

        public void OnClickToStageSelect()
        {
            DhGameSound.PlayEffect_ButtonClick();
            // Closing the popups and the window and opening the lobby with stage selection all
            // happen inside the fade callback.
            JSingleton<JWindowManager>.Instance.FadeOutIn(1f, () =>
            {
                CloseAllPopups();
                Close();
                OnClick_ToLobby();
                DhWindow_Lobby.Instance.OnClick_StageSelection();
            });
        }
        public void OnClickStage_Retry()
        {
            DhGameSound.PlayEffect_ButtonClick();
            // The book list is emptied before the level reloads, because OpenStage calls
            // Dh_UI_BookHandler.Initialize, which adds new entries. The level keeps its current
            // GameLevel, and play resumes 1 s after the restart.
            Dh_UI_BookHandler.Instance.ClearListItem();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1f, () =>
            {
                CloseAllPopups();
                DhScene_MainGame.Instance.RestartLevel();
                JScheduler.Instance.Schedule(1f, DhScene_MainGame.Instance.PlayLevel);
            });
        }
        public void OnClickOnOff_ClickBlockWindow(bool set)
        {
            ClickBlockWindow.SetActive(set);
        }

        public void OpenRetryPopup()
        {
            DhGameSound.PlayEffect_PopupRetry();
            // The level is paused before the popup opens, and the timer and score shown are copies
            // of the readout at that moment.
            DhScene_MainGame.Instance.PauseLevel();
            CloseAllPopups();
            RetryPopup.Root.SetActive(true);
            RetryPopup.Timer.text = Information.Timer.text;
            RetryPopup.Score.text = Information.Score.text;
        }

        public void OnClickRetry_Close()
        {
            Root.ChangeToLobby();
            Close();
        }
        // ======================== 결과
        public void OnclickResult_Open()
        {
            // This guard only applies once the popup is visible; during the 1 s delay,
            // OpenNextLevel no longer calls this because the stage is finished.
            if (ResultPopup.Root.activeSelf)
                return;

            // Everything inside runs 1 s later: the level pauses, and the result sound plays only
            // if OneCallSound is still false. ClickBlockWindow_ResultPopup then blocks input for
            // the popup's first 0.5 s.
            JScheduler.Instance.Schedule(1f, () =>
            {
                DhScene_MainGame.Instance.PauseLevel();
                if (DhScene_MainGame.Instance.OneCallSound == false)
                {
                    DhGameSound.PlayEffect_PopupResult(0.7f);
                    DhScene_MainGame.Instance.OneCallSound = true;
                }

                ClickBlockWindow_ResultPopup.SetActive(true);
                CloseAllPopups();
                ResultPopup.Root.SetActive(true);
                ResultPopup.Timer.text = Information.Timer.text;
                ResultPopup.Score.text = Information.Score.text;
                JScheduler.Instance.Schedule(0.5f, () => { ClickBlockWindow_ResultPopup.SetActive(false); });
            });


            // The stage-clear report is sent at once, not after the delay, and only for players
            // who are not logged in as guests.
            if (NetworkManager.isGuestLogin == false)
            {
                NetworkManager.StageClear(0, DhNetDataCenter.Stage, 0);
            }
        }

      
        public void OnClickResult_Close()
        {
            Root.ChangeToLobby();
            Close();
        }
        public void OnClickResult_Retry()
        {
            // Unlike OnClickStage_Retry, this returns to level 1 before the restart, so OpenStage
            // hides no earlier level's objects.
            DhNetDataCenter.GameLevel = 1;
            Dh_UI_BookHandler.Instance.ClearListItem();
            JSingleton<JWindowManager>.Instance.FadeOutIn(1f, () =>
            {
                CloseAllPopups();
                DhScene_MainGame.Instance.RestartLevel();
                JScheduler.Instance.Schedule(1f, DhScene_MainGame.Instance.PlayLevel);
            });
        }

        // ======================== 랭킹
        public void OnClickRank_Open()
        {
            // Unlike the other popups, the rank popup neither pauses the level nor closes the
            // others.
            RankPopup.Root.SetActive(true);
        }
        public void OnClickRank_Close()
        {
            RankPopup.Root.SetActive(false);
        }

        //중지
        public void OnClickPause_Open()
        {
            DhGameSound.PlayEffect_ButtonClick();
            CloseAllPopups();
            DhScene_MainGame.Instance.PauseLevel();
            PausePopup.Root.SetActive(true);
        }
        public void OnClickPause_Close()
        {
            DhGameSound.PlayEffect_ButtonClick();
            // Resuming restores the Playing state, object play and camera control before the popup
            // hides.
            DhScene_MainGame.Instance.PlayLevel();
            PausePopup.Root.SetActive(false);
        }

        // ======================== 도감
        public void OnClickBook_Open()
        {
            DhGameSound.PlayEffect_PopupInGameTopUIButton();
            CloseAllPopups();
            // The book's scroll content is moved back to a fixed position each time the book
            // opens.
            JUtil.GetRectTransform(Dh_UI_BookHandler.Instance.Setting.Content).anchoredPosition = new Vector3(-197.0016f, 0, 0);
            BookPopup.Root.SetActive(true);
            DhScene_MainGame.Instance.PauseLevel();
        }

        public void OnClickBook_Close()
        {
            DhGameSound.PlayEffect_ButtonClick();
            // ResetBook clears the selected entry and the description before the book hides and
            // play resumes.
            Dh_UI_BookHandler.Instance.ResetBook();
            BookPopup.Root.SetActive(false);
            DhScene_MainGame.Instance.PlayLevel();
        }

        public void OnClickHelp_Open()
        {
            DhGameSound.PlayEffect_HintButtonClick();
            CloseAllPopups();
            HelpPopup.Root.SetActive(true);
            DhScene_MainGame.Instance.PauseLevel();
        }

        public void OnClickHelp_Close()
        {
            DhGameSound.PlayEffect_ButtonClick();
            HelpPopup.Root.SetActive(false);
            Dh_UI_HelpHandler.Instance.ResetHelp();
            DhScene_MainGame.Instance.PlayLevel();
        }

        public void OnClickDescript_Open()
        {
            DhGameSound.PlayEffect_PopupDesc();
            CloseAllPopups();
            DescriptPopup.Root.SetActive(true);
            DhScene_MainGame.Instance.PauseLevel();
        }
        public void OnClickDescript_Close()
        {
            DhGameSound.PlayEffect_ButtonClick();
            Dh_UI_DescriptionHandler.Instance.SetImageActive(false);
            // Closing the description goes through CloseAllPopups, which also hides the click
            // blocker.
            CloseAllPopups();
            Dh_UI_DescriptionHandler.Instance.ResetDescriptData();
            DhScene_MainGame.Instance.PlayLevel();
        }

        public void StageGuide()
        {
            // On start, the panel is made transparent and shown, and the level is paused; it then
            // fades in over 0.8 s. On completion, a separate 1.2 s fade-out runs, after which the
            // panel hides and the stage description UI opens. Nothing here resumes the level.
            var GuidPanelCanvas = StageGuid.GuidPanel.GetComponent<CanvasGroup>();
            var text = StageGuid.GuidPanel.transform.GetComponentInChildren<Text>();

            // GameLevel 2 shows "2 Level".
            text.text = $"{DhNetDataCenter.GameLevel} Level";

            
            Sequence sequence = DOTween.Sequence();
            sequence.OnStart(() =>
            {
                GuidPanelCanvas.alpha = 0f;
                StageGuid.GuidPanel.SetActive(true);
                DhScene_MainGame.Instance.PauseLevel();
            })
            .Append(GuidPanelCanvas.DOFade(1, 0.8f).SetEase(Ease.InQuad))
            .OnComplete(() =>
            {
                GuidPanelCanvas.DOFade(0, 1.2f).SetEase(Ease.InQuad).onComplete += () =>
                {
                    StageGuid.GuidPanel.SetActive(false);
                    Dh_UI_DescriptionHandler.Instance.OnStageDescriptUI();
                };
            });
        }
       
        public void OnValueChanged_CameraZoomInOut(Camera unityCamera)
        {
            // The slider value is used directly as the orthographic size, so the slider's range
            // sets the zoom limits.
            unityCamera.orthographicSize = ZoomSlider.Slider.value;
        }
    }
}
