using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DreamHistory
{
    /// <summary>
    /// The help popup: an entry (Title, Image, Desc) for each help row of the stage.
    /// </summary>
    public class Dh_UI_HelpHandler : JWindow_base
    {
        [Serializable]
        public class NSetting
        {
            public GameObject Content;
            public GameObject ListItemPrefab;
        }
        public NSetting Setting = new NSetting();

        public static Dh_UI_HelpHandler Instance;

        public override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        public void Initialize()
        {
            foreach (Transform entry in Setting.Content.transform)
                Destroy(entry.gameObject);

            foreach (var help in DhDataInfoManager.FindHelpDataInStage(DhNetDataCenter.Stage))
            {
                var entry = AddListItem<Transform>(Setting.ListItemPrefab, Setting.Content.transform, true);
                entry.Find("Title").GetComponent<Text>().text = help.Title;
                entry.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>(help.ImgPath);
                entry.Find("Desc").GetComponent<Text>().text = help.Desc;
            }
            ResetHelp();
        }

        /// <summary>
        /// Scrolls back to the first entry, where Initialize leaves the popup.
        /// </summary>
        public void ResetHelp()
        {
            JUtil.GetRectTransform(Setting.Content).anchoredPosition = Vector2.zero;
        }
    }
}
