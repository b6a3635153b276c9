/*
 * A shop row bound to one ShopItemData. Set fills the price, amount and bonus texts, rewires the
 * button, and resets the badge and coin sprite. It then applies type rules: a NoAds row hides
 * while the starter kit offer shows or after no-ads is owned. A WatchAds row shows remaining free
 * views for today. Other rows show a recommendation badge for type 1 or 2. Clicking buys through
 * the IAP handler, except a WatchAds row, which plays a reward video when views remain.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
    protected ShopItemData itemData;
    public Text txt_money;
    public Text txt_cost;
    public Text txt_more;
    public Button btn;

    public MulSp msp_badge;

    public MulSp msp_icon;

    public GameObject coin_sp;

    bool isVideoAdForCoin;
    public virtual void Set(ShopItemData itemData_)
    {
        itemData = itemData_;
        txt_money.text = itemData.displayName;
        txt_cost.text ="$"+ itemData.cost;
        if (itemData.more > 0)
        {
            txt_more.text = string.Format(LanguageSetting.Inst.More,itemData.more);
        }
        else
        {
            txt_more.text = string.Empty;
        }

        // Existing listeners are removed first, because RefreshState calls Set again on the same
        // row and would otherwise stack duplicate handlers.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(OnClick);
        msp_badge.gameObject.SetActive(false);

        msp_icon.setSprite(itemData_.iconId);
        msp_icon.GetComponent<Image>().SetNativeSize();
        coin_sp.SetActive(false);

        if (itemData.type == ShopItemType.NoAds)
        {
           // The row is re-activated first, because an earlier Set may have hidden it.
           gameObject.SetActive(true);
            if (ShopItemStarterKit.ShowStarterKit())
            {
                gameObject.SetActive(false);
            }
            else if (OverallScript.self.profile.has_noAds)
            {
                gameObject.SetActive(false);
            }
            else
            {
                txt_more.text = string.Empty;
                btn.interactable = true;
                btn.gameObject.SetActive(true);
            }
        }
        else if (itemData.type == ShopItemType.WatchAds)
        {
            coin_sp.SetActive(true);
            isVideoAdForCoin = true;
            int day = Profile.GetDay(DateTime.Now);
            // On a new day the stored day is moved forward and the view count is reset, in the
            // profile held in memory.
            if(OverallScript.self.profile.watchAd_lastDay < day)
            {
                OverallScript.self.profile.watchAd_lastDay = day;
                OverallScript.self.profile.watchAd_count = 0;
            }
            // Remaining views are the maximum minus today's count. For example, a maximum of 5
            // with 2 watched shows 3.
            int rest = Data.DataTable.Inst.VedioRewardMaxTimes - OverallScript.self.profile.watchAd_count;
            txt_more.text = string.Format(LanguageSetting.Inst.FreeVedioTimes,rest);
            // These values overwrite the amount and price texts set at the top of Set.
            txt_money.text ="+" + Data.DataTable.Inst.VedioReward;
            txt_cost.text = "FREE";
        }else
        {
            // recommend
            if(itemData.recommnadType==1)
            {
                msp_badge.gameObject.SetActive(true);
                msp_badge.setSprite(0);
            }else
            {
                if(itemData.recommnadType==2)
                {
                    msp_badge.gameObject.SetActive(true);
                    msp_badge.setSprite(1);
                }
            }
        }
    }


    private void OnClick()
    {
        if (itemData.type != ShopItemType.WatchAds)
        {
            OverallScript.self.iap.Purchase(itemData.shopId);
        }
        else
        {
            int rest = Data.DataTable.Inst.VedioRewardMaxTimes - OverallScript.self.profile.watchAd_count;
            // Once today's views are used up, the row shows the come-back message and plays no
            // video.
            if (rest <= 0)
            {
                OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.ComeBackTommorrow);
                return;
            }
            if (!OverallScript.self.ads.ShowReward())
            {
                // A false result from ShowReward means no video played. The not-ready message is
                // suppressed by the debug flag.
                if (!OverallScript.self.debug.skipIfRewardVideoNotReady)
                {
                    OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.RewardVideoNoReady);
                }
            }
        }
    }
}
