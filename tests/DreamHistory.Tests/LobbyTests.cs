/*
 * Drives the lobby window through a scripted player: starting the game, logging in, opening and
 * closing its popups, choosing a stage, and exiting. Start, StartServer, LogIn, Run, Frames and
 * Until come from the shared test support. Run takes command strings such as "call Type.Method
 * arg", and Frames is called between steps that fade or wait. OpenPopups reports which of the
 * lobby's direct children are active, which is how each navigation test shows that one popup is
 * open at a time. Tests that need the network start a local game server and stop it at the end.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator.DreamHistory;
using static DreamHistory.Tests.TestSupport;

namespace DreamHistory.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// Shorthand for the lobby singleton used by the checks below.
        /// </summary>
        static DhWindow_Lobby Lobby => DhWindow_Lobby.Instance;

        /// <summary>
        /// Enumerating a Transform yields its direct children. The result keeps the names of those
        /// whose own activeSelf is true, so a popup hidden by its own flag is left out even when
        /// its parent is active.
        /// </summary>
        static string[] OpenPopups()
            => Lobby.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();

        [Fact]
        public void StartLoadsTheTableAndShowsTheLobbyWithItsMusic()
        {
            var player = Start();

            // Start loads the 7-row item table and leaves the main game scene inactive.
            Assert.Equal(7, DhDataInfoManager.ItemDatas.Count);
            Assert.False(DhRoot.Instance.Scene_MainGame.gameObject.activeSelf);
            // The screen dump lists the canvas, the lobby window, the guest user and the music
            // playing. Carriage returns are stripped so the comparison holds with either line
            // ending.
            Assert.Equal("Canvas\n  Window_Lobby\nguest\nmusic Lobby\n", player.Screen().Replace("\r", ""));
        }

        [Fact]
        public void LoginFromThePopupOpensTheLobbySelect()
        {
            // StartServer returns a local server and its URL, and Start points the game at that
            // URL, so the login reaches the test server.
            var server = StartServer(out var url);
            var player = Start(url);

            player.LogIn("kim01", "1234");

            Assert.Equal(new[] { "LobbySelectPopup" }, OpenPopups());
            // The popup switch is checked first. Until then waits for the login flag before the
            // server is stopped.
            Until(() => NetworkManager.isLogin);
            server.Stop();
        }

        [Fact]
        public void LoginGoesStraightIntoTheStageThatTheUrlNames()
        {
            // No server is started here. After login and one Frames step, the stage=2 query in the
            // URL puts the player straight into stage 2, whose level object is the GameLevel02
            // clone.
            var player = Start(url: "http://school.example/dream/index.html?stage=2");

            player.LogIn("kim01", "1234");
            Frames(1);

            Assert.True(DhRoot.Instance.Scene_MainGame.gameObject.activeSelf);
            Assert.Equal("GameLevel02(Clone)", DhStageGameLevel.Instance.name);
        }

        [Fact]
        public void LoginGuestAndSignUpPopupsOpenAndClose()
        {
            var player = Start();

            // Run executes its commands in order, so opening the login popup and closing it at
            // once leaves nothing open.
            player.Run("call DhWindow_Lobby.OpenPopup Login", "call DhWindow_Lobby.OnClickLogin_Close");
            Assert.Empty(OpenPopups());
            // The guest popup has an inner Open panel that MenuOpen and MenuClose toggle. Closing
            // the popup itself also hides that panel.
            player.Run("call DhWindow_Lobby.OnClickGuestLogin_Open", "call DhWindow_Lobby.OnClickGuestLogin_MenuOpen");
            Assert.True(Lobby.GuestLoginPopup.Open.activeInHierarchy);
            player.Run("call DhWindow_Lobby.OnClickGuestLogin_MenuClose");
            Assert.False(Lobby.GuestLoginPopup.Open.activeSelf);
            player.Run("call DhWindow_Lobby.OnClickGuestLogin_MenuOpen", "call DhWindow_Lobby.OnClickGuestLogin_Close");
            Assert.False(Lobby.GuestLoginPopup.Open.activeSelf);
            player.Run("call DhWindow_Lobby.OnClickSignUp_Open");
            Assert.Equal(new[] { "SignUpPopup" }, OpenPopups());
            player.Run("call DhWindow_Lobby.OnClickSignUp_Close");
            Assert.Empty(OpenPopups());
        }

        [Fact]
        public void LobbyNavigationShowsOnePopupAtATime()
        {
            var player = Start();

            // Each step replaces the open popup, and OpenPopups names exactly one afterwards.
            player.Run("call DhWindow_Lobby.OnClickLobbySelect_Open");
            Assert.Equal(new[] { "LobbySelectPopup" }, OpenPopups());
            player.Run("call DhWindow_Lobby.OnClick_LobbyToStageSelection");
            Assert.Equal(new[] { "StagePopup" }, OpenPopups());
            player.Run("call DhWindow_Lobby.OnClickInfo_Open");
            Assert.Equal(new[] { "InfoPopup" }, OpenPopups());
            // Rank works like the guest popup, with an inner Open panel toggled by MenuOpen and
            // MenuClose.
            player.Run("call DhWindow_Lobby.OnClickRank_Open", "call DhWindow_Lobby.OnClickRank_MenuOpen");
            Assert.True(Lobby.RankPopup.Open.activeInHierarchy);
            player.Run("call DhWindow_Lobby.OnClickRank_MenuClose");
            Assert.False(Lobby.RankPopup.Open.activeSelf);
            player.Run("call DhWindow_Lobby.CloseAndGoToLobbySelect");
            Assert.Equal(new[] { "LobbySelectPopup" }, OpenPopups());
            player.Run("call DhWindow_Lobby.OnClickLobbySelect_Close");
            Assert.Empty(OpenPopups());
            // Opening stage selection and then calling OnClick_ClosePopup leaves no popup open.
            player.Run("call DhWindow_Lobby.OnClick_StageSelection", "call DhWindow_Lobby.OnClick_ClosePopup");
            Assert.Empty(OpenPopups());
        }

        [Fact]
        public void ChoosingAStageFadesAndOpensItAtLevelOne()
        {
            var player = Start();

            // Choosing stage 2 starts a fade. After Frames(0.3f) the ScreenCover group, found even
            // when inactive, is partly opaque, with alpha between 0.1 and 1.
            player.Run("call DhWindow_Lobby.OnClickStage_Select 2");
            Frames(0.3f);
            Assert.InRange(Object.FindObjectsOfType<CanvasGroup>(true).Single(c => c.name == "ScreenCover").alpha, 0.1f, 1f);
            Frames(0.3f);

            // After a second Frames(0.3f) the lobby is hidden and the main game shows stage 2 at
            // level 1.
            Assert.False(Lobby.gameObject.activeSelf);
            Assert.True(DhRoot.Instance.Scene_MainGame.gameObject.activeSelf);
            Assert.Equal((2, 1), (DhNetDataCenter.Stage, DhNetDataCenter.GameLevel));
            Assert.Equal("GameLevel02(Clone)", DhStageGameLevel.Instance.name);
        }

        [Fact]
        public void ExitTellsTheServerAndEndsThePlayer()
        {
            var server = StartServer(out var url);
            var player = Start(url);
            // The exit is tested with a real login, so there is a logged-in user for the server to
            // drop.
            player.LogIn("kim01", "1234");
            Until(() => NetworkManager.isLogin);

            player.Run("call DhWindow_Lobby.OnClick_Exit");

            // OnClick_Exit sets the player's Quit flag and empties the server's logged-in list, so
            // exiting logs the user out first.
            Assert.True(player.Quit);
            Assert.Empty(server.LoggedIn);
            server.Stop();
        }
    }
}
