using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game's statics (OverallScript.self, the engine) are one per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game the way the start does (GameScene), with PlayerPrefs in a folder of its own.
/// </summary>
public class GameRun
{
    public readonly string prefsDir;
    public GameScene scene;

    public GameRun()
    {
        prefsDir = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
        Restart();
    }

    /// <summary>Ends the program (PlayerPrefs written) and starts it again.</summary>
    public void Restart()
    {
        scene?.Quit();
        scene = GameScene.Start();
        Engine.Run(2);
    }

    public OverallScript Overall { get { return scene.overall; } }
    public UIScript UI { get { return scene.uis; } }
    public Profile Profile { get { return scene.overall.profile; } }

    public void Wait(float seconds)
    {
        Engine.Run(seconds);
    }
}
