// Stand-in for the game's servers: entry point of the console program.
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
