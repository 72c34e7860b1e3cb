/*
 * Fills the popup's title, subtitle, text and image from a found item, a decoy's wrong data or the
 * current level's story rows, then asks DhWindow_MainGame to open it. A static Instance, set on
 * Awake, lets other code reach the handler. ResetDescriptData clears the popup again.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamHistory
{
    /// <summary>
    /// Fills DhWindow_MainGame's description popup and opens it: a found item, a decoy, or the
    /// story of the level.
    /// </summary>
    public class Dh_UI_DescriptionHandler : JWindow_base
    {
        [Serializable]
        public class NSetting
        {
            public Text Title;
            public Text SubTitle;
            public Text Descript;
            public Image Image;
        }
        public NSetting Setting = new NSetting();

        public static Dh_UI_DescriptionHandler Instance;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        /// <summary>
        /// Shows an item only the first time it is found.
        /// </summary>
        public void ShowDescriptUI(DhStageGameLevel.NItemSetting item)
        {
            // ShownDesc is set before showing, so a later find with the same item setting returns
            // here without reopening the popup.
            if (item.ShownDesc)
                return;
            item.ShownDesc = true;
            Show(item.Name, "", item.Descript, item.ImgPath);
        }

        public void ShowWrongDescriptUI(DhDataInfo_Wrong wrong)
        {
            Show(wrong.Name, "", wrong.Desc, wrong.ImgPath);
        }

        public void OnStageDescriptUI()
        {
            var storys = DhDataInfoManager.FindStroyData(DhNetDataCenter.Stage, DhNetDataCenter.GameLevel);
            // Story rows are joined line by line, so rows titled A and B give the title "A\nB".
            // Only the first row's image path is used.
            Show(string.Join("\n", storys.Select(s => s.Title)), string.Join("\n", storys.Select(s => s.SubTitle)),
                string.Join("\n", storys.Select(s => s.Desc)), storys.Select(s => s.ImgPath).FirstOrDefault());
        }

        void Show(string title, string subTitle, string descript, string imgPath)
        {
            Setting.Title.text = title;
            Setting.SubTitle.text = subTitle;
            Setting.Descript.text = descript;
            Setting.Image.sprite = Resources.Load<Sprite>(imgPath);
            // The image is hidden when its path loads no sprite.
            SetImageActive(Setting.Image.sprite != null);
            DhWindow_MainGame.Instance.OnClickDescript_Open();
        }

        public void SetImageActive(bool active)
        {
            Setting.Image.gameObject.SetActive(active);
        }

        public void ResetDescriptData()
        {
            Setting.Title.text = "";
            Setting.SubTitle.text = "";
            Setting.Descript.text = "";
            Setting.Image.sprite = null;
        }
    }
}
