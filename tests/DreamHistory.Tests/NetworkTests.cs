/*
 * Exercises the networking code against local HTTP servers: the two request senders, reply
 * parsing, JWebListener, and NetworkManager's login, stage save and logout at the game server.
 * EchoServer listens on a free loopback port. It answers each request with a JSON array of "OK"
 * and an Echo holding the method, query, content type and body it received, so a test sees exactly
 * what the sender put on the wire. Each sender test points JWebBase.BaseUrl at the server before
 * sending. The senders return a result string, and their generic forms also return the parsed
 * data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine.Networking;
using Xunit;
using Zensator.DreamHistory;
using Zensator.Network;
using static DreamHistory.Tests.TestSupport;

namespace DreamHistory.Tests
{
    public class Echo
    {
        /// <summary>
        /// Filled from the second element of the echo reply; they describe the request as the
        /// server received it.
        /// </summary>
        public string Method, Query, ContentType, Body;
    }

    /// <summary>A loopback server that answers ["OK", Echo] with what it was sent.</summary>
    sealed class EchoServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        public EchoServer()
        {
            Url = $"http://127.0.0.1:{FreePort()}/api";
            // HttpListener prefixes must end with a slash, so one is added after the base URL.
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            // The accept loop runs on a pool thread while the listener is listening. Each request
            // body is read in full, echoed as UTF-8 JSON, and the response is closed so the client
            // sees the end of the reply.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    var request = context.Request;
                    var echo = new Echo { Method = request.HttpMethod, Query = request.Url.Query, ContentType = request.ContentType, Body = new StreamReader(request.InputStream).ReadToEnd() };
                    var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new object[] { "OK", echo }));
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }
        /// <summary>
        /// Closing the listener ends the loop, which checks IsListening before each accept.
        /// </summary>
        public void Dispose() => _listener.Close();
    }

    public class NetworkTests
    {
        [Fact]
        public async Task JWebRequestSendsQueryPairsAndJsonBodies()
        {
            using var server = new EchoServer();
            JWebBase.BaseUrl = server.Url;

            // GET sends the name/value strings after the path as a query, here ?a=1&b=2. The
            // non-generic form returns only the result string.
            var (result, get) = await JWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Get, "Items", "a", "1", "b", "2");
            Assert.Equal(("OK", "GET", "?a=1&b=2"), (result, get.Method, get.Query));
            Assert.Equal("DELETE", (await JWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Delete, "Items", "a", "1")).data.Method);
            Assert.Equal("OK", await JWebRequest.SendWebMessage(eWebRequestMethod.Get, "Items"));
            foreach (var method in new[] { eWebRequestMethod.Post, eWebRequestMethod.Put, eWebRequestMethod.Patch })
            {
                // POST, PUT and PATCH serialize the object to a JSON body sent as
                // application/json, and the Korean text arrives unescaped.
                var (_, echo) = await JWebRequest.SendWebMessage<Echo>(method, "Items", new { Name = "갓" });
                Assert.Equal((method.ToString().ToUpper(), "{\"Name\":\"갓\"}"), (echo.Method, echo.Body));
                Assert.StartsWith("application/json", echo.ContentType);
            }
            Assert.Equal("OK", await JWebRequest.SendWebMessage(eWebRequestMethod.Post, "Items", new { Name = "갓" }));

            // Mismatched arguments give WrongUse instead of a request: name/value pairs with POST
            // or PUT, or one bare object with GET or DELETE.
            Assert.Equal("WrongUse", await JWebRequest.SendWebMessage(eWebRequestMethod.Post, "Items", "a", "1"));
            Assert.Equal("WrongUse", await JWebRequest.SendWebMessage(eWebRequestMethod.Get, "Items", (object)"a"));
            Assert.Equal("WrongUse", (await JWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Put, "Items", "a", "1")).result);
            Assert.Equal("WrongUse", (await JWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Delete, "Items", (object)"a")).result);
        }

        [Fact]
        public async Task JUnityWebRequestSendsParametersFormsMultipartAndPuts()
        {
            using var server = new EchoServer();
            JWebBase.BaseUrl = server.Url;
            // Local helper that returns only the echoed data for the dictionary, section, string
            // and byte bodies below.
            async Task<Echo> Send(eWebRequestMethod method, object data1, object data2 = null)
                => (await JUnityWebRequest.SendWebMessage<Echo>(method, "Items", data1, data2)).data;

            Assert.Equal(("GET", "?a=1"), ((await JUnityWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Get, "Items", "a", "1")).data is var g ? (g.Method, g.Query) : default));
            // Unlike JWebRequest, a POST with a pair puts it in the query and sends only the name
            // as the body, and a single string is sent as the body.
            var post = (await JUnityWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Post, "Items", "a", "1")).data;
            Assert.Equal(("POST", "?a=1", "a"), (post.Method, post.Query, post.Body));
            Assert.Equal("name=kim", (await JUnityWebRequest.SendWebMessage<Echo>(eWebRequestMethod.Post, "Items", "name=kim")).data.Body);
            Assert.Equal("OK", await JUnityWebRequest.SendWebMessage(eWebRequestMethod.Get, "Items"));

            // A string dictionary is sent as a url-encoded form.
            var form = await Send(eWebRequestMethod.Post, new Dictionary<string, string> { ["name"] = "kim" });
            Assert.Equal(("application/x-www-form-urlencoded", "name=kim"), (form.ContentType, form.Body));
            var sections = new List<IMultipartFormSection> { new MultipartFormDataSection("name", "kim") };
            // A section list is sent as multipart/form-data, and bytes passed as the second
            // argument show up in the content type.
            var multipart = await Send(eWebRequestMethod.Post, sections);
            Assert.StartsWith("multipart/form-data", multipart.ContentType);
            Assert.Contains("kim", multipart.Body);
            Assert.Contains("XYZ", (await Send(eWebRequestMethod.Post, sections, Encoding.ASCII.GetBytes("XYZ"))).ContentType);
            // PUT sends a string or a byte array as the raw body.
            Assert.Equal(("PUT", "text"), (await Send(eWebRequestMethod.Put, "text")) is var t ? (t.Method, t.Body) : default);
            Assert.Equal("bytes", (await Send(eWebRequestMethod.Put, Encoding.UTF8.GetBytes("bytes"))).Body);
            // For this DELETE the text form gives an empty string, and the non-generic form gives
            // null.
            Assert.Equal("", await JUnityWebRequest.SendWebMessageText(eWebRequestMethod.Delete, "Items", "a", "1"));
            Assert.Null(await JUnityWebRequest.SendWebMessage(eWebRequestMethod.Delete, "Items", "a", "1"));

            // A free port with nothing listening makes the text form return an empty string
            // instead of throwing.
            JWebBase.BaseUrl = $"http://127.0.0.1:{FreePort()}/api";
            Assert.Equal("", await JUnityWebRequest.SendWebMessageText(eWebRequestMethod.Get, "Items", "a", "1"));
        }

        [Fact]
        public void ParseWebResponseGivesTheErrorTextForAReplyThatDoesNotParse()
        {
            // Text that is not JSON gives null data and the parser's error message as the result.
            // A one-element array gives its result with null data.
            var (result, data) = JWebBase.ParseWebResponse<Echo>("not json");
            Assert.Null(data);
            Assert.Contains("Unexpected character", result);
            Assert.Equal(("NoData", null), JWebBase.ParseWebResponse<Echo>("[\"NoData\"]"));
        }

        [Fact]
        public async Task JWebListenerAnswersGetAndPostWithOK()
        {
            var port = FreePort();
            // StartHttpListener returns true once it listens. It then answers both GET and POST on
            // that port with status 200 and the body OK.
            Assert.True(new JWebListener().StartHttpListener(port));
            using var client = new HttpClient();

            Assert.Equal("OK", await client.GetStringAsync($"http://127.0.0.1:{port}/"));
            var post = await client.PostAsync($"http://127.0.0.1:{port}/", new StringContent("x"));
            Assert.Equal((HttpStatusCode.OK, "OK"), (post.StatusCode, await post.Content.ReadAsStringAsync()));
        }

        [Fact]
        public async Task NetworkManagerLogsInSavesAClearAndLogsOutAtTheGameServer()
        {
            var server = StartServer(out var url);
            var player = Start(url);
            try
            {
                // Login takes no arguments and reads the ID and password typed into the lobby's
                // login fields. A wrong password leaves the player as a guest.
                player.Run("type DhWindow_Lobby.LoginPopup.UserID kim01", "type DhWindow_Lobby.LoginPopup.UserPassword wrong");
                await NetworkManager.Login();
                Assert.True(NetworkManager.isGuestLogin);

                player.Run("type DhWindow_Lobby.LoginPopup.UserPassword 1234");
                await NetworkManager.Login();
                // The right password logs the player in, clears the guest flag and loads the
                // user's name from the server.
                Assert.Equal((true, false, "김민준"), (NetworkManager.isLogin, NetworkManager.isGuestLogin, DhNetDataCenter.NetUser.Name));

                // StageClear's three arguments appear in order after the user ID in the server's
                // record.
                await NetworkManager.StageClear(0, 1, 70);
                Assert.Equal(new[] { "kim01 0 1 70" }, server.Clears);

                // QuitGame(true) clears the login flag and has logged the user out at the server
                // by the time it returns.
                NetworkManager.QuitGame(true);
                Assert.False(NetworkManager.isLogin);
                Assert.Empty(server.LoggedIn);
            }
            finally { server.Stop(); }
        }
    }
}
