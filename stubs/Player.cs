// Stand-in for the Unity player (the host program) and the device: Main makes the first scene and
// runs the frame loop.
using System;

public static class Player
{
    public static int Main(string[] args)
    {
        return 0;
    }
}
