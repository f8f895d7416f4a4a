using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// The start: registers the scenes and assets, loads build index 0, runs frames and reads
    /// typed commands, one a line, from standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Runner.Boot();
            string line;
            while (!Runner.Ended && (line = Console.In.ReadLine()) != null)
            {
                string output;
                try
                {
                    output = Runner.Exec(line);
                }
                catch (ArgumentException e)
                {
                    output = e.Message + "\n";
                }
                if (output.Length > 0)
                {
                    Console.Write(output);
                }
            }
            // The end of the input ends the game as a quit does.
            UnityEngine.EngineLoop.Quit();
            return 0;
        }
    }
}
