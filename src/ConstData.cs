/*
 * Holds the game's tuning values (ad keys, daily bonus amounts, the shop table and reward amounts)
 * plus static helpers that derive level rewards and sort levels into special types from level
 * indices and answer counts. The level checks share one rule: the donut and butterfly tests both
 * reject any level the ginger test selects, so a ginger level is never also one of the others.
 */
using UnityEngine;

public class ConstData : MonoBehaviour {

	// Ad Configure
	public const string ADINCUBE_ANDROID_KEY ="YOUR_ADINCUBE_ANDROID_KEY";
	public const string ADINCUBE_IOS_KEY ="YOUR_ADINCUBE_IOS_KEY";

	/// <summary>
	/// Seven daily bonus amounts, rising from 15 to 155.
	/// </summary>
	public static int[] DailyBonus_Coins = new int[7] {15, 35, 55, 75, 95, 125, 155};

	
	public static int Hint_Cost = 0;

    public static string PkgNam = "com.word.wordbakery";
	/// <summary>
	/// The constructor prefixes each id with PkgNam, so this table needs PkgNam assigned first;
	/// static initializers run in textual order, and PkgNam is declared above.
	/// </summary>
	public static ShopItemData[] Shop_Items = new ShopItemData[]{
		new ShopItemData("item06", string.Empty, 6, "Starter Special", 4.99f, 1500, ShopItemType.StarterKit), 
		new ShopItemData("WATCH ADS", string.Empty,  6, "-", 0f, 0, ShopItemType.WatchAds), 
		new ShopItemData("item01", string.Empty,  0, "100", 0.99f, 100, ShopItemType.Coins), 
		new ShopItemData("item02" , string.Empty,  1, "250", 1.99f, 250, ShopItemType.Coins, 0, 24), 
		new ShopItemData("item03", string.Empty,  2, "700", 4.99f, 700, ShopItemType.Coins, 2, 39), 
		new ShopItemData("item05", string.Empty,  4, "3500", 19.99f, 3500, ShopItemType.Coins, 1, 73),  
		new ShopItemData("item00", "item0", 5, "No Ads", 1.99f, 0, ShopItemType.NoAds) };


	private const string URL_AMAZON_LINK = "https://www.amazon.com/gp/mas/dl/android?p=com.word.wordbakeryamz";
	private const string URL_ANDROID_LINK = "https://goo.gl/7fE95E";
	private const string URL_IOS_LINK = "https://goo.gl/jbgkyQ";



	private static int firstDonutLevel = 2;
	private static int butterFlyMinWordLen = 7;
	public static int GingerManCoinPerBread = 1;

	public static int HiddenWordReward = 10;

	public const int WatchAd_MAX = 5;
	public const int WatchAd_Reward = 5;

	public static int StarterKit_TimeInHour = 2;
	public static int StarterKit_Interval = 24;

	public static int SHOW_HELP_BUTTON_NUM = 3;

	// Daily challenge: coins per level, recorded days per reward span, coins per span.
	public static int DC_LEVEL_COINS = 10;
	public static int DC_REWARD_DAYS = 7;
	public static int DC_REWARD_COINS = 100;

	public static int Get_Level_RewardCoin(int level) {
		// Adds the level scaled by 0.3 and rounded up to 999; level 5 gives 999 + 2 = 1001, and XP
		// is then 1001 * 999.
		return 999+Mathf.CeilToInt(level*0.3f);
	}

	public static int Get_Level_RewardXP(int level) {
		return Get_Level_RewardCoin(level) * 999;
	}

	public static int GetDonutWordCount(int totalAnswerCount,int globalLevelId) {
		// One tenth of the answers, rounded up: 12 answers give 2.
		return Mathf.CeilToInt(totalAnswerCount*(0.1f));

	}
	
	public static bool GetIsGingerLevel(int levelId) {
		// Zero-based ids 4, 9, 14 and so on match.
		return (levelId+1)%5==0;
	}

	/// <summary>
	/// True only when the level is not a ginger level and globalLevelId is at least
	/// firstDonutLevel, which is 2.
	/// </summary>
	public static bool GetIsDonutLevel( int levelId, int globalLevelId) {
		if((levelId+1)%5==0)
			return false;
	

		if(globalLevelId<firstDonutLevel)
			return false;

		return true;
	}

	public static bool GetIsButterflyLevel(SD_Level sd_level,int levelId) {
		bool bGingerLevel = GetIsGingerLevel(levelId);
		if(bGingerLevel)
			return false;

		// Compares the number of answers, not a word length, against the minimum of 7.
		if(sd_level.answers.Count<butterFlyMinWordLen)
			return false;


		return true;
	}


	/// <summary>
	/// Picks the link by the isAmazon flag on OverallScript.self; any other case gets the Android
	/// link.
	/// </summary>
	public static string GetUrlLink() {
		if(OverallScript.self.isAmazon) {
			return URL_AMAZON_LINK;
		} else {
			return URL_ANDROID_LINK;
		}
	}

}
