// The host example: plays the engine's part of loading scenes and feeding input. It registers the
// scenes and starts the stand-in player, which reads typed commands from standard input or a file.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        /// <summary>Registers the scenes that the host can build.</summary>
        public static void RegisterScenes()
        {
            SceneManager.Register("Main", MainScene.Load);
            SceneManager.Register("_Lab", LabScenes.Lab);
            SceneManager.Register("_Room_Low", LabScenes.Room);
            SceneManager.Register("_Room_High", LabScenes.Room);
            SceneManager.Register("LabTest", LabScenes.Test);
        }

        public static int Main(string[] args)
        {
            var lab = args.Length > 1 && args[0] == "Lab" && int.TryParse(args[1], out LabScenes.Experiment);
            if (args.Length == 0 || args[0] != "Main" && !lab)
            {
                System.Console.Error.WriteLine("usage: Host Main|Lab N [--commands FILE]");
                return 2;
            }
            var commands = Array.IndexOf(args, "--commands");
            var input = commands >= 0 ? File.OpenText(args[commands + 1]) : System.Console.In;
            RegisterScenes();
            var player = new Player(System.Console.Out);
            player.Start(lab ? "LabTest" : args[0]);
            player.Run(input);
            Engine.Shutdown();
            return 0;
        }
    }
}
