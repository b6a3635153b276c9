/*
 * Connects the game's shop items to Unity IAP. The constructor registers each shop item other than
 * WatchAds with per-store IDs and starts initialization; inited then reads -1 (failed), 0
 * (waiting) or 1 (ready), and Purchase checks it before asking the controller to buy. Unity IAP
 * calls ProcessPurchase for each completed purchase, which matches the product to its shop item,
 * grants coins or no-ads, saves the profile and records analytics. RecoverPurchase asks the Apple
 * store to restore earlier transactions.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class IAPManager : IStoreListener
{
    /// <summary>
    /// Set only in OnInitialized; Purchase uses it only once inited is 1.
    /// </summary>
    IStoreController controller;

    /// <summary>
    /// Null until initialization succeeds; RecoverPurchase treats null as a failed recovery.
    /// </summary>
    IExtensionProvider extensions;

    public static string endFix_goolge = "_google";
    public static string endFix_mac = "_mac";

    /// <summary>
    /// -1 before or after a failed initialization, 0 while waiting for the store, 1 once ready.
    /// </summary>
    public int inited = -1;

    public IAPManager()
    {
        XLogger.Log("IAPManager  Construction");
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        LanguageSetting.Inst.InitShop();


        for (int i = 0; i < LanguageSetting.Inst.TotalShopItem.Length; i++)
        {
            ShopItemData item = LanguageSetting.Inst.TotalShopItem[i];
            ShopItemType type = item.type;
            // Coins are consumable and can be bought repeatedly; NoAds and StarterKit are
            // non-consumable; WatchAds hits continue, which inside this switch moves on to the
            // next item of the for loop.
            ProductType pt = ProductType.Consumable;
            switch (type)
            {
                case ShopItemType.Coins:
                    pt = ProductType.Consumable;
                    break;
                case ShopItemType.NoAds:
                    pt = ProductType.NonConsumable;
                    break;
                case ShopItemType.WatchAds:
                    continue;
                case ShopItemType.StarterKit:
                    pt = ProductType.NonConsumable;
                    break;
            }


            if (type != ShopItemType.WatchAds)
            {
                XLogger.Log("IAPManager  Construction ConstData.Shop_Items [i].shopId" + item.shopId);
                // The catalog id is shopId; Google Play and Amazon use it unchanged while Apple
                // uses shopIdIOS, and ProcessPurchase matches on the catalog id.
                builder.AddProduct(item.shopId, pt,
                   new IDs(){
                    { item.shopId, GooglePlay.Name },
                    { item.shopIdIOS ,AppleAppStore.Name },
                    { item.shopId, AmazonApps.Name }
                });
                XLogger.Log("IAPManager  Construction ConstData.Shop_Items [i].shopId" + item.shopId + " Finish");
            }
            XLogger.Log("IAPManager  Construction Finish");
        }

        // Initialization is asynchronous; its result arrives in OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
        inited = 0;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;



        // Store specific subsystem, for accessing device-specific store features.
        this.extensions = extensions;
        inited = 1;
        XLogger.Log("Recover Purchase OnInitialized");
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        inited = -1;
        XLogger.Log("Recover Purchase error "+error);
    }

    static Action<bool> gn;

    public void RecoverPurchase()
    {
        XLogger.Log("Recover Purchase by jdoe");
        if (extensions == null)
        {
            OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.RecoverFailed);
            return;
        }
        // Restored transactions are delivered through ProcessPurchase; the callback result only
        // chooses the message shown.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result ) =>
        {
            if (result)
            {
                OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.RecoverSuccessful);
            }
            else
            {
                OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.RecoverFailed);
            }
        });
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        var productId = e.purchasedProduct.definition.id;


        Profile profile = OverallScript.self.profile;
        profile.PurchaseTimes++;
        // The first purchase ever flags the profile, saves it and reloads the level data through
        // ParseLevelJson.
        if (!profile.HasPurchased)
        {
            profile.HasPurchased = true;
            profile.SaveGame();
            StaticData.self.ParseLevelJson();
        }


        for (int i = 0; i < LanguageSetting.Inst.TotalShopItem.Length; i++)
        {
            ShopItemData item = LanguageSetting.Inst.TotalShopItem[i];
            // Matched against shopId, the catalog id registered in the constructor.
            if (item.shopId == productId)
            {
                string msg = LanguageSetting.Inst.PurchaseSuccessful + "\n" + LanguageSetting.Inst.TranslateCommodity(item.displayName);
                if (item.type == ShopItemType.Coins)
                {
                    OverallScript.self.AddCoin(item.value1, true);
                    OverallScript.self.uis.ShowInfo(msg);
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID13_purchase);

                    // Every purchase branch sets startKit_anyPurchased.
                    profile.startKit_anyPurchased = true;
                    profile.SaveGame();

                    AnalyticManager.self.RecordShop(item.cost, "coin" + item.cost);
                    AnalyticManager.self.RecordCoinBought(item.value1, "coin" + item.cost);
                }
                else if (item.type == ShopItemType.NoAds)
                {
                    OverallScript.self.BuyNoAds();
                    OverallScript.self.uis.ShowInfo(msg);
                    Singleton<SFXManager>.self.PlaySFX(SFXManager.SID13_purchase);
                    (OverallScript.self.uis.popups[(int)UIPopup.SHOP] as PopupShop).RefreshState();



                    profile.startKit_anyPurchased = true;
                    profile.SaveGame();

                    AnalyticManager.self.RecordShop(item.cost, "noAds");
                }
                else if (item.type == ShopItemType.StarterKit)
                {
                    // The starter kit grants no-ads plus value1 coins only once; a later delivery
                    // of the same product grants only no-ads and shows no message.
                    if (!profile.startKitPurchased)
                    {
                        OverallScript.self.BuyNoAds();
                        OverallScript.self.AddCoin(item.value1, true);
                        OverallScript.self.uis.ShowInfo(msg);
                        Singleton<SFXManager>.self.PlaySFX(SFXManager.SID13_purchase);
                        (OverallScript.self.uis.popups[(int)UIPopup.SHOP] as PopupShop).RefreshState();
                        profile.startKitPurchased = true;
                        profile.startKit_anyPurchased = true;
                        profile.SaveGame();

                        AnalyticManager.self.RecordShop_StarterKit();
                        AnalyticManager.self.RecordCoinBought(item.value1, "starterkit");
                    }
                    else
                    {
                        // For already purchased, give noads
                        OverallScript.self.BuyNoAds();

                        (OverallScript.self.uis.popups[(int)UIPopup.SHOP] as PopupShop).RefreshState();
                        profile.startKit_anyPurchased = true;
                        profile.SaveGame();
                    }
                }
            }
        }

        // Runs for every purchase, even when no shop item matched.
        AnalyticManager.self.RecordPurchasedNewestLevel();

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again.
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(p.ToString());
        // The failure message appears only once the shop popup has been initialized.
        if (PopupShop.IsInit)
        {
            OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.PurchaseFailed + "\n" + LanguageSetting.Inst.TranslatePurchaseFailureReason(p));
        }

    }

    public void Purchase(string productId)
    {

        XLogger.Log("product ID was : " + productId);
        

        // -1 asks the player to check the connection, 0 to retry later; only 1 reaches the
        // controller.
        if (inited == -1)
        {
            OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.CheckInternet);
        }
        else if (inited == 0)
        {
            OverallScript.self.uis.ShowInfo(LanguageSetting.Inst.TryAgainLater);
        }
        else
        {
            controller.InitiatePurchase(productId);
        }
    }
}
