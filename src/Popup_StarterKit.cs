/*
 * Purchase button that buys the product of the first TotalShopItem entry through the IAP handler.
 */
using UnityEngine;

public class Popup_StarterKit : PopupBase
{
    public void OnBtnPurchase()
    {
        string id = LanguageSetting.Inst.TotalShopItem[0].shopId;
        OverallScript.self.iap.Purchase(id);
    }
}
