/*
 * One entry in the book list. Awake takes the Image on the entry's own object as the real picture.
 * Initialize fills the icon, name and description from an item setting, and it loads the real
 * picture's sprite when a path is given.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamHistory {
    public class DhBook_ListItem : JListItem_base
	{
        [Serializable]
        public class NSetting
        {
            public Image Icon;
            public Text Desc;
            public Text Name;
            public Image RealImage;
            public GameObject OutLine;
        }
        public NSetting Setting = new NSetting();
        public static DhListItem_Item Selected;

        public override void Awake()
        {
            base.Awake();

            Setting.RealImage = gameObject.GetComponent<Image>();
        }
        public void Initialize(DhStageGameLevel.NItemSetting data)
        {

            Setting.Icon.sprite = Resources.Load<Sprite>(data.ImgPath);
            Setting.Icon.color = new Color32(255, 255, 255, 255);
            Setting.Name.text = data.Name;
            Setting.Desc.text = data.Descript;
            if(data.RealImgPath != "")
            {
                Setting.RealImage.sprite = Resources.Load<Sprite>(data.RealImgPath);
                // Alpha zero keeps the loaded picture hidden on the entry itself;
                // Dh_UI_BookHandler.OnClickIcon later copies its sprite into the description view.
                Setting.RealImage.color = new Color32(0, 0, 0, 0);
            }
        }
    }
}
