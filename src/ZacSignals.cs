/*
 * Defines nine named event signals through EventSignal.Define and keeps the returned ids in static
 * fields. Static initializers run in textual order, when the class is first used.
 */
using UnityEngine;
using bbHsmFrameworkInternals;

public static class ZacSignals
{
    public static int Wait = EventSignal.Define("wait", 0);
    public static int Play = EventSignal.Define("play", 0);
    public static int Idle = EventSignal.Define("idle", 0);
    public static int Bat = EventSignal.Define("bat", 0);
    public static int Move = EventSignal.Define("move", 0);
    public static int Shotgun = EventSignal.Define("shotgun", 0);
    public static int GameOver = EventSignal.Define("gameOver", 0);
    public static int BowledOut = EventSignal.Define("bowledOut", 0);
    public static int BallBowled = EventSignal.Define("ballBowled", 0);
}
