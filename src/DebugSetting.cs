/*
 * Holds inspector toggles for debugging gameplay, saves, ads and daily rewards, read by code
 * elsewhere. Init clears every toggle when Debug_Active is off, so a scene saved with toggles on
 * behaves normally unless the master switch is also on. The date change button is wired separately
 * and is not affected by Debug_Active.
 */
using UnityEngine;
using UnityEngine.UI;
using wuxingogo.Runtime;

public class DebugSetting : XMonoBehaviour {
    [Tooltip("DEBUG总开关")]
    public bool Debug_Active = false;

    [Space]
    [Tooltip("强制使用新存档")]
    public bool forceNewProfile = false;
    [Tooltip("Hint不花金币")]
    [Space]
    public bool hintFree = false;
    [Space]
    [Tooltip("每日奖励不判断日期")]
    public bool dailyBonus_ignoreDayInterval;
    [Space]
    [Tooltip("可以直接开启任意关卡")]
    public bool canStartAnyLevel;
    [Tooltip("使用word_test.json")]
    [Space]
    public bool useTestJason = false;
    [Tooltip("所有的非正确单词被视为Hidden Word")]
    [Space]
    public bool allIsHinddenWord;
    [Tooltip("游戏开始时，随机完成几个HiddenWord")]
    [Space]
    public bool completeSomeHiddenWord;

    [Space]
    [Tooltip("游戏开始时，展示Hazep面板")]
    public bool ShowHazapTest;

    [Tooltip("游戏开始时，直接获得noAds")]
    [Space]
    public bool hasNoAds;

    [Tooltip("如果奖励视频不能播放，就视为播放完成")]
    [Space]
    public bool skipIfRewardVideoNotReady;

    [Space]
    [Tooltip("总是开启蝴蝶关卡")]
    public bool AlwaysButterfly;

    [Space]
    public bool Use_ChangeDateBtn = false;
    public Button btn_changeDate;

    public void Init() {
        // Use_ChangeDateBtn is not part of this reset, so the date button can appear even with
        // debugging off.
        if (Debug_Active == false) {
            forceNewProfile = false;

            hintFree = false;
            dailyBonus_ignoreDayInterval = false;
            canStartAnyLevel = false;

            useTestJason = false;
            allIsHinddenWord = false;
            completeSomeHiddenWord = false;

            ShowHazapTest = false;
            hasNoAds = false;
            skipIfRewardVideoNotReady = false;

            AlwaysButterfly = false;
        }

        if (Use_ChangeDateBtn && btn_changeDate != null) {
            btn_changeDate.gameObject.SetActive(true);
            // Clearing old listeners first means a second Init still moves the date one day per
            // click, not two.
            btn_changeDate.onClick.RemoveAllListeners();
            btn_changeDate.onClick.AddListener(delegate {
                // Each click pushes the game's notion of today forward by one day.
                OverallScript.self.today = OverallScript.self.today.AddDays(1);
            });
        }
    }

    [XAttribute]
    public void ShowAllLevelLetters() {
        // FindObjectsOfType returns only active objects, so hidden level units are skipped.
        var objs = FindObjectsOfType<LevelSelectUnit>();
        foreach (var item in objs) {
            item.GenSelfLetter();
        }
    }

    public void ClearAdsTimes() {
        // Only watchAd_count is reset; PlayAdsTimes keeps its value.
        OverallScript.self.profile.watchAd_count = 0;
    }
}
