using System;

namespace Host
{
    /// <summary>
    /// The start: plays the engine's part for the game's scripts.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Citizens host started.");
            return 0;
        }
    }
}
