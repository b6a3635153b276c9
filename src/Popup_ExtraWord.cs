/*
 * Extra-word popup. extra_sessionCount counts hidden words found toward the next reward, and each
 * 10 can be cashed for HiddenWordReward coins. Show draws the progress bar and labels. OnBtn_Main
 * either collects and deducts 10 or just closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Popup_ExtraWord : PopupBase
{
    public RectTransform tf_bar;
    public Text txt_progress_onBar;
    public Text txt_des2;
    public Text btnText;

    public RectTransform moneyFlyStart;

    public override void Init()
    {

    }

    public override void Show(bool useAni = true)
    {
        base.Show(useAni);

        int foundCount = OverallScript.self.profile.extra_sessionCount;
        int totalCount = OverallScript.self.profile.extra_words.Count;
        int toGo = totalCount - foundCount;
        // The shown target is total plus words still needed in this session. For example, total 25
        // with session 4 gives "25/31".
        int needs = toGo + 10;

        // The fill is session count over 10, clamped to [0,1], times 638. For example, 4 gives
        // 255.2 px.
        float f = foundCount / 10f;
        f = Mathf.Clamp01(f);
        tf_bar.sizeDelta = new Vector2(f * 638f, 63f);
        txt_progress_onBar.text = totalCount + "/" + needs;
        txt_des2.text = string.Format(LanguageSetting.Inst.FoundWordTimes, totalCount);
        if (foundCount >= 10)
        {
            btnText.text = "Collect";
        }
        else
        {
            btnText.text = "OK";
        }
    }

    public void OnBtn_Main()
    {
        int foundCount = OverallScript.self.profile.extra_sessionCount;
        if (foundCount >= 10)
        {
            // Only 10 are deducted, so a surplus carries over. For example, 13 leaves 3.
            OverallScript.self.profile.extra_sessionCount -= 10;
            OverallScript.self.DoCoinFX(moneyFlyStart.position,ConstData.HiddenWordReward);
            OverallScript.self.AddCoin(ConstData.HiddenWordReward);
            AnalyticManager.self.RecordHiddenWordsEvent();
            Hide(0.5f);
        }
        else
        {
            Hide();
        }
    }

    public void OnBtn_Book()
    {
        OverallScript.self.uis.ShowPopup(UIPopup.ExtraWordBook);
    }
}
