/*
 * Describes one shop entry and builds its store product ids by putting ConstData.PkgNam in front
 * of the given ids.
 */
using UnityEngine;

public enum ShopItemType {
	Coins = 0,
	NoAds = 1,
	WatchAds=2,
	StarterKit=3
}

public struct ShopItemData {
	public string shopId;
	public string shopIdIOS;
	public int iconId;
	public string displayName;
	public float cost;
	public  int value1; // coins
	public ShopItemType type;
	public int recommnadType;
	public int more;

	public ShopItemData(string shopId_, string shopIdIOS_, int ind_, string displayName_, float cost_, int value1_, ShopItemType type_, int reco_=0, int more_=0, string languageSuffix_="") {
		shopId = ConstData.PkgNam + "." + shopId_;
		// An empty iOS id falls back to the prefixed shopId: item01 gives
		// com.word.wordbakery.item01 for both stores.
		if(shopIdIOS_ == string.Empty) {
			shopIdIOS = shopId;
		} else {
			shopIdIOS = ConstData.PkgNam + "." + shopIdIOS_;
		}
		iconId = ind_;
		displayName = displayName_;
		cost = cost_;
		value1 = value1_;
		type = type_;
		recommnadType = reco_;
		more = more_;
	}
}
