/*
 * Seven-day login bonus popup. Init builds six cloned slots plus the fixed day7 slot, renders
 * them, and opens the popup by itself if today's bonus is unclaimed. The cycle position is
 * dailyBonus_gotCount modulo 7. Claiming pays the coin amount for that slot, stores today as the
 * last claimed day, increments the count, and saves. Data.DataTable.Inst.DailyLoginCoin must have
 * at least seven entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_DailyBonus : PopupBase {
    public DailyItem tp_days;
    public RectTransform container;
    public DailyItem day7;
    public Button btn_get;
    public Text text_btn;

    List<DailyItem> days;
    /// <summary>
    /// Stays -1 until RenderUI picks a slot; OnBtn_Get refuses to pay while it is -1.
    /// </summary>
    int ind_today = -1;
    int today;
    /// <summary>
    /// True once today is claimed. Only RenderUI and a successful claim set it.
    /// </summary>
    bool gotToday = false;

    public override void Init() {
        tp_days.gameObject.SetActive(false);
        days = new List<DailyItem>();
        for (int i = 0; i < 6; i++) {
            GameObject go = Instantiate(tp_days.gameObject, container);
            go.gameObject.SetActive(true);

            DailyItem dailyItem = go.GetComponent<DailyItem>();
            days.Add(dailyItem);
        }
        days.Add(day7);

        RenderUI();
        if (!gotToday) {
            Show(true);
        }
    }

    void RenderUI() {
        today = Profile.GetDay(DateTime.Now);
        // This is the position in the seven-day cycle. For example, gotCount 9 gives slot 2, which
        // is the third day.
        int cur = OverallScript.self.profile.dailyBonus_gotCount % 7;


        // The debug flag skips the same-day check, so the bonus can be claimed repeatedly in
        // testing.
        if (OverallScript.self.debug.dailyBonus_ignoreDayInterval) {
            // do nothing
        } else {
            if (today <= OverallScript.self.profile.dailyBonus_lastDay) {
                gotToday = true;
            }
        }


        for (int i = 0; i < 7; i++) {
            // Slots before cur get -1 as their third SetUp argument, and later slots get 1.
            // Today's slot is then redrawn below.
            if (i < cur) {
                days[i].SetUp(i + 1, Data.DataTable.Inst.DailyLoginCoin[i], -1, false);
            } else {
                days[i].SetUp(i + 1, Data.DataTable.Inst.DailyLoginCoin[i], 1, false);
            }
        }

        if (gotToday) {
            // When today is already claimed, the highlighted slot is the one just claimed. For
            // example, gotCount 7 gives cur 0, which wraps to ind_today 6, the day-7 slot.
            ind_today = cur - 1;
            if (ind_today < 0) {
                ind_today += 7;
            }
            days[ind_today].SetUp(ind_today + 1, Data.DataTable.Inst.DailyLoginCoin[ind_today], -1, true);
        } else {
            // When today is unclaimed, the slot at cur is the one to claim and is highlighted with
            // state 0.
            ind_today = cur;
            days[ind_today].SetUp(ind_today + 1, Data.DataTable.Inst.DailyLoginCoin[ind_today], 0, true);
        }
    }

    public override void Show(bool ani = true) {
        base.Show(ani);
        if (gotToday) {
            text_btn.text = "OK";
        }
    }

    public void OnBtn_Get() {
        if (gotToday) {
            Hide();
            return;
        }

        // Guards against a press before RenderUI has chosen a slot.
        if (ind_today == -1) return;

        int coins = Data.DataTable.Inst.DailyLoginCoin[ind_today];
        OverallScript.self.AddCoin(coins);
        AnalyticManager.self.RecordLoginReward(coins);

        days[ind_today].ShowAni_Get();
        OverallScript.self.DoCoinFX(days[ind_today].transform.position, Data.DataTable.Inst.DailyLoginCoin[ind_today]);

        // Saving the last day and count before setting gotToday means a second press, or a back
        // press, during the 0.5 s hide only closes the popup.
        OverallScript.self.profile.dailyBonus_lastDay = today;
        OverallScript.self.profile.dailyBonus_gotCount++;
        OverallScript.self.profile.SaveGame();
        gotToday = true;
        text_btn.text = "OK";
        Hide(0.5f);
    }

    public override void OnBackBtn() {
        OnBtn_Get();
    }


}
