// Stand-in for WheelBridge.exe, the mod's bridge program, which drives the game through a virtual wheel device
// and can't be had here. It prints the arguments and the working folder it was started with, then exits.
using System;

internal static class WheelBridge
{
    private static void Main(string[] args)
    {
        Console.WriteLine("WheelBridge stand-in: [" + string.Join("] [", args) + "] in " + Environment.CurrentDirectory);
    }
}
