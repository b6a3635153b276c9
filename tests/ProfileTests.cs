/*
 * Covers achievements, time and login counters, the beginner gift, and saving and loading, each on
 * a fresh GameRun. Values written to the profile must reach PlayerPrefs within a few frames and
 * come back after Restart or SaveAndRestart. OldSave builds a Base64 save in an older packed
 * binary format. With it, the loader's one-time migration is exercised alongside a corrupt value
 * and a negative coin count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Mgr;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void AReachedAchievementPaysOnceAndMovesToTheNextStep()
    {
        var run = new GameRun();
        // One completed level, set before Show, reaches the first step of the level achievement,
        // so the main menu raises its alert.
        run.Profile.CompletedLevelCount = 1;
        run.UI.panelMain.Show();
        Assert.True(run.UI.panelMain.AlertFinishArchiGo.activeSelf);
        AchievementManager page = run.Overall.AchievementMgr;
        page.gameObject.SetActive(true);
        int i = page.CompleteLevelIndex;
        Assert.Equal("1/1", page.ScrollbarLabel[i].text);
        Assert.Equal("Complete 1 levels", page.ArchievementText[i].text);
        Assert.Equal("Apprentice", page.AvatarAttributeLabel[page.TitleIndex].text);
        Assert.True(page.rewardBtn[i].interactable);
        int coins = run.Profile.coins;

        // Claiming pays ArchievementReward once and records step 1 as paid. It also moves the bar
        // to the next target of 5, which one level has not reached, so the button disables.
        page.rewardBtn[i].onClick.Invoke();

        Assert.Equal(coins + Data.DataTable.Inst.ArchievementReward, run.Profile.coins);
        Assert.Equal(1, run.Profile.CompleteLevelReward);
        Assert.Equal("1/5", page.ScrollbarLabel[i].text);
        Assert.False(page.rewardBtn[i].interactable);

        // With the login reward also claimed and header 2 picked, nothing is left to claim. The
        // alert goes off, and the chosen header sprite shows on the main menu.
        page.rewardBtn[page.LoginIndex].onClick.Invoke();
        page.SelectHeader(2);
        run.UI.panelMain.Show();
        Assert.False(run.UI.panelMain.AlertFinishArchiGo.activeSelf);
        Assert.Same(run.UI.panelMain.UserPhoto[2], run.UI.panelMain.userHeader.sprite);
    }

    [Fact]
    public void TheLastAchievementStepPaysThenShowsCompleted()
    {
        var run = new GameRun();
        List<int> table = Data.DataTable.Inst.UseHintRewardTable;
        // Hint use is set to the table's last threshold, with every earlier step paid, so only the
        // final step is pending. A table of 3 entries gives HintUsedReward 2.
        run.Profile.HintUsed = table[table.Count - 1];
        run.Profile.HintUsedReward = table.Count - 1;
        run.UI.panelMain.Show();
        AchievementManager page = run.Overall.AchievementMgr;
        page.gameObject.SetActive(true);
        int i = page.UseHintIndex;
        Assert.True(page.rewardBtn[i].gameObject.activeSelf);
        Assert.True(page.rewardBtn[i].interactable);
        int coins = run.Profile.coins;

        page.rewardBtn[i].onClick.Invoke();

        Assert.Equal(coins + Data.DataTable.Inst.ArchievementReward, run.Profile.coins);
        // After the final step there is no next target, so the button hides and the completed mark
        // shows instead.
        Assert.False(page.rewardBtn[i].gameObject.activeSelf);
        Assert.True(page.CompleteImg[i].activeSelf);
    }

    [Fact]
    public void LevelTimeCountsOnceAfterALevelWasLeftForTheMenu()
    {
        var run = new GameRun();
        run.ContinuePlay();
        ((PopupSetting)run.Popup((int)UIPopup.PAUSED)).OnBtn_ToMain();
        run.Wait(2);
        run.ContinuePlay();
        run.Wait(5);
        // The range allows the 5-second wait plus the time ContinuePlay takes. Counting the 2
        // seconds spent on the menu, or the first stint twice, would exceed it.
        Assert.InRange(run.Profile.LevelSpentTime, 6, 8);
    }

    [Fact]
    public void QuittingRightAfterAChangeKeepsIt()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;
        ((Popup_DailyBonus)run.Popup(2)).OnBtn_Get();

        // Restarting right after the claim, with no frames waited, checks that the claim is kept
        // without the delayed write seen in the save test.
        run.Restart();

        Assert.Equal(coins + Data.DataTable.Inst.DailyLoginCoin[0], run.Profile.coins);
        // The bonus is not offered again on the same day after the restart.
        Assert.False(run.Showing(2));
    }

    [Fact]
    public void LevelTimeWordsAndLoginsAreCounted()
    {
        var run = new GameRun();
        Assert.Equal(1, run.Profile.LoginWithDayTimes);
        run.ContinuePlay();
        run.Wait(5);
        Assert.InRange(run.Profile.LevelSpentTime, 6, 8);
        run.SolveLevel();

        // Solving moves the running time into LevelPerSpentTime and resets LevelSpentTime to 0.
        // The range sits a second above the earlier one, leaving room for the time passed while
        // solving.
        Assert.InRange(run.Profile.LevelPerSpentTime, 7, 9);
        Assert.Equal(0, run.Profile.LevelSpentTime);
        Assert.Equal(1, run.Profile.CompletedLevelCount);
        Assert.Equal(new List<string> { "CAT", "ACT" }, run.Profile.FindedWord);

        run.SaveAndRestart();
        // A restart on the same day counts no new login. Moving the last login back one day makes
        // the next start count a second day.
        Assert.Equal(1, run.Profile.LoginWithDayTimes);
        run.Profile.LastLoginTime = DateTime.Now.AddDays(-1);
        run.SaveAndRestart();
        Assert.Equal(2, run.Profile.LoginWithDayTimes);
    }

    [Fact]
    public void TheBeginnerGiftCountsDownThenPaysOnce()
    {
        var run = new GameRun();
        PanelMain main = run.UI.panelMain;
        int coins = run.Profile.coins;
        Assert.True(main.NovicesParent.activeSelf);
        Assert.StartsWith("23:", main.NovicesCDLabel.text);
        run.UI.OnBtn_Setting();
        // Pressing the gift before its time shows the wait hint at full alpha and pays nothing.
        main.OnClickNovicesBtn();
        Assert.Equal(1, main.NextTimeGroup.alpha);
        Assert.Equal(coins, run.Profile.coins);
        run.Wait(1);
        // Only the hint's own fade is restarted: the popup shown just before still drops in.
        Assert.Equal(0, run.Popup(3).transform.localPosition.y);

        // Backdating TrioPkgTime by a minute ends the countdown, so the label reads Receive after
        // Show.
        run.Profile.TrioPkgTime = DateTime.Now.AddMinutes(-1);
        main.Show();
        Assert.Equal("Receive", main.NovicesCDLabel.text);
        main.OnClickNovicesBtn();
        // The second press must not pay again: coins rise by NovicesPackageCoin only once.
        main.OnClickNovicesBtn();
        Assert.Equal(coins + Data.DataTable.Inst.NovicesPackageCoin, run.Profile.coins);
        Assert.True(run.Profile.isReceiveTiroPkg);

        run.SaveAndRestart();
        // Once the gift is received, its button stays hidden after a restart.
        Assert.False(run.UI.panelMain.NovicesBtn.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ASavedProfileComesBackAfterARestart()
    {
        var run = new GameRun();
        DateTime day = DateTime.Today.AddDays(-2);
        run.Profile.coins = 777;
        run.Profile.comp_pack = 1;
        run.Profile.comp_level = 2;
        run.Profile.has_noAds = true;
        run.Profile.extra_words = new List<string> { "SAT", "ELK" };
        run.Profile.dc_days = new List<DateTime> { day };
        run.Profile.dc_firstDay = day;
        run.Profile.UserName = "Baker Bob";
        run.Profile.HasPurchased = true;
        run.Profile.SaveGame();
        // The write is delayed: PlayerPrefs still lacks the value after 4 frames and has it by 6.
        run.Wait(4 * Engine.FrameTime);
        Assert.NotEqual(777, PlayerPrefs.GetInt("coins"));
        run.Wait(2 * Engine.FrameTime);
        Assert.Equal(777, PlayerPrefs.GetInt("coins"));

        run.Restart();

        Assert.Equal(777, run.Profile.coins);
        Assert.Equal(1, run.Profile.comp_pack);
        Assert.Equal(2, run.Profile.comp_level);
        Assert.True(run.Profile.has_noAds);
        Assert.Equal(new List<string> { "SAT", "ELK" }, run.Profile.extra_words);
        Assert.Equal(new List<DateTime> { day }, run.Profile.dc_days);
        Assert.Equal(day, run.Profile.dc_firstDay);
        Assert.Equal("Baker Bob", run.Profile.UserName);
        Assert.Equal("Pastry Chef", StaticData.self.pickers[0].name);
        // The title follows progress; comp_pack 1 with comp_level 2 reads Master.
        Assert.Equal("Master", run.UI.panelMain.txt_userTitle.text);
        Assert.Equal("777", run.UI.txt_coin.text);
    }

    /// <summary>
    /// Ints are written as 4-byte little-endian values and bools as single bytes. Str writes each
    /// string as an int byte count followed by its UTF-8 bytes. The fields follow a fixed order,
    /// and the whole buffer is Base64-encoded.
    /// </summary>
    static string OldSave(int coins, int comp_pack, int comp_level, int suspended_pack, int suspended_level)
    {
        var bytes = new MemoryStream();
        var w = new BinaryWriter(bytes, Encoding.UTF8);
        void Str(string s) { byte[] b = Encoding.UTF8.GetBytes(s); w.Write(b.Length); w.Write(b); }
        w.Write(coins);
        w.Write(40);
        foreach (bool b in new[] { true, false, false, false, false, false }) w.Write(b);
        w.Write(0);
        w.Write(3);
        w.Write(0);
        w.Write(comp_pack);
        w.Write(comp_level);
        // The words are one string joined by *, which loads back as the list LAP, PAL.
        Str("LAP*PAL");
        Str(string.Empty);
        w.Write(0);
        w.Write(suspended_pack);
        w.Write(suspended_level);
        return Convert.ToBase64String(bytes.ToArray());
    }

    [Fact]
    public void AnOldPackedSaveIsMigratedOnceAndACorruptOneIgnored()
    {
        string key = Profile.savePrefix + "*" + Profile.saveVersion;
        var run = new GameRun(new Dictionary<string, string> { { key, OldSave(1234, 0, 4, 1, 0) } });

        Assert.Equal(1234, run.Profile.coins);
        Assert.True(run.Profile.has_noAds);
        Assert.False(run.Profile.show_intro);
        Assert.Equal(4, run.Profile.comp_level);
        Assert.Equal(new List<string> { "LAP", "PAL" }, run.Profile.suspen_words);
        Assert.Equal(5, run.Profile.suspen_globalId);
        // Migration deletes the packed key, so the next start loads the new format instead of
        // migrating again.
        Assert.False(PlayerPrefs.HasKey(key));
        run.Profile.coins = 1000;
        run.SaveAndRestart();
        Assert.Equal(1000, run.Profile.coins);

        // A value that is not valid Base64 is ignored, and the profile starts fresh with the
        // initial coins and comp_level -1.
        run = new GameRun(new Dictionary<string, string> { { key, "not base64!" } });
        Assert.Equal(Data.DataTable.Inst.InitCoinCount, run.Profile.coins);
        Assert.Equal(-1, run.Profile.comp_level);
    }

    [Fact]
    public void ANegativeCoinCountIsResetOnLoad()
    {
        var run = new GameRun(new Dictionary<string, string> { { "coins", "-5" } });
        // A negative count is replaced by 200, the same amount a new profile starts with.
        Assert.Equal(200, run.Profile.coins);
    }
}
