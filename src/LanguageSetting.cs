/*
 * Holds one language's UI text as a ScriptableObject. Several strings contain {0} for
 * string.Format. TranslateCommodity and TranslatePurchaseFailureReason turn fixed English product
 * names and Unity IAP failure reasons into these localized fields. InitShop fills the shop
 * catalogue, tagging every item with LanguageSuffix. SetLanguage fills the static Inst from the
 * asset that DataTable points to, so Inst is null until SetLanguage has run.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using wuxingogo.Runtime;
using Data;

[CreateAssetMenu(fileName = "LanguageSetting_")]
public class LanguageSetting : XScriptableObject
{
    public string APPNAME = "WordBakery";
    public string FreeHint = "Free hint available now! Come and get it!";
    /// <summary>
    /// Passed to every ShopItemData that InitShop creates.
    /// </summary>
    public string LanguageSuffix = "_en";

    [Header("==============Store===============")]
    public string PurchaseSuccessful = "PURCHASE SUCCESSFUL:";
    public string PurchaseFailed = "PURCHASE FAILED:";
    public string RecoverSuccessful = "Recover Successful";
    public string RecoverFailed = "Recover Failed";
    public string CheckInternet = "PURCHASE SYSTEM FAILED, CHECK YOU Internet CONNECT";
    public string TryAgainLater = "CONNECTING TO STORE, TRY AGAIN LATER";

    [Header("=============Bunbble==============")]
    public string CollectCoins = "Collect me to get more coins!";
    public string SaveBread = "Save the bread before Gingerman eats them!";

    [Header("============Commodity=============")]
    public string StarterSpecial = "Starter Special";
    public string NoAds = "NoAds";

    [Header("======PurchaseFailureReason=======")]
    public string PurchasingUnavailable = "PurchasingUnavailable";
    public string ExistingPurchasePending = "ExistingPurchasePending";
    public string ProductUnavailable = "ProductUnavailable";
    public string SignatureInvalid = "SignatureInvalid";
    public string UserCancelled = "UserCancelled";
    public string PaymentDeclined = "PaymentDeclined";
    public string DuplicateTransaction = "DuplicateTransaction";
    public string Unknown = "Unknown";


    [Header("===========Popup==================")]
    public string SwipeLetters = "Swipe the Letters!";
    public string RequireBlueLetters = "Blue letter is required!";
    public string FoundHiddenWords = "You have found a hidden word!";
    public string FoundHiddenWordBefore = "You have found this hidden word before!";
    /// <summary>
    /// {0} is replaced by a count through string.Format.
    /// </summary>
    public string FoundWordTimes = "You have found {0} hidden words";
    public string ComeBackTommorrow = "Come back tomorrow!";
    public string RewardVideoNoReady = "Reward video not ready.";
    public string CompletePreviousLevel = "You need to complete previous level!";
    public string CompletePreviousLevel2 = "Complete previous level first.";

    [Header("===========Shop====================")]
    public string FreeVedioTimes = "{0} times available";
    public string More = "{0}% more";

    [Header("===========Title====================")]
    public string PacksTitle = "Packs";

    public string LevelTitle = "Levels";
    public string LevelCount = "Level {0}";

    [Header("==========Archievement==================")]
    public string[] ArchievementDesc;

    [Header("============Daily=====================")]
    public string DayCount = "Day {0}";
    public string TodayTitle = "Today";


    [Header("=============PVP=======================")]
    public string NetworkNotReachable = "Network Not Reachable";

    public string LevelNotEnought = string.Empty;

    public string You = "You";
    public string PVPSuccess = "You Win";
    public string PVPFail = "You Lose";

    public string OtherCloseToVictory = string.Empty;
    public string YouCloseToVictory = string.Empty;


    [Header("================LevelUp==================")]
    public string LevelUpInfo = "Congratulations! You are Promoted to {0} Baker. A Brand New Bakery is Now Awaiting You!";
    public string NovicesPackage = string.Empty;
    /// <summary>
    /// Set by SetLanguage to the language string it is given.
    /// </summary>
    public static string Symbol = string.Empty;
    [XAttribute]
    public static LanguageSetting Inst;

    public ShopItemData[] TotalShopItem;

    /// <summary>
    /// Matching uses exact, case-sensitive Equals, so only "Starter Special" and "No Ads" (with the
    /// space) are translated, and any other text comes back unchanged. These two strings are the
    /// titles InitShop gives the starter and no-ads items.
    /// </summary>
    public string TranslateCommodity(string content)
    {
        if (content.Equals("Starter Special"))
        {
            return StarterSpecial;
        }
        if (content.Equals("No Ads"))
            return NoAds;
        return content;
    }

    public string TranslatePurchaseFailureReason(PurchaseFailureReason failureResason)
    {
        // Any enum value without its own case falls to default and returns the Unknown text.
        switch (failureResason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                return PurchasingUnavailable;
            case PurchaseFailureReason.ExistingPurchasePending:
                return ExistingPurchasePending;
            case PurchaseFailureReason.ProductUnavailable:
                return ProductUnavailable;
            case PurchaseFailureReason.SignatureInvalid:
                return SignatureInvalid;
            case PurchaseFailureReason.UserCancelled:
                return UserCancelled;
            case PurchaseFailureReason.PaymentDeclined:
                return PaymentDeclined;
            case PurchaseFailureReason.DuplicateTransaction:
                return DuplicateTransaction;
            default:
                return Unknown;
        }
    }

    [XAttribute]
    public void InitShop()
    {
        // Each call replaces the whole array with a new one of seven items, so any items assigned
        // earlier in the inspector are lost.
        TotalShopItem = new ShopItemData[]
        {
             new ShopItemData("item06", string.Empty, 6, "Starter Special", 4.99f, 3000, ShopItemType.StarterKit, 0, 0, LanguageSuffix),
                new ShopItemData("WATCH ADS", string.Empty, 6, "-", 0, 0, ShopItemType.WatchAds, 0, 0, LanguageSuffix),
            new ShopItemData("item01", string.Empty, 0, "240", 0.99f, 240, ShopItemType.Coins, 0, 0, LanguageSuffix),
            new ShopItemData("item02", string.Empty, 1, "600", 1.99f, 600, ShopItemType.Coins, 0, 24, LanguageSuffix),
            new ShopItemData("item03", string.Empty, 2, "1500", 4.99f, 1500, ShopItemType.Coins, 2, 39, LanguageSuffix),
            new ShopItemData("item05", string.Empty, 4, "7000", 19.99f, 7000, ShopItemType.Coins, 1, 73, LanguageSuffix),
           new ShopItemData("item00", "item0", 5, "No Ads", 1.99f, 0, ShopItemType.NoAds, 0, 0, LanguageSuffix),
        };

    }

    public static void SetLanguage(string language)
    {
        XLogger.Log("Set Language " + language);
        // The language argument does not choose the asset; it only goes into Symbol and the log
        // line.
        Inst = DataTable.Inst.language;
        LanguageSetting.Symbol = language;
    }
}
