/*
 * Drives the lobby window and its login, guest login, sign-up, lobby select, stage, rank and info
 * popups. Awake fills an array indexed by ePopupType, so OpenPopup can show one popup and hide the
 * rest. Button handlers play a click sound and then open or close popups. Login either jumps
 * straight to a stage number read from the URL or opens lobby select, and choosing a stage resets
 * the level to 1 and fades into the main game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zensator.DreamHistory
{
    public class DhWindow_Lobby : JWindow_base
    {
        #region Common Functions


        public static DhWindow_Lobby Instance;
        public DhScene_Lobby _sceneLobby;
        protected NPopupBase[] _popups;
        protected int _selectedStage;

        public override void Awake()
        {
            base.Awake();

            Instance = this;

            // Max is the number of popup kinds, so the array has one slot per type, each filled
            // from the serialized popup field of that type.
            _popups = new NPopupBase[(int)ePopupType.Max];
            _popups[(int)ePopupType.Login] = LoginPopup;
            _popups[(int)ePopupType.SignUp] = SignUpPopup;
            _popups[(int)ePopupType.GuestLogin] = GuestLoginPopup;
            _popups[(int)ePopupType.LobbySelect] = LobbySelectPopup;
            _popups[(int)ePopupType.Stage] = StagePopup;
            _popups[(int)ePopupType.Rank] = RankPopup;
            _popups[(int)ePopupType.Info] = InfoPopup;
        }



        public override void OnEnable()
        {
            // Every popup starts hidden when the window is enabled.
            CloseAllPopup();
            DhGameSound.PlayBGM_Lobby();
            _sceneLobby.gameObject?.SetActive(true);

            if(DhRoot.Instance != null)
            {
                // Points the shared main canvas at the lobby camera; this is skipped when no
                // DhRoot exists.
                DhRoot.Instance.Manager.MainCanvas.worldCamera = _sceneLobby.SceneCamera;
            }
        }

        /// <summary>
        /// Activates the window first, then leaves exactly one popup root active: the one whose
        /// index equals popupType. Passing Max hides all of them.
        /// </summary>
        public void OpenPopup(ePopupType popupType)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < _popups.Length; i++)
            {
                _popups[i].Root.SetActive((int)popupType == i);
            }
        }

        public void CloseAllPopup()
        {
            foreach (var popup in _popups)
                popup.Root?.SetActive(false);
        }

        public void CloseAndGoToLobbySelect()
        {
            DhGameSound.PlayEffect_ButtonClick();
            CloseAllPopup();
            OpenPopup(ePopupType.LobbySelect);
        }



        public void OnClick_StageSelection()
        {
            OpenPopup(ePopupType.Stage);
        }

        public void OnClick_LobbyToStageSelection()
        {
            DhGameSound.PlayEffect_ButtonClick();
            OpenPopup(ePopupType.Stage);
        }


        public void OnClick_ClosePopup()
        {
            CloseAllPopup();
        }






        #region Login System

        /// <summary>
        /// Login ui
        /// </summary>
        [System.Serializable]
        public class NLoginPopup : NPopupBase
        {
            public InputField UserID;
            public InputField UserPassword;
        }

        [System.Serializable]
        public class NGuestLoginPopup : NPopupBase
        {
            public int Grade;
            public GameObject Open;
        }

        [System.Serializable]
        public class NSignUpPopup : NPopupBase
        {
            public GameObject SingupPanel;
            public InputField UserID;
            public InputField NickName;
            public InputField Password;
            public InputField CheckPassword;
            public InputField EMail;
        }

        [System.Serializable]
        public class NLobbySelectPopup : NPopupBase
        {

        }

        [System.Serializable]
        public class NStagePopup : NPopupBase
        {


        }

        [System.Serializable]
        public class NRankPopup : NPopupBase
        {
            public Transform ListViewRoot;
            public GameObject ListViewPrefab;
            public GameObject Open;
        }

        [System.Serializable]
        public class NInfoPopup : NPopupBase
        {
            /// <summary>
            /// Text values for the info popup, all held as strings, including the score and the
            /// difficulty.
            /// </summary>
            public string School;
            public string Grade;
            public string Name;
            public string Number;
            public string Teacher;
            public string HighScore;
            public string HighestDifficulty;
        }


        [System.Serializable]
        public class NPopupBase
        {
            public GameObject Root;

        }

        /// <summary>
        /// Values index the popup array, and Max must stay last because it sets the array's size.
        /// </summary>
        public enum ePopupType
        {
            Login,
            GuestLogin,
            SignUp,
            LobbySelect,
            Stage,
            Rank,
            Info,
            Max
        }

        public NLoginPopup LoginPopup = new NLoginPopup();
        public NGuestLoginPopup GuestLoginPopup = new NGuestLoginPopup();
        public NSignUpPopup SignUpPopup = new NSignUpPopup();

        public NLobbySelectPopup LobbySelectPopup = new NLobbySelectPopup();
        public NStagePopup StagePopup = new NStagePopup();
        public NRankPopup RankPopup = new NRankPopup();
        public NInfoPopup InfoPopup = new NInfoPopup();

        /// <summary>
        /// Logs in only if not already logged in, then clears the popups. A stage number above 0
        /// from the URL goes straight to that stage; 0 or less opens lobby select.
        /// </summary>
        public void OnClickLogin_Open()
        {
            if (!NetworkManager.isLogin)
            {
                NetworkManager.Login();
            }
            CloseAllPopup();
            int targetStage = JUtil.GetStageInUrl();
            if (targetStage > 0)
            {
                OnClickStage_Select(targetStage);
            }
            else
            {
                OpenPopup(ePopupType.LobbySelect);
            }
            DhGameSound.PlayEffect_ButtonClick();
        }
        /// <summary>
        /// Closes only the login root; other popups keep their state.
        /// </summary>
        public void OnClickLogin_Close() { DhGameSound.PlayEffect_ButtonClick(); _popups[(int)ePopupType.Login].Root.SetActive(false); }

        /// <summary>
        /// These Open/Close handlers toggle a popup root directly, without OpenPopup, so other
        /// popups stay as they are.
        /// </summary>
        public void OnClickGuestLogin_Open() { DhGameSound.PlayEffect_ButtonClick(); _popups[(int)ePopupType.GuestLogin].Root.SetActive(true); }
        /// <summary>
        /// Also hides the guest menu, so the popup reopens with it closed.
        /// </summary>
        public void OnClickGuestLogin_Close() { DhGameSound.PlayEffect_ButtonClick(); GuestLoginPopup.Open.SetActive(false); _popups[(int)ePopupType.GuestLogin].Root.SetActive(false); }

        public void OnClickGuestLogin_MenuOpen() { DhGameSound.PlayEffect_ButtonClick(); GuestLoginPopup.Open.SetActive(true); }
        public void OnClickGuestLogin_MenuClose() { DhGameSound.PlayEffect_ButtonClick(); GuestLoginPopup.Open.SetActive(false); }

        public void OnClickSignUp_Open() { DhGameSound.PlayEffect_ButtonClick(); _popups[(int)ePopupType.SignUp].Root.SetActive(true); }
        public void OnClickSignUp_Close() { DhGameSound.PlayEffect_ButtonClick(); _popups[(int)ePopupType.SignUp].Root.SetActive(false); }

        public void OnClickLobbySelect_Open()
        {
            CloseAllPopup();
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
            OpenPopup(ePopupType.LobbySelect);            
        }
        public void OnClickLobbySelect_Close()
        {
            CloseAllPopup();
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
        }



        /// <summary>
        /// Stage is taken as given, and GameLevel is reset to 1 so the main game starts on the
        /// first level of the chosen stage.
        /// </summary>
        public void OnClickStage_Select(int stage)
        {
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
            DhNetDataCenter.Stage = stage;
            DhNetDataCenter.GameLevel = 1;

            // The scene change runs inside the fade callback, after the first half of the 1 second
            // fade; the level is paused 1 second later, through the main game Instance of that
            // moment.
            JSingleton<JWindowManager>.Instance.FadeOutIn(1f, () =>
            {
                JSceneManager.Instance.ChangeScene("DhScene_MainGame").WrapErrors();
                // Closes this window in the same callback that starts the scene change.
                Close();
                JScheduler.Instance.Schedule(1f, () => DhScene_MainGame.Instance.PauseLevel());
            });


        }




        public void OnClickInfo_Open()
        {
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
            OpenPopup(ePopupType.Info);
        }

        public void OnClickRank_Open()
        {
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
            OpenPopup(ePopupType.Rank);
        }

        public void OnClickRank_MenuOpen()
        {
            JSoundManager.Instance.PlayEffectSync("ButtonClick");
            RankPopup.Open.SetActive(true);
        }
        public void OnClickRank_MenuClose()
        {
            // Unlike the other rank handlers, closing the menu plays no sound.
            RankPopup.Open.SetActive(false);
        }

        public void OnClick_Exit()
        {
            // Tells NetworkManager the game is quitting before asking the application to quit.
            NetworkManager.QuitGame(true);
            Application.Quit();
        }

        #endregion



        #endregion

    }

}
