/*
 * Runs one stage of the hidden-object game. It lists the objects to find for the current level and
 * sets the camera zoom range for that level. Each frame it counts down the timer, reports whether
 * the level is cleared and turns left clicks into picks. A picked object is routed by item type to
 * a structure click, an image change, or OnObjectSelected, which updates the found-item slot, the
 * description popup, the O/X marker, the sound and the score. Instance is set in Awake so stage
 * objects can call back in, and the O and X markers live from OnEnable to OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

namespace Zensator.DreamHistory
{
    public class DhStageGameLevel : DhBaseObject
    {
        #region Common Functions

        /// <summary>
        /// Inspector description of one kind of item to find. Key matches DhStageObject.ItemKey,
        /// and Slot holds the DhListItem_Item that counts the finds.
        /// </summary>
        [System.Serializable]
        public class NItemSetting
        {
            public eItemType ItemType;
            public string Name;
            public int Key;
            public int MaxCount;
            public string ImgPath;
            public string RealImgPath;
            public string Descript;
            public GameObject Slot;

            public int Wrong_Key;
            public string Wrong_ImgPath;
            public string Wrong_RealImgPath;
            public string Wrong_Descript;

            [System.NonSerialized]
            public bool ShownDesc = false;          //정해진 개수 보다 더 많이 찾았을 경우 설명 중복으로 나오는 것 방지
        }

        [System.Serializable]
        public class NSetting
        {
            public NItemSetting[] Items;
            public GameObject[] GameLevels;

            public float GameTime = 90;
        }

        public static DhStageGameLevel Instance;

        public NSetting Setting = new NSetting();
        public DhCameraSetting CameraSetting = new DhCameraSetting();

        public Camera UnityCamera => DhScene_MainGame.Instance.UnityCamera;

        protected DhStageObject[] _toFindObjects;
        public DhStageObject[] ToFindObjects => _toFindObjects;

        protected JHeadUpDisplayCanvas _hudCanvas;

        protected bool _isEndStage = false;
        public bool IsEndStage => _isEndStage;

        public GameObject[] HeadUpDisplays;

        public virtual void Awake()
        {
            Instance = this;

            // Sets the level count that StageLevelCameraSet divides the zoom limit by; Unity runs
            // Awake before OnEnable, so it is ready in time.
            DhRoot.Instance.GameSetting.MaxLevelPerStage = Setting.GameLevels.Length;

            // Depends on DhNetDataCenter.GameLevel already being set, because the list is taken
            // from that level's object.
            RefreshFindObjectList();
        }

        public virtual void OnEnable()
        {
            DhWindow_MainGame.Instance.Initialize(this);
            DhScene_MainGame.Instance.Setting.CameraController.ResetCamera();

            StageLevelCameraSet(DhNetDataCenter.GameLevel);

            Initialize_HUD();
        }

        /// <summary>
        /// Scales the slider's upper zoom bound with the level: ZoomInterval = (MaxZoomLimit /
        /// level count) * level. With MaxZoomLimit 30 and 3 levels, level 2 gives 20. Level 1 gives
        /// 10 and then gets half of that added, for 15; it also snaps the orthographic size to 10
        /// and starts the camera's lerp zoom. The slider is then set to that bound, and the
        /// settings object is handed to the camera controller.
        /// </summary>
        public void StageLevelCameraSet(int level)
        {
            int maxLevel = DhRoot.Instance.GameSetting.MaxLevelPerStage;
            CameraSetting.ZoomInterval = (CameraSetting.MaxZoomLimit / maxLevel) * level;

            var zoomUI = DhWindow_MainGame.Instance.ZoomSlider.Slider;
            if (level == 1)
            {
                UnityCamera.orthographicSize = 10;
                CameraSetting.ZoomInterval = CameraSetting.ZoomInterval + (CameraSetting.ZoomInterval * 0.5f);
                UnityCamera.transform.GetComponent<DhCameraController>().SetLerpZoomInOut();
            }

            zoomUI.minValue = CameraSetting.MinZoomLimit;
            zoomUI.maxValue = CameraSetting.ZoomInterval;
            zoomUI.value = CameraSetting.ZoomInterval;

            DhScene_MainGame.Instance.Setting.CameraController.Setting = CameraSetting;
        }

        public virtual void OnDisable()
        {
            // Undoes Initialize_HUD: the canvas and both markers made in OnEnable are destroyed,
            // so a later enable builds fresh ones.
            JSingleton<JHeadUpDisplayManager>.Instance?.DestroyHudCanvas(_hudCanvas);
            for (int i = 0; i < _headUpDisplays.Length; i++)
            {
                Destroy(_headUpDisplays[i]);
            }
        }

        public virtual void Update()
        {
            // When the timer runs out, the state moves to Result, which stops CheckGameOver from
            // counting down or firing again.
            if (CheckGameOver())
            {
                DhNetDataCenter.GameTimer = 0;
                DhWindow_MainGame.Instance.OpenRetryPopup();
                DhNetDataCenter.GameState = eGameState.Result;
            }
            // Called every frame, and the clear result is passed on whether it is true or false.
            DhScene_MainGame.Instance.OpenNextLevel(CheckGameClear());

            // A click counts only on the press, not during a drag, and not while the pointer is
            // over UI by either check.
            if (Input.GetMouseButtonDown(0) && !JInputSystem.MouseDraging && !JInputSystem.IsPointerOverUI && !JUtil.IsPointerOverUI())
            {
                var selectedObject = PickStageObject(JInputSystem.MousePosition);
                if (!selectedObject) return;
                Debug.Log("PickStageObject.");
                #region Item Option

                // Structures and image-change objects have their own reactions; every other type
                // goes through the find and wrong logic.
                if (eItemType.Structure == selectedObject.Setting.ItemType)
                {
                    selectedObject.InteractiveClick();
                }
                else if (eItemType.ChangeImage == selectedObject.Setting.ItemType)
                {
                    selectedObject.ChangeTexturInfo();
                }
                else
                {
                    OnObjectSelected(selectedObject);
                }
                #endregion
            }
        }

        /// <summary>
        /// Clearing needs three things: every find-object of the level marked found, every item's
        /// ShownDesc set, and the description popup closed. On success it lifts the click block and
        /// marks the stage as ended.
        /// </summary>
        public virtual bool CheckGameClear()
        {
            if (_toFindObjects.All(m => m.UserFound))
            {
                if (Setting.Items.All(m => m.ShownDesc == true) && DhWindow_MainGame.Instance.DescriptPopup.Root.activeSelf == false)
                {
                    DhWindow_MainGame.Instance.OnClickOnOff_ClickBlockWindow(false);
                    _isEndStage = true;
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Every Stage have to timer
        /// </summary>
        /// <returns>Timer is end?</returns>
        public virtual bool CheckGameOver()
        {
            // The timer runs only while playing, so other states freeze it. Frame time is
            // subtracted each frame, and the level ends on the first frame the timer drops below
            // zero.
            if (DhNetDataCenter.GameState == eGameState.Playing)
            {
                DhNetDataCenter.GameTimer -= Time.deltaTime;
                if (DhNetDataCenter.GameTimer < 0f)
                {
                    return true;
                }
            }

            return false;
        }

        public virtual void AllObjectPlay(bool play)
        {
            // GetComponentsInChildren without arguments skips inactive objects, so found objects
            // that are already hidden are not touched.
            DhStageObject[] childs = transform.GetComponentsInChildren<DhStageObject>();

            for (int i = 0; i < childs.Length; i++)
            {
                if (childs[i].GetComponent<Animator>())
                {
                    // True sets speed 1 (play) and false sets 0 (freeze).
                    childs[i].GetComponent<Animator>().speed = System.Convert.ToInt32(play);
                }
            }
        }
        #region Item Action

        /// <summary>
        /// Returns true only for a to-find object that is not yet found and whose ItemKey matches
        /// an entry in Setting.Items. The result chooses the O or X marker and the sound, and
        /// decides whether score is added.
        /// </summary>
        public virtual bool OnObjectSelected(DhStageObject selectedObject, int screenIndex = 0)
        {
            bool _result = false;
            #region ToFind Item
            if (selectedObject != null && selectedObject.ToFindObject && !selectedObject.UserFound)
            {
                foreach (NItemSetting item in Setting.Items)
                {
                    // Only the first item with a matching key is handled, because of the break.
                    if (item.Key == selectedObject.ItemKey)
                    {
                        // The click block goes on before the description shows. It is lifted at
                        // once only when this item's description was already shown, so a repeat
                        // find does not leave input blocked.
                        DhWindow_MainGame.Instance.OnClickOnOff_ClickBlockWindow(true);
                        item.Slot.GetComponent<DhListItem_Item>().AddCount();

                        // The object is marked found now and hidden one second later.
                        selectedObject.OnUserFound(1f);
                        _result = true;
                        CheckFoundItemCompletely(item);
                        if (item.ShownDesc == true)
                        {
                            DhWindow_MainGame.Instance.OnClickOnOff_ClickBlockWindow(false);
                        }
                        Dh_UI_DescriptionHandler.Instance.ShowDescriptUI(item);
                        break;
                    }
                }
            }
            #endregion

            #region Not ToFind Item
            else if (selectedObject != null && !selectedObject.ToFindObject)
            {
                // A non-find object without a WrongKey gets only the X marker and the wrong sound.
                if (selectedObject.WrongKey != 0)
                {
                    DhDataInfo_Wrong _TargetWrongInfo = DhDataInfoManager.FindWorngItem(selectedObject.WrongKey);
                    Dh_UI_DescriptionHandler.Instance.ShowWrongDescriptUI(_TargetWrongInfo);
                    DhWindow_MainGame.Instance.OnClickOnOff_ClickBlockWindow(true);
                }
            }
            #endregion

            //HUD setting
            SetHUD(_result ? eHeadUpDisplayType.ODelete : eHeadUpDisplayType.XDelete, selectedObject);

            //Score setting
            if (_result)
            {
                DhGameSound.PlayEffect_FindItem();

                GameObject _scorePoint = DhWindow_MainGame.Instance.UI_View_Handler.ScroePoint;
                // The score is rebuilt from the displayed text. If the text reads 20 and the
                // object's Score is 10, Score becomes 30 and the text shows 30.
                DhNetDataCenter.Score = _scorePoint.GetComponent<Text>().text.ToInt() + selectedObject.Setting.Score;
                _scorePoint.GetComponent<Text>().text = DhNetDataCenter.Score.ToString();
            }
            else
            {
                DhGameSound.PlayEffect_WrongItem();
            }

            return _result;
        }

        #endregion

        #region Stage Object

        /// <summary>
        /// Gives the world point under a screen position and returns true, or gives zero and
        /// returns false when the ray hits nothing.
        /// </summary>
        public bool PickPosition(Vector3 scnPos, out Vector3 position)
        {
            RaycastHit hit;
            if (JUtil.RaycastScreen(UnityCamera, scnPos, out hit))
            {
                position = hit.point;
                return true;
            }
            position = Vector3.zero;
            return false;
        }

        public DhStageObject PickStageObject(Vector3 scnPos)
        { 
            // Takes the nearest hit. With no hits, FirstOrDefault yields a default hit whose
            // transform is null, which returns null below.
            RaycastHit hit = JUtil.RaycastAllScreen(UnityCamera, scnPos).OrderBy(m => m.distance).FirstOrDefault();

            if (null == hit.transform)
                return null;

            // Searching the parents lets a click on a child collider resolve to the stage object
            // that owns it.
            var stageObj = hit.transform.GetComponentInParent<DhStageObject>();

            if (null != stageObj)
                return stageObj;

            return null;
        }

        #endregion

        #region PopupContents Action

        public void RefreshFindObjectList()
        {
            // GameLevel counts from 1, so level 1 reads GameLevels[0]; objects with ToFindObject
            // false are left out.
            _toFindObjects = Setting.GameLevels[DhNetDataCenter.GameLevel - 1].GetComponentsInChildren<DhStageObject>().Where(m => m.ToFindObject).ToArray();
        }

        /// <summary>
        /// An item is complete when its slot's check mark is on, which AddCount sets once the count
        /// reaches MaxCount. Only then is it passed to the book, and each later call for a
        /// completed item passes it again.
        /// </summary>
        public bool CheckFoundItemCompletely(NItemSetting item)
        {
            //아이템 전부 찾았는지 유무 체크
            if (!item.Slot.GetComponent<DhListItem_Item>().Setting.Check.gameObject.activeSelf) return false;

            //아이템 도감 등록
            Dh_UI_BookHandler.Instance.AddListItem(item);

            return true;
        }

        #endregion

        #region DisplayUp UI

        /// <summary>
        /// Indexed by eHeadUpDisplayType: one marker for a correct pick and one for a wrong pick.
        /// </summary>
        private GameObject[] _headUpDisplays = new GameObject[2];

        public void Initialize_HUD()
        {
            _hudCanvas = JSingleton<JHeadUpDisplayManager>.Instance.MakeHudCanvas(eHudType.World3D, DhRoot.Instance.Manager.MainCanvas, UnityCamera);

            GameObject[] _spriteObjs = new GameObject[2];
            _spriteObjs[(int)eHeadUpDisplayType.ODelete] = Resources.Load<GameObject>("01. Gui/Label_O");
            _spriteObjs[(int)eHeadUpDisplayType.XDelete] = Resources.Load<GameObject>("01. Gui/Label_X");

            Transform _parent = DhRoot.Instance.Manager.MainCanvas.transform;
            _headUpDisplays[(int)eHeadUpDisplayType.ODelete] = Instantiate(_spriteObjs[(int)eHeadUpDisplayType.ODelete], Vector3.zero, Quaternion.identity, _parent);
            _headUpDisplays[(int)eHeadUpDisplayType.XDelete] = Instantiate(_spriteObjs[(int)eHeadUpDisplayType.XDelete], Vector3.zero, Quaternion.identity, _parent);
            for (int i = 0; i < _headUpDisplays.Length; i++)
            {
                // Each marker is bound to the new canvas and starts hidden until SetHUD shows it.
                _headUpDisplays[i].GetComponent<JHeadUpDisplay>().HudCanvas = _hudCanvas;
                _headUpDisplays[i].SetActive(false);
            }

        }

        /// <summary>
        /// Structures never get a marker. Otherwise the one shared marker for hudType moves to the
        /// target's first child transform, is shown, and is given a display time, 1 second by
        /// default.
        /// </summary>
        public void SetHUD(eHeadUpDisplayType hudType, DhStageObject target, float time = 1f)
        {
            if (target.Setting.ItemType == eItemType.Structure) return;

            GameObject _targetHUDObj = _headUpDisplays[(int)hudType];
            JHeadUpDisplay _targetHUD = _targetHUDObj.GetComponent<JHeadUpDisplay>();
            if (target != null)
            {
                _targetHUD.TargetTM = target.transform.GetChild(0);
            }
            _targetHUDObj.SetActive(target != null);
            _targetHUD.Timer = time;
        }
        #endregion

        #endregion
    }
}
