/*
 * Shared test helpers: they reset the engine and login state, start a local game server, drive the
 * console player by typed commands and simulated frames, and collect log messages. Start has to
 * run before Screen, because Screen clears and reads the writer that Start creates for that
 * player. Parallel runs are switched off for the assembly, since these helpers change static state
 * such as Engine, NetworkManager.isLogin, JWebBase.BaseUrl and the Application fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DreamHistory.Example;
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DreamHistory;
using Zensator.Network;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DreamHistory.Tests
{
    static class TestSupport
    {
        public static string DataPath(string name) => Path.Combine(AppContext.BaseDirectory, name);
        public static string ShippedWorkbook => DataPath("Resources/99. DataInfo/DataTable.xlsx");

        public static int FreePort()
        {
            // Port 0 asks the operating system for any unused loopback port; the listener is
            // stopped right away so the caller can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static GameServer.GameServer StartServer(out string url)
        {
            var port = FreePort();
            var server = new GameServer.GameServer(port, DataPath("users.json"));
            server.Start();
            // The /api suffix matches the address form that Start builds when no server is given.
            url = $"http://127.0.0.1:{port}/api";
            return server;
        }

        /// <summary>A fresh game in the console player; with no server, web calls go to a closed local port.</summary>
        public static Player Start(string server = null, string url = "", bool mobile = false)
        {
            // Engine and static state are reset first, so a new test sees nothing left over from
            // the previous one.
            Engine.Reset();
            NetworkManager.isLogin = false;
            // No listener is bound to the free port, so every web call fails to connect instead of
            // reaching a real server.
            JWebBase.BaseUrl = server ?? $"http://127.0.0.1:{FreePort()}/api";
            Application.absoluteURL = url;
            Application.isMobilePlatform = mobile;
            // The writer is kept in Output, so Screen reads only what this player prints.
            return new Player(Output = new StringWriter());
        }

        public static StringWriter Output { get; private set; }

        /// <summary>What the player's show prints.</summary>
        public static string Screen(this Player player)
        {
            // Clearing first makes the result hold only this Show's text, not earlier output.
            Output.GetStringBuilder().Clear();
            player.Show();
            return Output.ToString();
        }

        public static void Run(this Player player, params string[] commands)
        {
            foreach (var command in commands)
                player.Run(command);
        }

        /// <summary>Frames of game time, without waiting in real time.</summary>
        public static void Frames(float seconds)
        {
            // Runs ceil(seconds / FrameTime) frames; a partial last step still counts as a whole
            // frame, so game time can go slightly past seconds.
            for (float t = 0; t < seconds; t += Player.FrameTime)
                Engine.Frame(Player.FrameTime);
        }

        /// <summary>Frames in real time until the condition holds, as a server's reply arrives.</summary>
        public static void Until(Func<bool> condition)
        {
            // At most 100 frames with 50 ms sleeps, about five seconds of real time for a reply.
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Engine.Frame(Player.FrameTime);
                Thread.Sleep(50);
            }
            // Asserting after the loop turns a timeout into a test failure.
            Assert.True(condition());
        }

        public static void LogIn(this Player player, string id, string password)
            => player.Run("call DhWindow_Lobby.OpenPopup Login", $"type DhWindow_Lobby.LoginPopup.UserID {id}",
                $"type DhWindow_Lobby.LoginPopup.UserPassword {password}", "call DhWindow_Lobby.OnClickLogin_Open");

        /// <summary>Chooses the stage, waits for the banner and the story, and closes the story to play.</summary>
        public static void PlayStage(this Player player, int stage)
        {
            player.Run($"call DhWindow_Lobby.OnClickStage_Select {stage}");
            Frames(2.5f);
            player.Run("call DhWindow_MainGame.OnClickDescript_Close");
        }

        /// <summary>Taps a target and closes the description it opens, then lets it hide.</summary>
        public static void Find(this Player player, params string[] names)
        {
            foreach (var name in names)
            {
                player.Run($"tap {name}", "call DhWindow_MainGame.OnClickDescript_Close");
                // Gives the closed description 1.1 seconds to hide before the next tap.
                Frames(1.1f);
            }
        }

        public static List<string> Logs(Action action)
        {
            var logs = new List<string>();
            // Each message is stored as "type: text", and the stack trace is dropped.
            Application.LogCallback log = (text, stack, type) => logs.Add($"{type}: {text}");
            Application.logMessageReceived += log;
            try { action(); }
            finally { Application.logMessageReceived -= log; }
            return logs;
        }

        /// <summary>Clears JDataInfoManager's instance, as before a first load.</summary>
        public static void ForgetDataInstance()
            => typeof(JDataInfoManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }
}
