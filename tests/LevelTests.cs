/*
 * Checks level play and the level-selection screen through GameRun. It covers the pay-out and the
 * next level, locked packs and levels that refuse to start, the unlock sequence at a pack's end,
 * the level-up popup at a picker's end, the rate prompt, wrong, repeated, short and hidden-word
 * swipes, the blue-letter rule, replays that pay nothing, and in-level progress kept across a
 * restart. Pickers lists the LevelGroupUnit children, so pickers[p].packs[k] is pack k of picker
 * p.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests
{
    static string Shown(AnswerRow row)
    {
        return string.Concat(row.txts.Select(t => t.text));
    }

    static LevelGroupUnit[] Pickers(GameRun run)
    {
        return run.UI.panelLevelGroup.GetComponentsInChildren<LevelGroupUnit>();
    }

    [Fact]
    public void LevelPlayedBySwipesPaysAndContinueStartsTheNext()
    {
        var run = new GameRun();
        run.ContinuePlay();
        // The title counts levels from 1, while comp_level below stores the index 0 of the
        // completed level.
        Assert.Equal("Morning I 1", run.Overall.mainGame.txt_level.text);
        int coins = run.Profile.coins;

        run.SolveLevel();

        Assert.Equal(coins + ConstData.Get_Level_RewardCoin(0), run.Profile.coins);
        Assert.Equal(0, run.Profile.comp_level);
        Assert.Equal("CAT", Shown(run.Overall.mainGame.answerGroup.answer_rows[0]));
        Assert.True(run.Showing((int)UIPopup.LEVEL_COMPLETE));

        ((PopupLevelComplete)run.Popup(0)).OnClk_Continue();
        run.Wait(1);
        Assert.Equal("Morning I 2", run.Overall.mainGame.txt_level.text);
        // Sorting the letters makes the check independent of where the next level places them.
        Assert.Equal("DGO", string.Concat(run.Letters().Select(l => l.letter).OrderBy(c => c)));
    }

    [Fact]
    public void LevelScreenShowsLocksAndRefusesLockedStarts()
    {
        var run = new GameRun();
        run.UI.OnBtn_ToLevelGroup();
        run.Wait(1);
        LevelGroupUnit[] pickers = Pickers(run);
        // Only the first pack of the first picker is open. The next pack and the whole second
        // picker are locked.
        Assert.True(pickers[0].packs[0].img_go.enabled);
        Assert.True(pickers[0].packs[1].img_lock.enabled);
        Assert.True(pickers[1].packs[0].img_lock.enabled);

        pickers[0].packs[1].btn_go.onClick.Invoke();
        // Popup 5 is the info popup, and it carries the refusal text.
        Assert.Equal(LanguageSetting.Inst.CompletePreviousLevel, ((PopupInfo)run.Popup(5)).txt.text);
        run.Popup(5).Hide();
        run.Wait(1);

        pickers[0].packs[0].btn_go.onClick.Invoke();
        run.Wait(1);
        LevelSelectUnit[] levels = run.UI.panelLevelGroup.GetComponentsInChildren<LevelSelectUnit>();
        Assert.Equal(5, levels.Length);
        Assert.False(levels[0].img_lock.enabled);
        Assert.True(levels[1].img_lock.enabled);
        // A unit rendered again keeps a single set of letters.
        levels[0].RenderLevel(0, 0, 0);
        run.Wait(0.1f);
        Assert.Equal(StaticData.self.TryGetLevel(0, 0, 0).all_letters.Length, levels[0].tiny_container.childCount);
        levels[1].btn_play.onClick.Invoke();
        Assert.Equal(LanguageSetting.Inst.CompletePreviousLevel2, ((PopupInfo)run.Popup(5)).txt.text);

        levels[0].btn_play.onClick.Invoke();
        // The cover goes up at once, and the game panel shows about a second later.
        Assert.True(run.Overall.cover.gameObject.activeSelf);
        run.Wait(1);
        Assert.True(run.Overall.mainGame.gameObject.activeInHierarchy);
        Assert.Equal("Morning I 1", run.Overall.mainGame.txt_level.text);
    }

    [Fact]
    public void PackEndPlaysTheUnlockSequence()
    {
        var run = new GameRun();
        // A pack has five levels, so with level 3 completed the level played is index 4, the
        // pack's last. Continue then opens the level screen behind the unlock cover for about 6
        // seconds.
        run.SetProgress(0, 0, 3);
        run.ContinuePlay();
        run.SolveLevel();
        ((PopupLevelComplete)run.Popup(0)).OnClk_Continue();
        run.Wait(0.1f);
        Assert.True(run.UI.panelLevelGroup.gameObject.activeInHierarchy);
        Assert.True(run.UI.panelLevelGroup.cover.activeSelf);
        run.Wait(6);
        Assert.False(run.UI.panelLevelGroup.cover.activeSelf);
        Assert.True(Pickers(run)[0].packs[0].img_complete.enabled);
        Assert.True(Pickers(run)[0].packs[1].img_go.enabled);
    }

    [Fact]
    public void PickerEndShowsLevelUpWhichBackClosesBeforeTheUnlockSequence()
    {
        var run = new GameRun();
        // The level played, index 4 of pack 1, ends the picker. The level-up popup shows before
        // the level screen.
        run.SetProgress(0, 1, 3);
        run.ContinuePlay();
        run.SolveLevel();
        ((PopupLevelComplete)run.Popup(0)).OnClk_Continue();
        var levelUp = (PopupLevelUp)run.Popup((int)UIPopup.LEVEL_UP);
        Assert.True(run.Showing((int)UIPopup.LEVEL_UP));
        Assert.Contains("Promoted to Junior Baker.", levelUp.txt_content.text);
        Assert.False(run.UI.panelLevelGroup.gameObject.activeInHierarchy);

        // Escape closes the level-up popup, and only then does the unlock sequence run on the
        // level screen.
        run.Key(KeyCode.Escape);
        Assert.False(run.Showing((int)UIPopup.LEVEL_UP));
        Assert.True(run.UI.panelLevelGroup.cover.activeSelf);
        run.Wait(9);
        Assert.False(run.UI.panelLevelGroup.cover.activeSelf);
        Assert.False(levelUp.gameObject.activeSelf);
        // Back on the level screen, Escape returns to the main panel.
        run.Key(KeyCode.Escape);
        Assert.Same(run.UI.panelMain, run.UI.active_panel);
    }

    [Fact]
    public void RateAsksAfterTheFirstLevelOfAPackOutsideTheFirstPicker()
    {
        var run = new GameRun();
        // With level 4 of pack 1 completed, the level played is the first one after the picker's
        // end. After Continue, cur_level is 1 and the rate popup is showing.
        run.SetProgress(0, 1, 4);
        run.ContinuePlay();
        run.SolveLevel();
        ((PopupLevelComplete)run.Popup(0)).OnClk_Continue();
        Assert.True(run.Showing((int)UIPopup.RATE));
        Assert.Equal(1, run.Overall.cur_level);
    }

    [Fact]
    public void RepeatedWrongShortAndHiddenSwipes()
    {
        var run = new GameRun();
        run.SetProgress(0, 0, 2);
        run.ContinuePlay();
        MainGame game = run.Overall.mainGame;
        AudioSource sfx = Singleton<SFXManager>.self.ass;

        run.Swipe("ART");
        run.Swipe("ART");
        // A word already found again plays the repeated-word sound.
        Assert.Same(Singleton<SFXManager>.self.acs[SFXManager.SID7_repeated_word], sfx.lastPlayed);

        // Three wrong words in a row show the help button.
        for (int i = 0; i < 3; i++) run.Swipe("TRS");
        Assert.True(game.btn_help.activeSelf);

        // Five single-letter swipes bring up the swipe-letters message, which is read after 1.5
        // seconds.
        for (int i = 0; i < 5; i++) run.Swipe("S");
        run.Wait(1.5f);
        Assert.Equal(LanguageSetting.Inst.SwipeLetters, game.ingamePopup_text.text);

        // A hidden word goes into extra_words and raises the session count. The same word a second
        // time only gets the found-before message, and the count stays at 1.
        run.Swipe("SAT");
        Assert.Contains("SAT", run.Profile.extra_words);
        Assert.Equal(1, run.Profile.extra_sessionCount);
        run.Swipe("SAT");
        run.Wait(1.5f);
        Assert.Equal(LanguageSetting.Inst.FoundHiddenWordBefore, game.ingamePopup_text.text);
        Assert.Equal(1, run.Profile.extra_sessionCount);
        // Skip(1) leaves out the first row, the only one these swipes may complete.
        Assert.DoesNotContain(game.answerGroup.answer_rows.Skip(1), r => r.completed);
    }

    [Fact]
    public void WordWithoutTheBlueLetterIsRefused()
    {
        var run = new GameRun();
        // The level played here has a blue letter M, which must be in every word. LIE lacks it, so
        // it is refused and not kept as a hidden word.
        run.SetProgress(0, 1, 0);
        run.ContinuePlay();
        Letter blue = run.Letters().First(l => l.letter == 'M');
        Assert.Equal(blue.specialColor, blue.text.color);

        run.Swipe("LIE");
        run.Wait(1.5f);
        Assert.Equal(LanguageSetting.Inst.RequireBlueLetters, run.Overall.mainGame.ingamePopup_text.text);
        Assert.DoesNotContain("LIE", run.Profile.extra_words);
    }

    [Fact]
    public void ReplayedLevelPaysNothing()
    {
        var run = new GameRun();
        run.ContinuePlay();
        run.SolveLevel();
        ((PopupLevelComplete)run.Popup(0)).OnClk_Continue();
        run.Wait(1);
        int coins = run.Profile.coins;

        // Replaying an already completed level pays no coins and leaves comp_level as it was. The
        // complete popup shows its already-done text.
        run.Overall.StartGame(0, 0, 0);
        run.Wait(3);
        run.SolveLevel();

        Assert.Equal(coins, run.Profile.coins);
        Assert.Equal(0, run.Profile.comp_level);
        Assert.True(((PopupLevelComplete)run.Popup(0)).txt_already.gameObject.activeSelf);
    }

    [Fact]
    public void InLevelProgressComesBackAfterARestart()
    {
        var run = new GameRun();
        run.SetProgress(0, 0, 2);
        run.ContinuePlay();
        run.Swipe("STAR");
        run.Overall.mainGame.Hint();
        // The half-second wait covers the save, which the game makes five frames later. The
        // restart below happens with no explicit save.
        run.Wait(0.5f);

        run.Restart();
        run.ContinuePlay();

        var rows = run.Overall.mainGame.answerGroup.answer_rows;
        // After the restart, the found word STAR and the hinted letter of row 0 are both back.
        Assert.Equal("STAR", Shown(rows[3]));
        Assert.True(rows[3].completed);
        Assert.Equal(1, rows[0].hint_num);
        Assert.Equal("A", Shown(rows[0]));
    }
}
