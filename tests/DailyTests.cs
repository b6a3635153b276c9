/*
 * Drives the daily challenge panel through GameRun. The tests open the panel, play its levels with
 * simulated swipes, and check the coins paid, the day recorded, the streak reward, the reset of
 * progress left from an earlier day, and the round of levels chosen by how far today is from
 * dc_firstDay. Each test starts a fresh GameRun. Where a test edits Profile fields that must be
 * loaded at start, it calls SaveAndRestart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class DailyTests
{
    /// <summary>
    /// Plays one level without checking it. It waits 3 seconds for the level to appear behind the
    /// cover, swipes each word a second apart, and then waits 2 more seconds so the level-complete
    /// popup is up before the caller reads it.
    /// </summary>
    static void Play(GameRun run, params string[] words)
    {
        run.Wait(3);
        foreach (string word in words)
        {
            run.Swipe(word);
            run.Wait(1);
        }
        run.Wait(2);
    }

    [Fact]
    public void ThreeDailyLevelsPlayedBySwipesPayAndRecordTheDay()
    {
        var run = new GameRun();
        DateTime today = DateTime.Today;
        run.UI.OnBtn_DailyPanel();
        Panel_Daily panel = run.UI.panelDaily;
        // On a first start, opening the panel shows today's day of the month and a streak count of
        // zero. It also stores today as dc_firstDay, which fixes the round of levels played.
        Assert.Equal(today.Day.ToString(), panel.txt_book_Day.text);
        Assert.Equal("0/" + ConstData.DC_REWARD_DAYS, panel.txt_barCenter.text);
        Assert.Equal(today, run.Profile.dc_firstDay);
        int coins = run.Profile.coins;

        panel.OnBtn_Play();
        Assert.Equal("Pets", run.Overall.gridGame.txt_hint.text);
        Play(run, "CAT", "DOG");
        Assert.Equal(coins + ConstData.DC_LEVEL_COINS, run.Profile.coins);
        Assert.Equal(1, run.Profile.inday_progess);
        // Index 0 of the popups is the level-complete popup. The same instance is reused for every
        // level, so the one reference works for all three Continue calls.
        var complete = (PopupLevelComplete)run.Popup(0);
        Assert.True(run.Showing(0));
        Assert.Equal("Daily Challenge", complete.txt_title_name.text);

        complete.OnClk_Continue();
        // Each Continue starts the next daily level at once, shown here by its hint text.
        Assert.Equal("Summer", run.Overall.gridGame.txt_hint.text);
        Play(run, "SUN", "HOT");
        complete.OnClk_Continue();
        Assert.Equal("A colour", run.Overall.gridGame.txt_hint.text);
        Play(run, "RED");
        complete.OnClk_Continue();

        // After the third level, Continue goes back to the daily panel instead of a fourth level.
        Assert.True(panel.gameObject.activeInHierarchy);
        Assert.Equal(3, run.Profile.inday_progess);
        // Today is recorded in dc_days once, not once per level, while the coins are paid per
        // level.
        Assert.Equal(new List<DateTime> { today }, run.Profile.dc_days);
        Assert.Equal(coins + 3 * ConstData.DC_LEVEL_COINS, run.Profile.coins);
        Assert.True(panel.txt_all_completed.gameObject.activeSelf);
    }

    [Fact]
    public void ASwipeStepsOnlyToNeighbouringCells()
    {
        var run = new GameRun();
        run.UI.OnBtn_DailyPanel();
        run.UI.panelDaily.OnBtn_Play();
        run.Wait(3);
        var letters = run.Letters();
        // The checks below rely on the grid of the first daily level, where G is not next to C and
        // O is.
        UnityEngine.Vector2 c = letters.First(l => l.letter == 'C').transform.position;
        UnityEngine.Vector2 g = letters.First(l => l.letter == 'G').transform.position;
        UnityEngine.Vector2 o = letters.First(l => l.letter == 'O').transform.position;

        run.scene.Pointer("down", c);
        // A drag onto a cell that does not touch the last letter adds nothing, so the word stays
        // "C".
        run.scene.Pointer("drag", g);
        Assert.Equal("C", run.Overall.gridGame.tempLetters.tempLettertxt.text);
        run.scene.Pointer("drag", o);
        Assert.Equal("CO", run.Overall.gridGame.tempLetters.tempLettertxt.text);
        run.scene.Pointer("up", o);

        // Pressed outside the letters, the first letter dragged onto starts the word wherever it is.
        UnityEngine.Vector2 t = letters.First(l => l.letter == 'T').transform.position;
        // This point is taken to lie outside every letter cell.
        run.scene.Pointer("down", new UnityEngine.Vector2(540, 1500));
        run.scene.Pointer("drag", t);
        Assert.Equal("T", run.Overall.gridGame.tempLetters.tempLettertxt.text);
        run.scene.Pointer("up", t);
    }

    [Fact]
    public void TheStreakRewardPaysOnlyAfterTheSpanAndOnce()
    {
        var run = new GameRun();
        DateTime today = DateTime.Today;
        // dc_days is seeded with DC_REWARD_DAYS - 1 earlier days, from yesterday back. With a span
        // of 7, that is days -1 to -6, one short of the span.
        run.Profile.dc_firstDay = today.AddDays(-10);
        run.Profile.dc_days = Enumerable.Range(1, ConstData.DC_REWARD_DAYS - 1).Select(d => today.AddDays(-d)).ToList();
        run.SaveAndRestart();
        int coins = run.Profile.coins;

        run.UI.OnBtn_DailyPanel();
        run.UI.panelDaily.OnBtn_GetReward();
        // With one day short, the claim is refused and no coins move.
        Assert.Equal(coins, run.Profile.coins);

        // This adds the missing day to the loaded profile in memory, with no save. Reopening the
        // panel reads it, so the count reaches the full span.
        run.Profile.dc_days.Add(today.AddDays(-ConstData.DC_REWARD_DAYS));
        run.UI.OnBtn_DailyPanel();
        run.UI.panelDaily.OnBtn_GetReward();
        Assert.Equal(coins + ConstData.DC_REWARD_COINS, run.Profile.coins);
        Assert.Equal(1, run.Profile.dc_rewardGetTimes);
        // A second claim after the reward has been taken pays nothing, and dc_rewardGetTimes stays
        // at 1.
        run.UI.panelDaily.OnBtn_GetReward();
        Assert.Equal(coins + ConstData.DC_REWARD_COINS, run.Profile.coins);
    }

    [Fact]
    public void LeftoverProgressFromAnEarlierDayCanBeReset()
    {
        var run = new GameRun();
        run.Profile.dc_firstDay = DateTime.Today.AddDays(-3);
        // Progress of 1 dated yesterday is leftover from an earlier day, and that is what makes
        // the reset button appear.
        run.Profile.inday_date = DateTime.Today.AddDays(-1);
        run.Profile.inday_progess = 1;
        run.SaveAndRestart();

        run.UI.OnBtn_DailyPanel();
        Assert.True(run.UI.panelDaily.btn_reset.activeSelf);
        // The reset clears the progress, moves inday_date to today and hides the button.
        run.UI.panelDaily.OnBtn_Reset();

        Assert.False(run.UI.panelDaily.btn_reset.activeSelf);
        Assert.Equal(0, run.Profile.inday_progess);
        Assert.Equal(DateTime.Today, run.Profile.inday_date);
    }

    [Fact]
    public void ALaterDayPlaysTheNextRoundOfLevels()
    {
        var run = new GameRun();
        // With dc_firstDay one day back, the level offered is the first of the next round. Its
        // hint differs from the "Pets" level that a first day gives.
        run.Profile.dc_firstDay = DateTime.Today.AddDays(-1);
        run.SaveAndRestart();

        run.UI.OnBtn_DailyPanel();
        run.UI.panelDaily.OnBtn_Play();

        Assert.Equal("On the farm", run.Overall.gridGame.txt_hint.text);
    }
}
