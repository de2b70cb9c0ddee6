// The host example: plays the engine's part of loading scenes and feeding input.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            System.Console.Error.WriteLine("usage: Host Main | Lab N   (the scenes come with the start issue)");
            return 2;
        }
    }
}
