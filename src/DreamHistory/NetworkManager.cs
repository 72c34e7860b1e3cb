using System;
using System.Threading.Tasks;
using Zensator.Network;

namespace Zensator.DreamHistory
{
    /// <summary>
    /// The game server's calls, through JUnityWebRequest at JWebBase.BaseUrl.
    /// </summary>
    public static class NetworkManager
    {
        public static bool isLogin = false;

        /// <summary>
        /// No account is logged in, so nothing is saved.
        /// </summary>
        public static bool isGuestLogin { get { return !isLogin; } }

        /// <summary>
        /// Logs in with the ID and password of the lobby's login popup. A refused login is logged
        /// and the player goes on as a guest.
        /// </summary>
        public static async Task Login()
        {
            var popup = DhWindow_Lobby.Instance.LoginPopup;
            var (result, user) = await JUnityWebRequest.SendWebMessage<DhNetData_User>(eWebRequestMethod.Get, "Login",
                "UserId", Uri.EscapeDataString(popup.UserID.text), "Password", Uri.EscapeDataString(popup.UserPassword.text));
            if (result != "OK")
            {
                JLogger.Write_ERROR($"[NetworkManager] Login refused: {result}");
                return;
            }
            DhNetDataCenter.NetUser = user;
            isLogin = true;
        }

        public static async Task StageClear(int difficulty, int stage, int score)
        {
            var (result, _) = await JUnityWebRequest.SendWebMessage<object>(eWebRequestMethod.Get, "StageClear",
                "UserId", DhNetDataCenter.NetUser.UserId, "Difficulty", difficulty.ToString(), "Stage", stage.ToString(), "Score", score.ToString());
            if (result != "OK")
                JLogger.Write_ERROR($"[NetworkManager] StageClear failed: {result}");
        }

        /// <summary>
        /// Tells the server that the user leaves and logs out; with wait, returns once that is sent.
        /// </summary>
        public static void QuitGame(bool wait)
        {
            if (!isLogin)
                return;
            isLogin = false;
            var logout = Task.Run(() => JUnityWebRequest.SendWebMessage<object>(eWebRequestMethod.Get, "Logout", "UserId", DhNetDataCenter.NetUser.UserId));
            if (wait)
                logout.Wait();
        }
    }
}
