/*
 * Tracks one level, daily level or PVP round at a time and reports it, along with shop, coin and
 * click events, to GameAnalytics. A start method resets the hint and coin counters and stamps the
 * start time; the matching complete method turns the elapsed time into whole seconds and sends the
 * stored counters. This class only resets the counters, it never increments them. The static self
 * is set in Awake, so callers need the component awake before using it.
 */
using UnityEngine;
using wuxingogo.Runtime;

public class AnalyticManager : XMonoBehaviour {
    public static AnalyticManager self;

    /// <summary>
    /// Reset by each start method; sent by the complete methods as the hint count.
    /// </summary>
    public int level_hint_count;
    public int level_coin_get;
    public System.DateTime levelStart;

    public string packName;
    public string levelName;
    public int level_globalF1;

    private void Awake() {
        self = this;
    }

    public void SetLevelStart(string packName_, string levelName_, int gloabalF1) {
        packName = packName_;
        levelName = levelName_;
        level_globalF1 = gloabalF1;

        level_hint_count = 0;
        level_coin_get = 0;
        levelStart = System.DateTime.Now;
    }

    /// <summary>
    /// Unlike SetLevelStart, this leaves packName and level_globalF1 as they were, since the daily
    /// complete path does not send them.
    /// </summary>
    public void SetDailyLevelStart(string levelName_) {
        levelName = levelName_;

        level_hint_count = 0;
        level_coin_get = 0;
        levelStart = System.DateTime.Now;
    }

    public void SetDailyLevelComplete() {
        var now = System.DateTime.Now;
        var duration = now - levelStart;
        // The cast truncates, so 12.9 seconds is recorded as 12.
        var spendTime_s = (int)duration.TotalSeconds;

        RecordDailyLevelHint(levelName, level_hint_count);
        RecordDailyLevelTime(levelName, spendTime_s);
    }

    public void SetLevelComplete() {
        var now = System.DateTime.Now;
        var duration = now - levelStart;
        var spendTime_s = (int)duration.TotalSeconds;

        RecordLevelProgress(level_globalF1);
        RecordLevelRewardSum(packName, levelName, level_coin_get);
        RecordHintUseTimes(levelName, level_hint_count);
        RecordLevelTime(levelName, spendTime_s);

        // A negative balance is sent as an error and one above 100000 as a warning; exactly 100000
        // sends nothing.
        if (OverallScript.self.profile.coins < 0) {
            RecordError_CoinNegative();
        }

        if (OverallScript.self.profile.coins > 100000) {
            RecordError_CoinOverflow();
        }
    }

    public void SetPVPStart() {
        levelStart = System.DateTime.Now;

        level_hint_count = 0;
        level_coin_get = 0;
        // PVP events are keyed under this fixed name instead of a level name.
        levelName = "pvp_mode";
    }

    public void SetPVPComplete() {
        var now = System.DateTime.Now;
        var duration = now - levelStart;
        var spendTime_s = (int)duration.TotalSeconds;

        RecordHintUseTimes(levelName, level_hint_count);
        RecordLevelTime(levelName, spendTime_s);
    }

    public void RecordShop(float dollar, string itemId) {
        // The amount is sent in cents, rounded: 1.5 dollars becomes 150 and 4.99 becomes 499.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEvent("USD", Mathf.RoundToInt(dollar * 100), "coinPack", itemId, "shop");
    }

    public void RecordShop_StarterKit() {
        // A fixed 499 cents, unlike RecordShop, which converts a dollar amount.
        GameAnalyticsSDK.GameAnalytics.NewBusinessEvent("USD", 499, "starterKit", "starter" , "starterPanel");
    }

    public void RecordCoinBought(int coins, string itemId) {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", coins, "purchase", itemId);
    }

    public void RecordLoginReward(int coinSum) {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", coinSum, "dailyBonus", "login");   
    }

    public void RecordLevelRewardSum(string packName, string levelName, int coinSum) {
        // Pack and level names are appended without a separator: pack "A", level "3" give
        // "levelRewardA" and "level3".
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", coinSum, "levelReward" + packName, "level" + levelName);
    }

    public void RecordWatchAds() {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", Data.DataTable.Inst.VedioReward, "rewardVideo", "video");
    }

    public void RecordHiddenWordsEvent() {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "coin", ConstData.HiddenWordReward, "hiddenWords", "hidden");
    }

    public void RecordHintEvent() {
        GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", Data.DataTable.Inst.HintCost, "buyHint", "hint");
    }

    
    /// <summary>
    /// Sorts the level into one of two buckets: 999 falls in "0_999", 1000 and above in "1000+",
    /// with the game mode prefix in front.
    /// </summary>
    public void RecordLevelProgress(int gloabal_level_id) {
        if (gloabal_level_id < 1000) {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, StaticData.self.GameModePrefix + "0_999");
        }else {
            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, StaticData.self.GameModePrefix + "1000+");
        }
    }

    /// <summary>
    /// 存档金币溢出
    /// </summary>
    public void RecordError_CoinOverflow() {
        GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Warning, "overflow"); //coin
    }

    /// <summary>
    /// 存档金币为负
    /// </summary>
    public void RecordError_CoinNegative() {
        GameAnalyticsSDK.GameAnalytics.NewErrorEvent(GameAnalyticsSDK.GAErrorSeverity.Error, "minus");//coin
    }

    public void RecordLevelTime(string levelName, float seconds) {
        // The prefix keeps times from different game modes under separate event names.
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(StaticData.self.GameModePrefix + "levelTime:" + levelName + string.Empty, seconds);
    }

    public void RecordHintUseTimes(string levelName, int hint) {
        // Zero or negative counts send nothing, so levels finished without hints leave no hint
        // event.
        if (hint <= 0) {
            return;
        }
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(StaticData.self.GameModePrefix + "levelHint:" + levelName + string.Empty, hint);
    }

    public void RecordDailyLevelTime(string levelName, float seconds) {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("daily_levelTime:" + levelName + string.Empty, seconds);
    }

    public void RecordDailyLevelHint(string levelName, int hint) {
        if (hint <= 0) {
            return;
        }
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("daily_levelHint:" + levelName + string.Empty, hint);
    }

    public void RecordNoticeTimes() {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "NoticeTimes");
    }

    public void RecordNoticeClickTimes() {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("NoticeClick");
    }


    public void RecordFreeHintClickTimes()
    {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FreeHintClick");
    }

    public void RecordPlayFreeHintTimes() {
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("FreeHintTimes");
    }

    [XAttribute]
    public void RecordPurchasedNewestLevel() {
        var profile = OverallScript.self.profile;
        // The reported level is two above comp_level: with comp_level 5, the event is
        // "purchased_level:7".
        var level = profile.comp_level + 2;
        var str = string.Format("purchased_level:{0}", level);
        XLogger.Log(str);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(str);
    }

    public void RecordPVPResult(bool result) {
        var str = string.Format("pvp_result:{0}", result ?"win":"lose");
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(str);
    }

    public void RecordMainPanelClickEvent(string panelName) {
        var str = string.Format("panel_click:{0}", panelName);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(str);
    }

    public void NotEnoughCoin(string reason) {
        var str = string.Format("not_enough_coin:{0}", reason);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent(str);
    }
}
