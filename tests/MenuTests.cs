/*
 * Checks menu features through GameRun. It covers the daily login bonus, the hidden-word reward
 * and the word book, the settings that persist across a restart, the rate prompt, the chain of
 * back-button steps, and the info, share and intro popups. Popups are taken by index into
 * UI.popups: 2 is the daily bonus, 3 the settings, 5 info and 10 hidden words. The rest are taken
 * through UIPopup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void DailyBonusPaysOnceADayTheNextStepTomorrowAndWrapsAfterSeven()
    {
        var run = new GameRun();
        var bonus = (Popup_DailyBonus)run.Popup(2);
        int[] table = Data.DataTable.Inst.DailyLoginCoin;
        int coins = run.Profile.coins;
        // On a first start, the daily bonus popup is already showing.
        Assert.True(run.Showing(2));

        bonus.OnBtn_Get();
        run.Wait(1);
        Assert.Equal(coins + table[0], run.Profile.coins);
        Assert.False(run.Showing(2));
        run.UI.OnBtn_DailyBonus();
        // Reopened the same day, the button reads OK and a second Get pays nothing.
        Assert.Equal("OK", bonus.text_btn.text);
        bonus.OnBtn_Get();
        Assert.Equal(coins + table[0], run.Profile.coins);

        // Moving the last bonus day to yesterday makes the next start offer the bonus again, now
        // paying the second step, table[1].
        run.Profile.dailyBonus_lastDay = Profile.GetDay(DateTime.Now) - 1;
        run.SaveAndRestart();
        Assert.True(run.Showing(2));
        coins = run.Profile.coins;
        ((Popup_DailyBonus)run.Popup(2)).OnBtn_Get();
        Assert.Equal(coins + table[1], run.Profile.coins);

        run.Profile.dailyBonus_lastDay = Profile.GetDay(DateTime.Now) - 1;
        // Once seven bonuses have been collected, the next one wraps back to table[0].
        run.Profile.dailyBonus_gotCount = 7;
        run.SaveAndRestart();
        coins = run.Profile.coins;
        ((Popup_DailyBonus)run.Popup(2)).OnBtn_Get();
        Assert.Equal(coins + table[0], run.Profile.coins);
    }

    [Fact]
    public void HiddenWordRewardKeepsTheRestOfTheCountAndTheBookMasksUnfoundWords()
    {
        var run = new GameRun();
        run.Profile.extra_words = new List<string> { "ABET", "SAT" };
        run.Profile.extra_sessionCount = 13;
        int coins = run.Profile.coins;

        run.UI.OnBtn_ExtraWord();
        var popup = (Popup_ExtraWord)run.Popup(10);
        Assert.Equal("Collect", popup.btnText.text);
        popup.OnBtn_Main();
        Assert.Equal(coins + ConstData.HiddenWordReward, run.Profile.coins);
        // Collecting pays HiddenWordReward and keeps the rest of the count. From 13, that leaves
        // 3, so a collect takes 10.
        Assert.Equal(3, run.Profile.extra_sessionCount);

        popup.OnBtn_Book();
        var book = (Popup_ExtraWordBook)run.Popup((int)UIPopup.ExtraWordBook);
        // The book counts the two words found against every hidden word in the data.
        Assert.Equal("2/" + StaticData.self.extra_words.Count, book.txt_overallProgress.text);
        ExtraBook_MenuItem[] menu = book.GetComponentsInChildren<ExtraBook_MenuItem>();
        Assert.DoesNotContain(menu, m => m.letter == 'B');
        ExtraBook_MenuItem a = menu.Single(m => m.letter == 'A');
        Assert.Equal("1/5", a.txt_num.text);

        a.OnBtnClick();
        string[][] lines = book.GetComponentsInChildren<ExtraBook_LineItem>()
            .Select(l => l.items.Where(t => t.gameObject.activeSelf).Select(t => t.text).ToArray()).ToArray();
        // The A page shows unfound words as "???" and found ones in full. Only active cells are
        // read, so unused cells in a line are ignored.
        Assert.Equal(new[] { new[] { "???", "???", "???", "???" }, new[] { "ABET" } }, lines);
        Assert.Equal("1/5", book.right_overallProgress.text);
    }

    [Fact]
    public void SettingsMuteSoundAndMusicSwitchNoticesAndRate()
    {
        var run = new GameRun();
        run.UI.OnBtn_Setting();
        var setting = (PopupSetting)run.Popup(3);
        setting.FlipSound();
        setting.FlipMusic();
        Assert.True(Singleton<SFXManager>.self.mute);
        Assert.False(run.Overall.ass_musicA.enabled);
        // Turning notices off disables the notification manager and swaps the settings icon to the
        // disabled sprite.
        run.Overall.NoticeManager.ToggleNotice();
        Assert.False(UTNotifications.Manager.Instance.enabled);
        Assert.Same(setting.NoticeDisableSprite, setting.NoticeEnableImg.sprite);

        // Sound mute, music mute and the notice setting all survive a save and restart.
        run.SaveAndRestart();
        Assert.True(Singleton<SFXManager>.self.mute);
        Assert.True(run.Overall.mute_music);
        Assert.False(run.Profile.HasNotice);

        Application.lastOpenedURL = null;
        ((PopupSetting)run.Popup(3)).RateUs();
        Assert.Equal(ConstData.GetUrlLink(), Application.lastOpenedURL);
        ((PopupRate)run.Popup((int)UIPopup.RATE)).OnBtn_No();
        Application.lastOpenedURL = null;
        ((PopupSetting)run.Popup(3)).RateUs();
        Assert.Null(Application.lastOpenedURL);
    }

    [Fact]
    public void BackButtonServesTheTopPopupThenTheGameThenTheScreensAndQuitEnds()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;
        run.Key(KeyCode.Escape);
        // On a first start, the first Escape leaves popup 6 closed and the daily bonus still
        // showing. The second Escape closes the bonus and pays it.
        Assert.False(run.Showing(6));
        Assert.True(run.Showing(2));
        run.Key(KeyCode.Escape);
        Assert.False(run.Showing(2));
        Assert.Equal(coins + Data.DataTable.Inst.DailyLoginCoin[0], run.Profile.coins);
        run.Wait(1);

        run.ContinuePlay();
        // In a game, Escape opens the pause popup, whose To Main returns to the main panel. Escape
        // there does not bring the pause popup back.
        run.Key(KeyCode.Escape);
        Assert.True(run.Showing((int)UIPopup.PAUSED));
        ((PopupSetting)run.Popup((int)UIPopup.PAUSED)).OnBtn_ToMain();
        run.Wait(1);
        Assert.True(run.UI.panelMain.gameObject.activeInHierarchy);
        Assert.False(run.Overall.mainGame.gameObject.activeInHierarchy);
        run.Key(KeyCode.Escape);
        Assert.False(run.Showing((int)UIPopup.PAUSED));

        run.UI.OnBtn_ToLevelGroup();
        run.UI.OpenLevelPack(0, 0);
        // On the level screen, Escape first closes the level list and then goes back to the main
        // panel.
        run.Key(KeyCode.Escape);
        Assert.False(run.UI.panelLevelGroup.showingLevelSelect);
        run.Key(KeyCode.Escape);
        Assert.True(run.UI.panelMain.gameObject.activeInHierarchy);

        // On the main panel, Escape asks to quit, and confirming requests the application to quit.
        run.Key(KeyCode.Escape);
        Assert.True(run.Showing((int)UIPopup.Quit));
        ((PopupQuit)run.Popup((int)UIPopup.Quit)).Btn_QUIT();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void InfoShowsItsTextAndAShareOpensTheSharePopup()
    {
        var run = new GameRun();
        run.UI.ShowInfo("Any text");
        Assert.Equal("Any text", ((PopupInfo)run.Popup(5)).txt.text);

        // The share callback opens the share popup.
        run.Overall.share.callback();
        Assert.True(run.Showing((int)UIPopup.SHARE));

        // A popup hidden, then shown again without its animation, is back in place and opaque.
        PopupBase intro = run.Popup(6);
        intro.Hide();
        run.Wait(1);
        // Show(false) must reset the position and the alpha that Hide's animation changed.
        // Otherwise the popup would reappear displaced or transparent.
        intro.Show(false);
        Assert.Equal(0, intro.transform.localPosition.y);
        Assert.Equal(1, intro.cg.alpha);
    }
}
