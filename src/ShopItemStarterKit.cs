/*
 * Time-limited starter kit row and the rules for its offer. TryToTriggerStarterKit opens a new
 * offer only when nothing has been bought and more than StarterKit_Interval hours have passed
 * since the last trigger; it then stamps the time and saves. ShowStarterKit is true while nothing
 * has been bought and no more than StarterKit_TimeInHour hours have passed since that stamp.
 * ShopItem uses it to hide the no-ads row during the offer. Update counts the window down and
 * hides the row when it ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShopItemStarterKit : ShopItem
{
    static TimeSpan twohours = new TimeSpan(ConstData.StarterKit_TimeInHour, 0, 0);
    static TimeSpan longhours = new TimeSpan(ConstData.StarterKit_Interval, 0, 0);

    public Text txt_countdown;

    public override void Set(ShopItemData itemData_)
    {
        // Does not call the base Set, so only the price and button are set here.
        itemData = itemData_;

        txt_cost.text = "$"+ itemData.cost;

        btn.onClick.RemoveAllListeners();
        // ShopItem.OnClick is private, so this listener binds to this class's own OnClick.
        btn.onClick.AddListener(OnClick);

        if (itemData.type == ShopItemType.StarterKit)
        {
            bool okToShow = ShowStarterKit();
            gameObject.SetActive(okToShow);
        }
    }

    public static bool ShowStarterKit()
    {
        bool res = false;
        if(OverallScript.self.profile.startKit_anyPurchased)
        {
            res = false;
        }
        else
        {
            TimeSpan deltaOffline = DateTime.Now - OverallScript.self.profile.startKit_triggerTime;
            if (deltaOffline <= twohours)
            {
                res = true;
            }
            else
            {
                res = false;
            }
        }


        return res;
    }

    public static bool TryToTriggerStarterKit()
    {
        if (OverallScript.self.profile.startKit_anyPurchased)
        {
            return false;
        }

        TimeSpan deltaOffline = DateTime.Now - OverallScript.self.profile.startKit_triggerTime;
        if (deltaOffline <= longhours)
        {
            return false;
        }
        else
        {
            OverallScript.self.profile.startKit_triggerTime = DateTime.Now;
            OverallScript.self.profile.SaveGame();
            return true;
        }
    }

    void Update()
    {
        TimeSpan deltaOffline = DateTime.Now - OverallScript.self.profile.startKit_triggerTime;
        // The countdown is the window minus elapsed time. For example, a 2 h window with 0:45
        // elapsed shows "01:15".
        TimeSpan leftTime = twohours - deltaOffline;

        txt_countdown.text = leftTime.Hours.ToString("00") + ":" + leftTime.Minutes.ToString("00");
        // Once the window has passed, the row hides itself even while the shop stays open.
        if (deltaOffline > twohours)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnClick()
    {
        if (itemData.type == ShopItemType.StarterKit)
        {
            OverallScript.self.iap.Purchase(itemData.shopId);
        }
    }

}
