/*
 * Fills and shows the book of found items. Initialize creates as many empty entries as
 * FindItemCount, AddListItem fills the next empty entry unless an entry with the same name exists,
 * and ClearListItem removes them all. Clicking an entry's icon copies its name, description and
 * images into the description view and outlines the entry, and ResetBook clears that view.
 * CurIndex is the next entry to fill and must stay below the number of entries created.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Zensator.DreamHistory
{
    public class Dh_UI_BookHandler : JWindow_base
    {
        [Serializable]
        public class NSetting
        {
            public GameObject Content;
            public GameObject ListItemPrefab;
            public GameObject NoticePopup;
            public Text Title;
            public Text Descript;
            public Image DescIconImage;
            public Image DescRealImage;
        }
        public NSetting Setting = new NSetting();

        public static Dh_UI_BookHandler Instance;
        private DhBook_ListItem _clickedBtn;
        public int CurIndex = 0;
        private void Awake()
        {
            Instance = this;
        }
        //초기화
        public void Initialize()//GameLevel이 불려올 때
        {
            for (int i = 0; i < DhWindow_MainGame.Instance.FindItemCount; i++)
            {
                AddListItem<DhBook_ListItem>(Setting.ListItemPrefab, Setting.Content.transform, true);
            }
        }

        public void AddListItem(DhStageGameLevel.NItemSetting item)
        {
            // Duplicates are found by comparing each entry's displayed name with the item's name;
            // a match leaves CurIndex unchanged.
            foreach (Transform child in Setting.Content.transform)
            {
                if (child.GetComponent<DhBook_ListItem>().Setting.Name.text.CompareTo(item.Name) == 0)
                {
                    return;//중복 방지
                }
            }
            Setting.Content.transform.GetChild(CurIndex).GetComponent<DhBook_ListItem>().Initialize(item);
            CurIndex++;
        }
        public void ClearListItem()
        {
            CurIndex = 0;//인덱스번호 초기화
            if (Setting.Content.transform.childCount == 0)
            {
                return;

            }

            foreach (Transform item in Setting.Content.transform)
            {
                // Destroy takes effect at the end of the frame, so the children are detached below
                // to stop counting at once.
                Destroy(item.gameObject);
            }
            Setting.Content.transform.DetachChildren();
        }
        
        public void ResetBook()
        {
            // The cast uses Unity's object check, so an outline is turned off only if the clicked
            // entry still exists.
            if ((bool)_clickedBtn) _clickedBtn.Setting.OutLine.SetActive(false);
            _clickedBtn = null;
            Setting.Title.text = "";
            Setting.Descript.text = "";
            Setting.DescIconImage?.gameObject?.SetActive(true);
            Setting.DescRealImage?.gameObject?.SetActive(false);
            // Both images are made transparent only when both are assigned.
            if (!Setting.DescIconImage || !Setting.DescRealImage) 
                return;
            Setting.DescIconImage.color = new Color(0, 0, 0, 0);
            Setting.DescRealImage.color = new Color(0, 0, 0, 0);
        }
        public void OnClickIcon()
        {
            // The clicked entry is the event system's currently selected object; entries still
            // without an icon sprite are ignored.
            DhBook_ListItem btnView = EventSystem.current.currentSelectedGameObject.GetComponent<DhBook_ListItem>();

            if (!btnView.Setting.Icon.sprite) return;

            Setting.DescIconImage.gameObject.SetActive(true);
            Setting.DescRealImage.gameObject.SetActive(false);

            // The first click only records the entry. On later clicks, the same name keeps the
            // outline, while a different name turns the previous outline off and makes this entry
            // the selected one.
            if(_clickedBtn == null) _clickedBtn = btnView;
            Setting.Title.text = btnView.Setting.Name.text;
            // Spaces become no-break spaces, so the Text component does not wrap the description
            // at them.
            Setting.Descript.text = btnView.Setting.Desc.text.Replace(' ', '\u00A0');
            Setting.DescIconImage.sprite = btnView.Setting.Icon.sprite;
            Setting.DescIconImage.color = new Color(255, 255, 255, 255);
            Setting.DescRealImage.sprite = btnView.Setting.RealImage.sprite;
            Setting.DescRealImage.color = new Color(255, 255, 255, 255);
            btnView.Setting.OutLine.SetActive(true);

            if (_clickedBtn.Setting.Name.text.CompareTo(btnView.Setting.Name.text) == 0)
                return;

            _clickedBtn.Setting.OutLine.SetActive(false);
            _clickedBtn = btnView;
        }
        public void OnClickImageChange()
        {
            // Entries without a real picture show a notice instead; otherwise the icon and real
            // picture views swap visibility.
            if (!Setting.DescRealImage.sprite)
            {
                Setting.NoticePopup.SetActive(true); return;
            }
            Setting.DescIconImage.gameObject.SetActive(!Setting.DescIconImage.gameObject.activeSelf);
            Setting.DescRealImage.gameObject.SetActive(!Setting.DescRealImage.gameObject.activeSelf);
        }
        //닫기버튼들
        public void OnClick_Close_Notice()
        {
            Setting.NoticePopup.SetActive(false);
        }
    }
}
