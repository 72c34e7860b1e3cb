// Plain stand-in for the game's server, not its code: a console program on HttpListener at
// http://127.0.0.1:<port>/api/ that answers Login, StageClear and Logout as the game expects, a JSON
// array of the result ("OK" or an error word) and the data. Users come from users.json beside it;
// logins and clears are kept in memory, and each call is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DreamHistory.GameServer
{
    public class GameServer
    {
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, JObject> _users;
        readonly HashSet<string> _loggedIn = new HashSet<string>();

        public IReadOnlyCollection<string> LoggedIn => _loggedIn;

        /// <summary>Each clear: user, difficulty, stage and score.</summary>
        public List<string> Clears { get; } = new List<string>();

        public GameServer(int port, string usersFile)
        {
            _users = JArray.Parse(File.ReadAllText(usersFile)).Cast<JObject>().ToDictionary(u => (string)u["UserId"]);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/api/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    var context = await _listener.GetContextAsync();
                    lock (_users) Answer(context);
                }
            });
        }

        public void Stop() => _listener.Close();

        void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var call = context.Request.Url.Segments.Last();
            var userId = query["UserId"] ?? "";
            _users.TryGetValue(userId, out var user);
            object[] reply;
            if (user == null)
                reply = new object[] { "UnknownUser" };
            else if (call == "Login")
                reply = (string)user["Password"] != query["Password"] ? new object[] { "WrongPassword" } : Login(user);
            else if (!_loggedIn.Contains(userId))
                reply = new object[] { "NotLoggedIn" };
            else if (call == "StageClear")
                reply = StageClear(user, query["Difficulty"].ToInt(), query["Stage"].ToInt(), query["Score"].ToInt());
            else if (call == "Logout")
                reply = new object[] { _loggedIn.Remove(userId) ? "OK" : "NotLoggedIn" };
            else
                reply = new object[] { "UnknownCall" };
            Console.WriteLine($"{call} {userId} -> {reply[0]}");

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        object[] Login(JObject user)
        {
            _loggedIn.Add((string)user["UserId"]);
            var data = (JObject)user.DeepClone();
            data.Remove("Password");
            return new object[] { "OK", data };
        }

        object[] StageClear(JObject user, int difficulty, int stage, int score)
        {
            Clears.Add($"{user["UserId"]} {difficulty} {stage} {score}");
            Console.WriteLine($"  cleared stage {stage} (difficulty {difficulty}, score {score})");
            return new object[] { "OK" };
        }

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: GameServer <port>");
                return 2;
            }
            new GameServer(port, Path.Combine(AppContext.BaseDirectory, "users.json")).Start();
            Console.WriteLine($"game server on http://127.0.0.1:{port}/api/");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    static class Text
    {
        public static int ToInt(this string text) => int.TryParse(text, out var value) ? value : 0;
    }
}
