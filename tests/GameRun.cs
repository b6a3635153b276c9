using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    /// <summary>A first start, from a save of these PlayerPrefs keys when given.</summary>
    public GameRun(Dictionary<string, string> prefs = null)
    {
        prefsDir = Path.Combine(Path.GetTempPath(), "wordgame-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefsDir);
        if (prefs != null)
        {
            Directory.CreateDirectory(prefsDir);
            File.WriteAllText(Path.Combine(prefsDir, "playerprefs.json"), System.Text.Json.JsonSerializer.Serialize(prefs));
        }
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

    /// <summary>Saves the profile as the game does (five frames later), then starts the program again.</summary>
    public void SaveAndRestart()
    {
        Profile.SaveGame();
        Wait(0.5f);
        Restart();
    }

    /// <summary>Sets the furthest completed level, so the next level to play is the one after it.</summary>
    public void SetProgress(int picker, int pack, int level)
    {
        Profile.comp_picker = picker;
        Profile.comp_pack = pack;
        Profile.comp_level = level;
        SaveAndRestart();
    }

    /// <summary>A key press, handled in the next frame (Escape is the back button).</summary>
    public void Key(KeyCode key)
    {
        Input.Press(key);
        Engine.Step();
    }

    public PopupBase Popup(int index)
    {
        return UI.popups[index];
    }

    public bool Showing(int popup)
    {
        return UI.list_active_popup.Contains(UI.popups[popup]);
    }

    /// <summary>The letters of the active game panel, by their place on screen.</summary>
    public List<Letter> Letters()
    {
        MonoBehaviour panel = new MonoBehaviour[] { Overall.mainGame, Overall.gridGame, Overall.pvpGame }.First(p => p.gameObject.activeInHierarchy);
        return panel.GetComponentsInChildren<Letter>().Where(l => l.name.EndsWith("(Clone)")).ToList();
    }

    /// <summary>Swipes the word over the letters of the active game panel: down, drag, up.</summary>
    public void Swipe(string word)
    {
        List<Letter> free = Letters();
        var points = new List<Vector2>();
        foreach (char c in word)
        {
            Letter letter = free.First(l => l.letter == c);
            free.Remove(letter);
            points.Add(letter.transform.position);
        }
        scene.Pointer("down", points[0]);
        foreach (Vector2 p in points.Skip(1)) scene.Pointer("drag", p);
        scene.Pointer("up", points[points.Count - 1]);
    }

    public SD_Level CurrentLevel()
    {
        return StaticData.self.TryGetLevel(Overall.cur_picker, Overall.cur_pack, Overall.cur_level);
    }

    /// <summary>Starts the next level as the Continue button of the main menu does, behind the cover.</summary>
    public void ContinuePlay()
    {
        UI.OnBtn_ContinuePlay();
        Wait(3);
    }

    /// <summary>Swipes every answer of the current level a second apart, then waits for the level-complete popup.</summary>
    public void SolveLevel()
    {
        foreach (string word in CurrentLevel().answers.ToList())
        {
            Swipe(word);
            Wait(1);
        }
        Wait(2);
    }
}
