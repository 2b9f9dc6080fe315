/*
 * Static state that lasts across scene loads: boss win flags, hard mode, volume levels and a
 * player reference. Reset clears only the three win flags.
 */
using UnityEngine;

public static class GlobalData
{
    public static bool lilyWon;
    public static bool ludwigWon;
    public static bool pokiWon;
    public static bool hardMode;

    public static float musicVolume = 1;
    public static float effectsVolume = 1;

    public static PlayerMovement player;

    public static void Reset()
    {
        pokiWon = ludwigWon = lilyWon = false;
    }
}
