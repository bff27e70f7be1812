using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The stand-in Unity player: boots scene 0 and plays the game from commands on stdin, one a line.
    /// Options: --data DIR (where saves and Log.csv go), --touch (run as a phone: on-screen sticks, no keys), --make-data (rewrite the data files under src/Resources/BinaryData).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--touch") StandIn.MobilePlatform = true;
                else if (args[i] == "--make-data") { Game.Boot(); DataFiles.WriteAll(); return 0; }
                else if (args[i] == "--help") { Console.WriteLine(Commands.Help); return 0; }
            }
            Game.Boot(data);
            string line;
            while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
            {
                string output = Commands.Run(line);
                if (output.Length > 0) Console.WriteLine(output);
            }
            StandIn.Shutdown();
            return 0;
        }
    }
}
