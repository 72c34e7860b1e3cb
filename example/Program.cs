// The console player's start, and the editor's workbook import.
using System;
using System.IO;
using UnityEngine;
using Zensator;
using Zensator.DreamHistory;
using Zensator.Network;

namespace DreamHistory.Example
{
    public static class Program
    {
        const string Usage = "usage: [--server URL] [--url PAGE] [--mobile] < commands | import <workbook.xlsx> <DataTable.txt>";

        /// <summary>
        /// "import" counts only as the first argument and needs exactly two paths after it.
        /// Otherwise the arguments are flags, and commands are read from standard input.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "import")
                return args.Length == 3 ? Import(args[1], args[2]) : Fail(Usage);

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    // A --server or --url with no value after it falls to default and returns
                    // usage with exit code 2. ++i consumes the value.
                    case "--server" when i + 1 < args.Length: JWebBase.BaseUrl = args[++i]; break;
                    case "--url" when i + 1 < args.Length: Application.absoluteURL = args[++i]; break;
                    case "--mobile": Application.isMobilePlatform = true; break;
                    default: return Fail(Usage);
                }
            }

            // Constructing the player builds the scene and runs its first frame before any command
            // is read.
            var player = new Player(Console.Out);
            string line;
            while (!player.Quit && (line = Console.ReadLine()) != null)
            {
                // Each command is echoed with "> " so the transcript shows it above its output.
                Console.WriteLine("> " + line);
                // A failing command is reported and the loop goes on. GetBaseException shows the
                // innermost message, such as the one inside an invoked method's
                // TargetInvocationException.
                try { player.Run(line); }
                catch (Exception e) { Console.WriteLine($"error: {e.GetBaseException().Message}"); }
            }
            return 0;
        }

        /// <summary>
        /// Bad arguments print the usage and give exit code 2.
        /// </summary>
        static int Fail(string message)
        {
            Console.Error.WriteLine(message);
            return 2;
        }

        /// <summary>Reads the workbook's tables and writes them as the binary DataTable.</summary>
        static int Import(string workbook, string dataTable)
        {
            // Passing true lets CreateInstance use a non-public constructor.
            var manager = (DhDataInfoManager)Activator.CreateInstance(typeof(DhDataInfoManager), true);
            manager.ImportExcelDatas(JDataInfoManager.LoadExcel(Path.GetFullPath(workbook)));
            manager.WriteAllBinaryDataInfos(dataTable);
            // The printed counts come from the manager's static tables after the import.
            Console.WriteLine($"Item {DhDataInfoManager.ItemDatas.Count}, Help {DhDataInfoManager.HelpDatas.Count}, " +
                $"Story {DhDataInfoManager.StoryDatas.Count}, Wrong {DhDataInfoManager.WrongDatas.Count} rows");
            return 0;
        }
    }
}
