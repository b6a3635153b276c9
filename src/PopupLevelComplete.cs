/*
 * Level-complete popup with two entry points: Load for a regular level and LoadForDaily for a
 * daily-challenge level. Each loader fills the titles, chooses between the reward group and the
 * "already" text, refreshes the coin display, and starts a coroutine that plays the celebration
 * particles. The loader sets isForDailyChallenge and either isLatestLevel or indayProgress, so one
 * loader must run before Continue or Back is pressed. Continue reads those fields to decide which
 * screen comes next. Hiding the popup stops the pending coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupLevelComplete : PopupBase {
    public Text txt_title_name;
    public Text txt_title_level;
    public Image img_complete;
    public Text txt_coin;
    public Text txt_xp;
    public Button btn_next;
    public Button btn_levels;
    public Text txt_already;

    public Transform reward_group;

    /// <summary>
    /// Passed unchanged to OnLevelCompleteExit when the player continues from a regular level.
    /// </summary>
    private bool isLatestLevel;
    bool isForDailyChallenge;
    /// <summary>
    /// Zero-based position within the daily challenge; it is read only when isForDailyChallenge is
    /// true.
    /// </summary>
    int indayProgress;

    /// <summary>
    /// level_ind is zero-based. For example, 0 is displayed as level 1 through the LevelCount
    /// format string.
    /// </summary>
    public void Load(int level_ind, bool isLatestLevel_) {
        isForDailyChallenge = false;
        SD_Pack pack = StaticData.self.TryGetPack(OverallScript.self.cur_picker, OverallScript.self.cur_pack);
        txt_title_name.text = pack.name + " " + pack.pack_suffix;
        txt_title_level.text = string.Format(LanguageSetting.Inst.LevelCount, level_ind + 1);

        isLatestLevel = isLatestLevel_;

        // Only the newest level shows its reward amounts. A replayed level instead shows the
        // "already" text and the levels button.
        if (isLatestLevel) {
            int coin_count = ConstData.Get_Level_RewardCoin(level_ind);
            int xp_count = ConstData.Get_Level_RewardCoin(level_ind);

            // These texts only display the amounts; no coins are added in this class.
            txt_coin.text = "+" + coin_count + "";
            txt_xp.text = "+" + xp_count + "";

            reward_group.gameObject.SetActive(true);
            txt_already.gameObject.SetActive(false);
            btn_levels.gameObject.SetActive(false);
        } else {
            reward_group.gameObject.SetActive(false);
            txt_already.gameObject.SetActive(true);
            btn_levels.gameObject.SetActive(true);
        }

        OverallScript.self.uis.UpdateCoins();

        StartCoroutine(proc_LevelComplete());
    }

    /// <summary>
    /// Daily levels always show the reward group. Their title is shown one-based, so indayProgress
    /// 0 appears as "Level 1".
    /// </summary>
    public void LoadForDaily(int indayProgress_) {
        isForDailyChallenge = true;
        indayProgress = indayProgress_;
        txt_title_name.text = "Daily Challenge";
        txt_title_level.text = "Level " + (indayProgress + 1);
        int coin_count = ConstData.DC_LEVEL_COINS;
        int xp_count = ConstData.DC_LEVEL_COINS;

        txt_coin.text = "+" + coin_count + "";
        txt_xp.text = "+" + xp_count + "";
        reward_group.gameObject.SetActive(true);
        txt_already.gameObject.SetActive(false);
        btn_levels.gameObject.SetActive(false);

        OverallScript.self.uis.UpdateCoins();

        StartCoroutine(proc_LevelComplete());
    }

    public override void Hide(float delay = 0) {
        // Cancels a celebration that has not started yet, so the particles don't play after a
        // quick dismissal.
        StopAllCoroutines();
        base.Hide(delay);
    }

    IEnumerator proc_LevelComplete() {
        // Plays the particles 0.7 s after the popup loads. Hide cancels them if the popup closes
        // earlier.
        yield return new WaitForSeconds(0.7f);
        OverallScript.self.ps_cele.Play();
    }

    public void OnClk_Continue() {
        Hide();
        if (!isForDailyChallenge) {
            OverallScript.self.OnLevelCompleteExit(isLatestLevel);
        } else {
            // When indayProgress is 2, the player returns to the daily panel; any other value
            // continues to the next daily level.
            if (indayProgress == 2) {
                OverallScript.self.uis.SwitchPanel(OverallScript.self.uis.panelDaily);
            } else {
                OverallScript.self.ContinueDailyLevel();
            }
        }
    }

    /// <summary>
    /// The back button behaves exactly like Continue, so both routes lead to the same next screen.
    /// </summary>
    public override void OnBackBtn() {
        OnClk_Continue();
    }
}
