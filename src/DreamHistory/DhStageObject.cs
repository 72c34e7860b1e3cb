/*
 * Behaviour for a clickable object in a stage. On wake it loads an animator controller chosen by
 * item type and starts a state at a random point. Structures disable their listed objects'
 * colliders on enable and turn them back on when clicked on the right level. Image-change objects
 * step through sprites and, past the last one, pass themselves to the level's OnObjectSelected.
 * OnUserFound marks a found object and hides it after a delay.
 */
using UnityEngine;


namespace Zensator.DreamHistory
{
    public class DhStageObject : DhBaseObject
    {
        #region Common Functions

        /// <summary>
        /// A WrongKey of 0 means there is no wrong-answer description; ItemKey matches
        /// NItemSetting.Key in the level.
        /// </summary>
        [System.Serializable]
        public class NSetting
        {
            public int WrongKey = 0;
            public bool ToFindObject = true;
            public int ItemKey = -1;
            public int Score = 10;
            public eItemType ItemType = eItemType.Max;
            public string SelectAniName = "";       //아이템 선택 애니메이션 이름, 값 없으면 랜덤 시작
        }

        /// <summary>
        /// Used by structure and image-change objects. InitLayer is overwritten with the sprite's
        /// sorting order on enable, and TextureIndex advances with each image change.
        /// </summary>
        [System.Serializable]
        public class NInteractive
        {
            public int InitLayer = 0;
            public int ActiveGameLevel = 0;
            public int ChangeLayer = 0;
            public DhStageObject[]  HideObjects = null;

            public Sprite[] TextureInfo = null;
            public int TextureIndex = 0;

        }

        public NSetting Setting = null;
        public NInteractive InteractiveSetting = null;
        public bool ToFindObject => Setting.ToFindObject;
        public int ItemKey => Setting.ItemKey;
        public int WrongKey => Setting.WrongKey;

        protected bool _userFound;
        public bool UserFound { get => _userFound; set => _userFound = value; }

        private Animator _animator;

        public virtual void Awake()
        {

            _animator = GetComponent<Animator>();

            string fileName = "temp";

            // People and Item types get their own controllers. Every other type keeps the "temp"
            // name and plays only if a controller of that name loads.
            switch (Setting.ItemType)
            {
                case eItemType.People: fileName = "01. PeopleAnimationInfo/People_Animator"; break;
                case eItemType.Item: fileName = "02. ItemAnimationInfo/Item_Animator"; break;
                default: break;
            }

            // Objects without an Animator, or whose controller fails to load, skip the animation
            // setup.
            if (!_animator) return;

            _animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("06. Animator/" + fileName);
            if (!_animator.runtimeAnimatorController) return;

            // The random state name comes from the animator's parameter list, so it plays only if
            // a state of the same name exists. ranTime is a whole step from 0 to 9 times 0.1, a
            // start point between 0.0 and 0.9 of the clip.
            int ranIndex = Random.Range(0, _animator.parameterCount);
            string ranAniName = _animator.GetParameter(ranIndex).name;
            float ranTime = Random.Range(0, 10) * 0.1f;
            if (Setting.SelectAniName != "")
            {
                _animator.Play(Setting.SelectAniName, 0, ranTime);
            }
            else
            {
                _animator.Play(ranAniName, 0, ranTime);
            }
        }

        public virtual void OnEnable()
        {
            if (eItemType.Structure == Setting.ItemType)
            {
                InteractiveSet();
            }
        }

        public virtual void OnUserFound(float timer = 0f)
        {
            Debug.Log("OnUserFound");
            // Found is set at once, so repeat clicks are ignored during the delay. With the
            // default timer of 0, hiding is scheduled with no delay.
            _userFound = true;

            JScheduler.Instance.Schedule(timer, () => { gameObject.SetActive(false); });
        }


        public void InteractiveSet()
        {
            // Stores the current sorting order, then disables the hidden objects' colliders so
            // they can't be picked until InteractiveClick turns them back on.
            InteractiveSetting.InitLayer = GetComponent<SpriteRenderer>().sortingOrder;

            for (int i = 0; i < InteractiveSetting.HideObjects.Length; i++)
            {
                InteractiveSetting.HideObjects[i].GetComponentInChildren<BoxCollider>().enabled = false;
            }
        }

        public void InteractiveClick()
        {
            // Works only on the level named in ActiveGameLevel; clicks on other levels do nothing.
            if (InteractiveSetting.ActiveGameLevel != DhNetDataCenter.GameLevel) return;

            GetComponent<SpriteRenderer>().sortingOrder = InteractiveSetting.ChangeLayer;
            // Disabling its own collider makes the structure unclickable after one use.
            GetComponent<BoxCollider>().enabled = false;
            for (int i = 0; i < InteractiveSetting.HideObjects.Length; i++)
            {
                InteractiveSetting.HideObjects[i].GetComponentInChildren<BoxCollider>().enabled = true;
            }

            if (WrongKey != 0)
            {
                DhDataInfo_Wrong _TargetWrongInfo = DhDataInfoManager.FindWorngItem(WrongKey);
                Dh_UI_DescriptionHandler.Instance.ShowWrongDescriptUI(_TargetWrongInfo);
                DhWindow_MainGame.Instance.OnClickOnOff_ClickBlockWindow(true);
            }
        }

        public bool ChangeTexturInfo()
        {
            // With two sprites, the first click shows sprite 0 and the second shows sprite 1. The
            // third click finds index 2 past the end and sends the object to OnObjectSelected, as
            // does every later click, since the index is not reset.
            if (InteractiveSetting.TextureInfo.Length - 1 < InteractiveSetting.TextureIndex)
            {
                DhStageGameLevel.Instance.OnObjectSelected(GetComponent<DhStageObject>());
                return false;
            }

            GetComponentInChildren<SpriteRenderer>().sprite = InteractiveSetting.TextureInfo[InteractiveSetting.TextureIndex];
            InteractiveSetting.TextureIndex++;

            return true;
        }
        #endregion

    }
}
