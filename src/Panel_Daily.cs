/*
 * Daily challenge panel. Show decides from the profile whether today is finished history, starts a
 * fresh in-day run or flags a leftover run from another date, then draws the date, the in-day
 * progress and the reward bar. The play, reset and reward buttons act on the saved profile; reset
 * and reward then re-run Show so the view matches it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Data;
using wuxingogo.Runtime;
using Action = System.Action;

public class Panel_Daily : PanelBase
{
    public Text txt_book_Month;
    public Text txt_book_Day;
    public Text txt_book_WorkDay;

    public Text txt_bar_left;
    public Text txt_bar_right;
    public Text txt_barCenter;

    public Image img_badge;

    public MulSp msp_inday;

    public GameObject btn_reset;
    public RectTransform tf_bar;
    public GameObject btn_reset_replace;

    public ParticleSystem ps_tiny;

    public RectTransform flyCoinStart;

    public Animator ani;
    public Button btn_play;
    public Text txt_all_completed;

    bool inHistory;
    bool leftover;
    DateTime today;

    bool canGetReward;

    public override void Show()
    {
        base.Show();
        today = OverallScript.self.today;

        // The first visit records today as the challenge start day.
        if (OverallScript.self.profile.dc_firstDay == DateTime.MinValue)
        {
            OverallScript.self.profile.dc_firstDay = today;

            OverallScript.self.profile.SaveGame();
        }

        leftover = false;
        // Days before the start day, or already in dc_days, are shown as finished history.
        if (today < OverallScript.self.profile.dc_firstDay || OverallScript.self.profile.dc_days.Contains(today))
        {//历史
            inHistory = true;
        }
        else
        {
            inHistory = false;
            if (OverallScript.self.profile.inday_date != today)
            {
                int cc = OverallScript.self.profile.inday_progess;
                // Progress 0 or 3 means nothing is pending, so the run moves to today. Progress 1
                // or 2 from another date is kept as leftover until the reset button is used.
                if (cc == 0 || cc == 3)
                {
                    OverallScript.self.profile.inday_date = today;
                    OverallScript.self.profile.inday_progess = 0;
                    OverallScript.self.profile.SaveGame();
                }
                else
                {
                    //不在今天，有中信息
                    leftover = true;
                }
            }
        }

        SetDate();
        SetInDayProgress();
        SetOverallProgress();
    }

    public void SetDate()
    {
        int column = today.Day;
        // "MMMM" and "ddd" give the full month and short weekday names in the current culture.
        var month = today.ToString("MMMM");
        var day = today.ToString("ddd");

        txt_book_Month.text = month.ToUpperInvariant();
        txt_book_Day.text = column + "";
        txt_book_WorkDay.text = day + "";
    }

    public void SetInDayProgress()
    {
        if (OverallScript.self.profile.inday_progess <= 0)
        {
            msp_inday.gameObject.SetActive(false);
        }
        else
        {
            msp_inday.gameObject.SetActive(true);
            // Progress 1 to 3 shows frames 0 to 2.
            msp_inday.setSprite(OverallScript.self.profile.inday_progess - 1);
        }


        if (leftover)
        {
            btn_reset.SetActive(true);
            btn_reset_replace.SetActive(false);
        }
        else
        {
            btn_reset.SetActive(false);
            btn_reset_replace.SetActive(true);
        }

        //成功
        if (inHistory || OverallScript.self.profile.inday_progess >= 3)
        {
            img_badge.gameObject.SetActive(true);

            btn_play.gameObject.SetActive(false);
            txt_all_completed.gameObject.SetActive(true);
        }
        else
        {
            img_badge.gameObject.SetActive(false);

            btn_play.gameObject.SetActive(true);
            txt_all_completed.gameObject.SetActive(false);
        }
    }

    public void SetOverallProgress()
    {
        // A reward comes every DC_REWARD_DAYS days, and the bar shows the window after the rewards
        // already claimed. With a 7-day period, 2 claims and 17 days: the ends read 14 and 21
        // Days, the middle reads 3/7, and the bar is 3/7 × 640 px.
        int found_top = OverallScript.self.profile.dc_rewardGetTimes * ConstData.DC_REWARD_DAYS;

        int counter_top = found_top + ConstData.DC_REWARD_DAYS;

        int counter = OverallScript.self.profile.dc_days.Count;

        txt_bar_left.text = found_top + " Days";
        txt_bar_right.text = counter_top + " Days";

        txt_barCenter.text = (counter - found_top) + "/" + ConstData.DC_REWARD_DAYS;

        float vn = (float)(counter - found_top) / ConstData.DC_REWARD_DAYS;
        // Clamping keeps the bar within 0 to 640 px when unclaimed days run past the window.
        vn = Mathf.Clamp01(vn);
        tf_bar.sizeDelta = new Vector2(vn * 640, 63f);

        canGetReward = false;
        if (counter >= counter_top)
        {
            canGetReward = true;
        }

        if (canGetReward)
        {
            ps_tiny.Play();
            ani.SetTrigger("play");
        }
        else
        {
            ps_tiny.Stop();
            ani.SetTrigger("unplay");
        }
    }

    public void OnBtn_Play()
    {
        OverallScript.self.ContinueDailyLevel();
    }
    public void OnBtn_Reset()
    {
        OverallScript.self.profile.inday_date = today;
        // Discards the leftover progress and starts today's run from zero.
        OverallScript.self.profile.inday_progess = 0;
        OverallScript.self.profile.SaveGame();

        Show();
    }
    public void OnBtn_Help()
    {
        OverallScript.self.uis.ShowPopup(UIPopup.DAILY_HELP);
    }

    public void OnBtn_GetReward()
    {
        if (!canGetReward)
            return;

        // Raising the claim count moves the window up one period; Show then redraws the bar.
        OverallScript.self.profile.dc_rewardGetTimes++;
        OverallScript.self.profile.SaveGame();
        OverallScript.self.AddCoin(ConstData.DC_REWARD_COINS, false);

        OverallScript.self.DoCoinFX(flyCoinStart.position, ConstData.DC_REWARD_COINS);
        Show();
    }
}
