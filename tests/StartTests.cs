/*
 * Checks game start. A new profile lands on the main menu with 200 coins, the Apprentice title and
 * the daily bonus popup. Program.Main reads scripted commands from standard input. Console input
 * and output are swapped for that run and restored in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewProfileStartsToMainMenuWithCoinsTitleAndDailyBonus()
    {
        var run = new GameRun();

        Assert.True(run.UI.panelMain.gameObject.activeInHierarchy);
        Assert.Same(run.UI.panelMain, run.UI.active_panel);
        Assert.Equal("200", run.UI.txt_coin.text);
        Assert.Equal("Apprentice", run.UI.panelMain.txt_userTitle.text);
        Assert.Contains(run.UI.popups[2], run.UI.list_active_popup);
        Assert.True(run.UI.popups[2].gameObject.activeInHierarchy);
    }

    [Fact]
    public void StartCallsOnlyWhatASceneButtonCallsAndNeverThePurchaseGrant()
    {
        string today = Profile.GetDay(DateTime.Now).ToString();
        // Seeding today's watch count as 1 lets the test detect a ClearAdsTimes reset, which would
        // change it.
        new GameRun(new Dictionary<string, string> { { "watchAd_lastDay", today }, { "watchAd_count", "1" } });
        TextReader stdin = Console.In;
        TextWriter stdout = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader("call OverallScript.BuyNoAds\ncall OverallScript.AddCoin 7000\ncall DebugSetting.ClearAdsTimes\nquit\n"));
        Console.SetOut(output);
        int exit;
        try { exit = Program.Main(); }
        finally { Console.SetIn(stdin); Console.SetOut(stdout); }

        Profile profile = OverallScript.self.profile;
        Assert.Equal(0, exit);
        // Each of the three calls prints one "refused:", so the split yields four pieces.
        Assert.Equal(3, output.ToString().Split("refused:").Length - 1);
        Assert.False(profile.has_noAds);
        Assert.Equal(200, profile.coins);
        Assert.Equal(1, profile.watchAd_count);
    }
}
