/*
 * Exercises the shop popup, store purchases and restores, reward videos, the starter kit offer and
 * the ad display rules through a GameRun. OpenShop opens popup 1 and returns its items in
 * hierarchy order. Id and Info read an item type's store id and the text of info popup 5. Each
 * test can act through the UI or call the store directly, then check the message or profile it
 * leaves.
 */
using System;
using System.Linq;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
    static ShopItem[] OpenShop(GameRun run)
    {
        run.UI.OnBtn_Shop();
        run.Wait(1);
        return run.Popup(1).GetComponentsInChildren<ShopItem>();
    }

    static string Id(ShopItemType type)
    {
        return LanguageSetting.Inst.TotalShopItem.First(i => i.type == type).shopId;
    }

    static string Info(GameRun run)
    {
        return ((PopupInfo)run.Popup(5)).txt.text;
    }

    [Fact]
    public void APurchaseIsRefusedByTheUnpaidStore()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;
        ShopItem[] items = OpenShop(run);
        // The reward video comes first, then the coin packs, with No Ads last.
        Assert.Equal(new[] { "+5", "240", "600", "1500", "7000", "No Ads" }, items.Select(i => i.txt_money.text));

        // The 240-coin pack is declined by the store; the message joins two localized strings with
        // a newline, and nothing is granted.
        items[1].btn.onClick.Invoke();

        Assert.Equal(LanguageSetting.Inst.PurchaseFailed + "\n" + LanguageSetting.Inst.PaymentDeclined, Info(run));
        Assert.Equal(coins, run.Profile.coins);
        Assert.Equal(0, run.Profile.PurchaseTimes);
    }

    [Fact]
    public void AWatchedRewardVideoPaysItsCoins()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;
        ShopItem watch = OpenShop(run)[0];
        // The label is formatted with the views left today: 5 before watching and 4 after one.
        Assert.Equal(string.Format(LanguageSetting.Inst.FreeVedioTimes, 5), watch.txt_more.text);

        watch.btn.onClick.Invoke();
        Assert.True(run.Showing((int)UIPopup.RewardAdDone));
        ((PopupRewardAdDone)run.Popup((int)UIPopup.RewardAdDone)).OnBtn_collect();

        Assert.Equal(coins + Data.DataTable.Inst.VedioReward, run.Profile.coins);
        Assert.Equal(1, run.Profile.PlayAdsTimes);
        Assert.Equal(string.Format(LanguageSetting.Inst.FreeVedioTimes, 4), watch.txt_more.text);
        Assert.Contains(GameAnalyticsSDK.GameAnalytics.events, e => e.Contains("rewardVideo"));
    }

    [Fact]
    public void EachItemKindPaidByTheStoreGrantsWhatItIs()
    {
        var run = new GameRun();
        int coins = run.Profile.coins;

        StoreStandIn.Pay(Id(ShopItemType.Coins));
        Assert.Equal(coins + 240, run.Profile.coins);
        Assert.True(run.Profile.HasPurchased);
        Assert.Equal("Pastry Chef", StaticData.self.pickers[0].name);

        StoreStandIn.Pay(Id(ShopItemType.NoAds));
        Assert.True(run.Profile.has_noAds);

        StoreStandIn.Pay(Id(ShopItemType.StarterKit));
        StoreStandIn.Pay(Id(ShopItemType.StarterKit));
        // The two kit payments together add 3000 coins, while PurchaseTimes counts all four
        // payments, the repeated kit included.
        Assert.Equal(coins + 240 + 3000, run.Profile.coins);
        Assert.True(run.Profile.startKitPurchased);
        Assert.Equal(4, run.Profile.PurchaseTimes);
    }

    [Fact]
    public void RestoreIsRefusedAndAStoreNotYetReadySaysSo()
    {
        var run = new GameRun();
        run.Overall.RecoverPurchase();
        Assert.Equal(LanguageSetting.Inst.RecoverFailed, Info(run));

        // A fresh IAPManager is not yet initialized, so the purchase asks to try later. The
        // 0.1-second wait lets initialization finish, leaving inited at 1.
        run.Overall.iap = new IAPManager();
        run.Overall.iap.Purchase(Id(ShopItemType.Coins));
        Assert.Equal(LanguageSetting.Inst.TryAgainLater, Info(run));
        run.Wait(0.1f);
        Assert.Equal(1, run.Overall.iap.inited);
    }

    [Fact]
    public void TheStarterKitIsOfferedForItsWindowAndAgainOnlyAfterTheInterval()
    {
        var run = new GameRun();
        Assert.True(ShopItemStarterKit.TryToTriggerStarterKit());
        ShopItem[] items = OpenShop(run);
        var kit = (ShopItemStarterKit)items[0];
        Assert.Equal("01:59", kit.txt_countdown.text);
        // While the kit is offered, the No Ads item is absent from the shop.
        Assert.DoesNotContain(items, i => i.txt_money.text == "No Ads");

        // A trigger time a minute past the window hides the kit within 0.1 seconds and refuses a
        // new trigger before the interval.
        run.Profile.startKit_triggerTime = DateTime.Now.AddHours(-ConstData.StarterKit_TimeInHour).AddMinutes(-1);
        run.Wait(0.1f);
        Assert.False(kit.gameObject.activeSelf);
        Assert.False(ShopItemStarterKit.TryToTriggerStarterKit());

        run.Profile.startKit_triggerTime = DateTime.Now.AddHours(-ConstData.StarterKit_Interval).AddMinutes(-1);
        Assert.True(ShopItemStarterKit.TryToTriggerStarterKit());
    }

    [Fact]
    public void RewardVideosStopAtTheDailyLimit()
    {
        var run = new GameRun();
        ShopItem watch = OpenShop(run)[0];
        // At the daily limit the press shows the come-back message and no reward popup.
        run.Profile.watchAd_count = Data.DataTable.Inst.VedioRewardMaxTimes;

        watch.btn.onClick.Invoke();

        Assert.Equal(LanguageSetting.Inst.ComeBackTommorrow, Info(run));
        Assert.False(run.Showing((int)UIPopup.RewardAdDone));
    }

    [Fact]
    public void AdsRespectNoAdsAndTheInterstitialInterval()
    {
        var run = new GameRun();
        // The call log is static, so it is cleared to count only this test's calls; the second
        // ShowPic falls inside the interval and logs nothing.
        AdinCube.calls.Clear();
        run.Overall.ads.ShowBanner();
        run.Overall.ads.ShowPic();
        run.Overall.ads.ShowPic();
        Assert.Equal(new[] { "Banner.Show", "Interstitial.Show" }, AdinCube.calls);

        // A reward video that ends in a caller's own finish action no longer holds back the
        // interstitial on the return to the app.
        run.Profile.last_AdsTime = DateTime.MinValue;
        run.Overall.ads.OnRewardVedioFinish = () => { };
        run.Overall.ads.ShowReward();
        run.Overall.ads.ShowAppBackPic();
        Assert.Equal("Interstitial.Show", AdinCube.calls.Last());

        run.Profile.has_noAds = true;
        // With has_noAds set, neither banner nor interstitial shows, even with the interval long
        // past.
        run.Profile.last_AdsTime = DateTime.MinValue;
        AdinCube.calls.Clear();
        run.Overall.ads.ShowBanner();
        run.Overall.ads.ShowPic();
        Assert.Empty(AdinCube.calls);
    }
}
