/*
 * Shows one entry of the found-items list. Initialize binds a data record, loads its icon and
 * shows a zero count, and each AddCount call raises the record's count toward its maximum and
 * refreshes the text. The name label appears on hover only while the icon is visible, and it hides
 * when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zensator.DreamHistory
{
    public class DhListItem_Item : JListItem_base, IPointerEnterHandler, IPointerExitHandler
    {
        #region CommonFunctions


        #region Setting

        [System.Serializable]
        public class NSetting
        {
            public Image Icon;
            public Image RealImage;
            public Text Count;
            public GameObject Check;

            public GameObject Name;
        }

        public NSetting Setting = new NSetting();

        #endregion

        public static DhListItem_Item Selected;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // The name appears only for an initialized slot, because Initialize is what activates
            // the icon.
            if (!Setting.Name.activeSelf && Setting.Icon.gameObject.activeSelf)
            {
                Setting.Name.SetActive(true);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Setting.Name.SetActive(false);
        }

        DhNetData_Item _netdata;

        #region Functions

        public override void Awake()
        {
            base.Awake();

            // Replaces any inspector value with the child named "Name", so the prefab must contain
            // such a child.
            Setting.Name = transform.Find("Name").gameObject;
        }


        public void Initialize(DhNetData_Item netdata)
        {
            _netdata = netdata;
            Setting.Icon.sprite = Resources.Load<Sprite>(netdata.ItemImgPath);
            // The text starts at 0, whatever count the record already holds.
            RefreshCountText(0);
            Setting.Icon.gameObject.SetActive(true);
            
            Setting.Count.gameObject.SetActive(true);

            Setting.Name.GetComponentInChildren<Text>().text = netdata.ItemName;
        }

        public void AddCount()
        {
            // Finds beyond MaxCount change nothing. With MaxCount 3 and Count 2, one call makes
            // Count 3, shows "3/3" and turns on the check mark; later calls return here.
            if(_netdata.Count >= _netdata.MaxCount)
            {
                return;
            }

            Debug.Log("OnClick_Item");
            _netdata.Count++;
            RefreshCountText(_netdata.Count);

            // The level's CheckFoundItemCompletely reads this check mark to decide whether the
            // item is complete.
            Setting.Check.SetActive(_netdata.Count >= _netdata.MaxCount);
        }

        public void RefreshCountText(int count)
        {
            Setting.Count.text = string.Format("{0}/{1}", count, _netdata.MaxCount); 
        }

        #endregion

        #endregion
    }
}
