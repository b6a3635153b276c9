/*
 * Reward-ad result popup. Show displays the configured video reward and arms the available flag.
 * Collect pays the reward, records analytics, plays coin effects, hides, and refreshes the shop
 * popup.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

public class PopupRewardAdDone : PopupBase
{
    public Transform flyMoneySource;

    /// <summary>
    /// Set on each Show and cleared on the first collect. Extra clicks or back presses during the
    /// 0.5 s hide therefore pay nothing.
    /// </summary>
    bool available;

    public Text RewardLabel;
    public override void Show(bool useAni = true)
    {
        base.Show(useAni);
        RewardLabel.text = DataTable.Inst.VedioReward.ToString();
        available = true;
    }

    public void OnBtn_collect()
    {
        if (!available) return;
        available = false;

        OverallScript.self.AddCoin(DataTable.Inst.VedioReward);
        AnalyticManager.self.RecordWatchAds();

        OverallScript.self.DoCoinFX(flyMoneySource.transform.position, DataTable.Inst.VedioReward);

        Hide(0.5f);

        (OverallScript.self.uis.popups[(int)UIPopup.SHOP] as PopupShop).RefreshState();
        RewardLabel.text = string.Format("x{0}", DataTable.Inst.VedioReward);
    }

    public override void OnBackBtn()
    {
        OnBtn_collect();
    }
}
