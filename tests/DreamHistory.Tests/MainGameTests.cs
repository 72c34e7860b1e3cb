/*
 * Plays stages through the main game window and checks what it shows: the timer, the item slots,
 * the book, help, description and result popups, the retry flow after a time-out, pause, and
 * camera control. Slots reduces the item window to strings such as "Gat 2/2 checked", so a test
 * can compare the whole slot list at once. PlayStage, Find, Run and Frames come from the shared
 * test support. ClearLevelOne finds the targets of stage 1's first level and closes the
 * description that opens for the next level. Tests that save a clear use a local server and stop
 * it at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DreamHistory;
using static DreamHistory.Tests.TestSupport;

namespace DreamHistory.Tests
{
    public class MainGameTests
    {
        static DhWindow_MainGame Window => DhWindow_MainGame.Instance;

        /// <summary>
        /// Each slot is read from its DhListItem_Item setting as the icon sprite name, then the
        /// count text, then " checked" when the check mark is active. Slots whose icon is hidden
        /// are left out.
        /// </summary>
        static string[] Slots()
            => Window.ItemWindow.ListItemPrefabs.Select(s => s.GetComponent<DhListItem_Item>().Setting)
                .Where(s => s.Icon.gameObject.activeSelf).Select(s => $"{s.Icon.sprite.name} {s.Count.text}{(s.Check.activeSelf ? " checked" : "")}").ToArray();

        /// <summary>
        /// FindObjectsOfType(true) includes inactive objects, so a stage object can still be found
        /// after it has been hidden. Single fails if the name is missing or repeated.
        /// </summary>
        static DhStageObject StageObject(string name) => Object.FindObjectsOfType<DhStageObject>(true).Single(o => o.name == name);

        static void ClearLevelOne(DreamHistory.Example.Player player)
        {
            // Finding Gat_A, Gat_B and Jige clears level one. Frames(3) lets the next level's
            // banner pass before its description popup is closed.
            player.Find("Gat_A", "Gat_B", "Jige");
            Frames(3);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");
        }

        [Fact]
        public void OpeningAStageStartsTimerSlotsBookHelpBannerAndStory()
        {
            var player = Start();
            player.Run("call DhWindow_Lobby.OnClickStage_Select 1");
            // After Frames(1.1f) level one shows a 01:30 timer, slots for Gat (2 to find) and Jige
            // (1), 5 book entries and two help titles.
            Frames(1.1f);

            Assert.Equal(("01:30", "Stage 1"), (Window.Information.Timer.text, Window.Information.Level.text));
            Assert.Equal(new[] { "Gat 0/2", "Jige 0/1" }, Slots());
            Assert.Equal(5, Dh_UI_BookHandler.Instance.Setting.Content.transform.childCount);
            Assert.Equal(new[] { "찾기", "도감" }, Dh_UI_HelpHandler.Instance.Setting.Content.GetComponentsInChildren<UnityEngine.UI.Text>(true).Where(t => t.name == "Title").Select(t => t.text));
            Assert.True(Window.StageGuid.GuidPanel.activeSelf);
            // The level banner reads "1 Level" and is mid-fade, with alpha between 0.1 and 0.99.
            Assert.Equal("1 Level", Window.StageGuid.GuidPanel.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.InRange(Window.StageGuid.GuidPanel.GetComponent<CanvasGroup>().alpha, 0.1f, 0.99f);

            // Two more Frames hide the banner and open the stage's story. The game stays in Pause
            // until the description is closed, and closing it returns the game to Playing.
            Frames(2);
            Assert.False(Window.StageGuid.GuidPanel.activeSelf);
            Assert.Equal("장터 가는 길", Dh_UI_DescriptionHandler.Instance.Setting.SubTitle.text);
            Assert.Equal(eGameState.Pause, DhNetDataCenter.GameState);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");
            Assert.Equal(eGameState.Playing, DhNetDataCenter.GameState);
        }

        [Fact]
        public void TappingTargetsAndADecoy()
        {
            var player = Start();
            player.PlayStage(1);

            // Tapping Gat_A counts it as 1/2, adds 10 to the score, opens its description titled 갓
            // and shows an O head-up label.
            player.Run("tap Gat_A");
            Assert.Equal(new[] { "Gat 1/2", "Jige 0/1" }, Slots());
            Assert.Equal(("10", "갓"), (Window.Information.Score.text, Dh_UI_DescriptionHandler.Instance.Setting.Title.text));
            Assert.True(Window.DescriptPopup.Root.activeSelf);
            Assert.Equal("O", Object.FindObjectsOfType<JHeadUpDisplay>(false).Single().GetComponent<UnityEngine.UI.Text>().text);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");
            // The found object is hidden only after the description closes and Frames(1.1f) has
            // run.
            Frames(1.1f);
            Assert.False(StageObject("Gat_A").gameObject.activeSelf);

            // The second Gat fills the slot to 2/2 checked without opening the description again,
            // and the book's first entry becomes 갓.
            player.Run("tap Gat_B");
            Assert.Equal(new[] { "Gat 2/2 checked", "Jige 0/1" }, Slots());
            Assert.False(Window.DescriptPopup.Root.activeSelf);
            Assert.Equal("갓", Dh_UI_BookHandler.Instance.Setting.Content.transform.GetChild(0).GetComponent<DhBook_ListItem>().Setting.Name.text);

            // Tapping the Bottle decoy still raises the score to 20, shows the 플라스틱 병 description
            // and adds an X label clone.
            player.Run("tap Bottle");
            Assert.Equal(("20", "플라스틱 병"), (Window.Information.Score.text, Dh_UI_DescriptionHandler.Instance.Setting.Title.text));
            Assert.Contains(Object.FindObjectsOfType<JHeadUpDisplay>(false), h => h.name == "Label_X(Clone)");
        }

        [Fact]
        public void AStructureUnlocksWhatItHidesAndAnImageChangeCountsAfterItsLastPicture()
        {
            var player = Start();
            player.PlayStage(1);
            ClearLevelOne(player);

            // The first tap on Jangdok leaves its slot at 0/1, and only the second tap marks it
            // found.
            player.Run("tap Jangdok");
            Assert.Equal("Jangdok 0/1", Slots()[1]);
            player.Run("tap Jangdok");
            Assert.Equal("Jangdok 1/1 checked", Slots()[1]);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");

            // Deungjan swaps its picture on each tap, On1 and then On2, with the slot still at
            // 0/1. The tap after the last picture counts it.
            var lamp = StageObject("Deungjan").GetComponent<SpriteRenderer>();
            player.Run("tap Deungjan");
            Assert.Equal("Deungjan_On1", lamp.sprite.name);
            player.Run("tap Deungjan");
            Assert.Equal(("Deungjan_On2", "Deungjan 0/1"), (lamp.sprite.name, Slots()[2]));
            player.Run("tap Deungjan");
            Assert.Equal("Deungjan 1/1 checked", Slots()[2]);
        }

        [Fact]
        public void ClearingLevelsOpensTheNextThenTheResultAndSavesOnlyForALoggedInPlayer()
        {
            var server = StartServer(out var url);
            var player = Start(url);
            player.LogIn("kim01", "1234");
            Until(() => NetworkManager.isLogin);
            player.PlayStage(1);
            player.Find("Gat_A", "Gat_B", "Jige");

            // Clearing level one moves on to level two: the banner reads "2 Level", three new
            // targets fill the slots, and the zoom slider's maximum becomes 20.
            Assert.Equal("2 Level", Window.StageGuid.GuidPanel.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Assert.Equal(new[] { "Yeopjeon 0/2", "Jangdok 0/1", "Deungjan 0/1" }, Slots());
            Assert.Equal(20, Window.ZoomSlider.Slider.maxValue);
            Frames(3);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close", "tap Shed");
            player.Find("Jangdok", "Yeopjeon_A", "Yeopjeon_B");
            player.Run("tap Deungjan", "tap Deungjan", "tap Deungjan", "call DhWindow_MainGame.OnClickDescript_Close");
            // Until waits for both the result popup and the server's record, because the clear is
            // saved over the network.
            Until(() => Window.ResultPopup.Root.activeSelf && server.Clears.Count > 0);
            Frames(1);

            // The result copies the score of 70 and the running timer text, and the server stores
            // one clear for kim01.
            Assert.Equal(("70", Window.Information.Timer.text), (Window.ResultPopup.Score.text, Window.ResultPopup.Timer.text));
            Assert.Equal(new[] { "kim01 0 1 0" }, server.Clears);

            // A fresh Start without login clears stage 2. The result still opens, but the server
            // keeps its single entry, so a clear is saved only for a logged-in player.
            player = Start(url);
            player.PlayStage(2);
            player.Find("Togi_A", "Togi_B", "Kal");
            Frames(1);
            Assert.True(Window.ResultPopup.Root.activeSelf);
            Assert.Single(server.Clears);
            server.Stop();
        }

        [Fact]
        public void TimeOutOpensTheRetryPopupWhichRetriesOrGoesBack()
        {
            var player = Start();
            player.PlayStage(2);
            // Stage 2 gives 10 points for Kal, and Frames(60) runs its timer out, which opens the
            // retry popup with the score and 00:00.
            player.Find("Kal");
            Frames(60);

            Assert.True(Window.RetryPopup.Root.activeSelf);
            Assert.Equal(("10", "00:00"), (Window.RetryPopup.Score.text, Window.RetryPopup.Timer.text));
            // Retry restarts the level after Frames(0.6f), with empty slots, a score of 0 and a
            // full 01:00 timer.
            player.Run("call DhWindow_MainGame.OnClickStage_Retry");
            Frames(0.6f);
            Assert.False(Window.RetryPopup.Root.activeSelf);
            Assert.Equal(new[] { "Togi 0/2", "Kal 0/1" }, Slots());
            Assert.Equal(("0", "01:00"), (Window.Information.Score.text, Window.Information.Timer.text));

            player.PlayStage(2);
            // Frames(61) is a little more than the stage's 60-second timer, so the retry popup is
            // open before each close button is used.
            Frames(61);
            player.Run("call DhWindow_MainGame.OnClickRetry_Close");
            Assert.True(DhWindow_Lobby.Instance.gameObject.activeSelf);
            Assert.False(DhRoot.Instance.Scene_MainGame.gameObject.activeSelf);

            player.PlayStage(2);
            Frames(61);
            // OnClickToStageSelect does not close to the plain lobby; after Frames(0.6f) the
            // lobby's stage popup is open.
            player.Run("call DhWindow_MainGame.OnClickToStageSelect");
            Frames(0.6f);
            Assert.True(DhWindow_Lobby.Instance.StagePopup.Root.activeSelf);
        }

        [Fact]
        public void PauseStopsTheTimerAndResumeGoesOn()
        {
            var player = Start();
            player.PlayStage(2);

            // Pausing freezes the timer text through Frames(2), and after resuming the same wait
            // changes it.
            player.Run("call DhWindow_MainGame.OnClickPause_Open");
            var paused = Window.Information.Timer.text;
            Frames(2);
            Assert.Equal((true, paused), (Window.PausePopup.Root.activeSelf, Window.Information.Timer.text));
            player.Run("call DhWindow_MainGame.OnClickPause_Close");
            Frames(2);
            Assert.NotEqual(paused, Window.Information.Timer.text);
        }

        [Fact]
        public void TheBookShowsAnEntryItsRealImageOrANoticeAndResetsWhenClosed()
        {
            var player = Start();
            player.PlayStage(1);
            player.Find("Gat_A", "Gat_B");
            var book = Dh_UI_BookHandler.Instance.Setting;

            // With Gat found but no entry chosen, OnClickImageChange only shows the notice popup.
            player.Run("call DhWindow_MainGame.OnClickBook_Open", "call Dh_UI_BookHandler.OnClickImageChange");
            Assert.True(book.NoticePopup.activeSelf);
            // Selecting entry 0 and clicking its icon fills the title and icon. The image change
            // then hides the icon and shows the Gat_Real picture.
            player.Run("call Dh_UI_BookHandler.OnClick_Close_Notice", "select BookPopup/Content/0", "call Dh_UI_BookHandler.OnClickIcon");
            Assert.Equal(("갓", "Gat", false), (book.Title.text, book.DescIconImage.sprite.name, book.NoticePopup.activeSelf));
            player.Run("call Dh_UI_BookHandler.OnClickImageChange");
            Assert.Equal((false, true, "Gat_Real"), (book.DescIconImage.gameObject.activeSelf, book.DescRealImage.gameObject.activeSelf, book.DescRealImage.sprite.name));

            player.Run("call DhWindow_MainGame.OnClickBook_Close");
            // Closing the book clears its title, hides the first entry's OutLine and returns the
            // game to Playing.
            Assert.Equal(("", false, eGameState.Playing), (book.Title.text, book.Content.transform.GetChild(0).Find("OutLine").gameObject.activeSelf, DhNetDataCenter.GameState));

            // Cleared and reloaded in one frame, and a find in that frame: the entry lands in a new slot.
            Dh_UI_BookHandler.Instance.ClearListItem();
            DhScene_MainGame.Instance.RestartLevel();
            Dh_UI_BookHandler.Instance.AddListItem(DhStageGameLevel.Instance.Setting.Items[0]);
            // After Frames(0.05f) the first entry is 갓 and there are still 5 entries, so the
            // reload replaced the old entries instead of adding to them.
            Frames(0.05f);
            Assert.Equal(("갓", 5), (book.Content.transform.GetChild(0).GetComponent<DhBook_ListItem>().Setting.Name.text, book.Content.transform.childCount));
        }

        [Fact]
        public void HelpRankAndTheUiToggle()
        {
            var player = Start();
            player.PlayStage(1);

            // Help pauses the game while it is open and resumes it on close. Rank only shows and
            // hides its root.
            player.Run("call DhWindow_MainGame.OnClickHelp_Open");
            Assert.Equal((true, eGameState.Pause), (Window.HelpPopup.Root.activeSelf, DhNetDataCenter.GameState));
            player.Run("call DhWindow_MainGame.OnClickHelp_Close");
            Assert.Equal((false, eGameState.Playing), (Window.HelpPopup.Root.activeSelf, DhNetDataCenter.GameState));

            player.Run("call DhWindow_MainGame.OnClickRank_Open");
            Assert.True(Window.RankPopup.Root.activeSelf);
            player.Run("call DhWindow_MainGame.OnClickRank_Close");
            Assert.False(Window.RankPopup.Root.activeSelf);

            // The UI toggle swaps the whole interface for the View_Off control, and a second call
            // swaps it back.
            player.Run("call DhWindow_MainGame.OnClickUIView_OnOff");
            Assert.Equal((false, true), (Window.UI_View_Handler.Union_Interface.activeSelf, Window.UI_View_Handler.View_Off.activeSelf));
            player.Run("call DhWindow_MainGame.OnClickUIView_OnOff");
            Assert.Equal((true, false), (Window.UI_View_Handler.Union_Interface.activeSelf, Window.UI_View_Handler.View_Off.activeSelf));
        }

        [Fact]
        public void TheResultRetriesTheStageOrGoesToTheLobby()
        {
            var player = Start();
            player.PlayStage(2);
            player.Find("Togi_A", "Togi_B", "Kal");
            Frames(1);

            // Result_Retry restarts stage 2 at level 1 within Frames(2.5f), with fresh slots. The
            // level's description must be closed before the targets can be found again.
            player.Run("call DhWindow_MainGame.OnClickResult_Retry");
            Frames(2.5f);
            Assert.Equal((false, 1), (Window.ResultPopup.Root.activeSelf, DhNetDataCenter.GameLevel));
            Assert.Equal(new[] { "Togi 0/2", "Kal 0/1" }, Slots());
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");

            player.Find("Togi_A", "Togi_B", "Kal");
            Frames(1);
            // Result_Close returns to the lobby window.
            player.Run("call DhWindow_MainGame.OnClickResult_Close");
            Assert.True(DhWindow_Lobby.Instance.gameObject.activeSelf);
        }

        [Fact]
        public void TheCameraDragsZoomsWithTheWheelAndWithTheSliderOnMobile()
        {
            var player = Start(mobile: true);
            player.PlayStage(2);
            var camera = DhScene_MainGame.Instance.UnityCamera;

            // The zoom slider is shown only in a mobile start. Typing 8 into it sets the camera's
            // orthographic size to 8.
            Assert.True(Window.ZoomSlider.Slider.gameObject.activeSelf);
            player.Run("type DhWindow_MainGame.ZoomSlider.Slider 8");
            Assert.Equal(8, camera.orthographicSize);
            // A drag of 180, 0 moves the camera to x = -4, compared to two decimal places.
            player.Run("drag 180 0");
            Assert.Equal(-4, camera.transform.position.x, 2);
            // Two wheel steps of 2 take the size from 8 to 5.
            player.Run("wheel 2", "wheel 2");
            Assert.Equal(5, camera.orthographicSize);

            // A desktop start of the same stage hides the slider.
            Start().PlayStage(2);
            Assert.False(Window.ZoomSlider.Slider.gameObject.activeSelf);
        }
    }
}
