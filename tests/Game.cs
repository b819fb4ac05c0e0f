using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scene and runs it as Unity would; what the stand-ins print is kept in Log.</summary>
static class Game
{
    public static StringWriter Log;

    public static void Load(bool fresh = true, string timeServer = "127.0.0.1")
    {
        // Load(false) keeps the saved prefs, so it acts as a new launch of the same install.
        if (fresh) PlayerPrefs.DeleteAll();
        // This direction is static and outlives the scene, so a drag left by an earlier test would
        // still steer.
        MoveJoystick.direction = Vector2.zero;
        Log = new StringWriter();
        // The time server's reply can be printed off the main thread, so writes to Log go through
        // a synchronised wrapper.
        Console.SetOut(TextWriter.Synchronized(Log));
        Scene.Load(timeServer);
        Engine.Frame();
    }

    public static void Run(float seconds)
    {
        // Each second of play is 60 frames, so Run(1.5f) runs 90.
        for (int i = 0; i < seconds * 60; i++) Engine.Frame();
    }

    /// <summary>Runs frames, giving the time server's answer real time to arrive, until done or seconds pass.</summary>
    public static void RunUntil(Func<bool> done, float seconds = 2f)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
        {
            Thread.Sleep(10);
            Engine.Frame();
        }
    }

    /// <summary>Presses play; only the first ai AI spinners stay on the map.</summary>
    public static Player Play(int ai = 0)
    {
        Assert.True(Scene.Click("play"));
        var all = GameManager.instance.allPlayers;
        // Only the first ai spinners that are not the player are kept.
        var kept = all.Where(p => !p.IsPlayer()).Take(ai).ToList();
        all.RemoveAll(p => !p.IsPlayer() && !kept.Contains(p));
        return GameManager.instance.myPlayer;
    }

    /// <summary>The player is hit by a far stronger spinner; game over follows in the next frames.</summary>
    public static void Die()
    {
        GameManager.instance.myPlayer.GetHit(new Vector2(1f, 0f), new EnemyControl(), 100000);
        Run(0.1f);
    }

    public static int Count(string text)
    {
        // This counts matching lines, not matches, so two hits on one line count once.
        return Log.ToString().Split('\n').Count(l => l.Contains(text));
    }
}
