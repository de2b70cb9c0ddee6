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
        }

        public static int Main(string[] args)
        {
            if (args.Length == 0 || args[0] != "Main")
            {
                System.Console.Error.WriteLine("usage: Host Main [--commands FILE]");
                return 2;
            }
            var commands = Array.IndexOf(args, "--commands");
            var input = commands >= 0 ? File.OpenText(args[commands + 1]) : System.Console.In;
            RegisterScenes();
            var player = new Player(System.Console.Out);
            player.Start(args[0]);
            player.Run(input);
            Engine.Shutdown();
            return 0;
        }
    }
}
