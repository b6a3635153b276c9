/*
 * Shop popup. Init clones one row per TotalShopItem entry. StarterKit entries use the starter
 * template and all others use the regular template; both templates stay hidden. shopItems keeps
 * the same order as TotalShopItem, and RefreshState relies on that pairing to re-apply each entry.
 * Show and the reward-ad popup both call RefreshState.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupShop : PopupBase
{
    public ShopItem tp_item;
    public ShopItemStarterKit tp_item_starter;
    public RectTransform container;

    List<ShopItem> shopItems;

    /// <summary>
    /// Static flag set the first time the popup is enabled; nothing in this class clears it.
    /// </summary>
    public static bool IsInit = false;
    public override void Show(bool useAni = true)
    {
        base.Show(useAni);
        RefreshState();
    }

    public override void Init()
    {
        tp_item.gameObject.SetActive(false);
        tp_item_starter.gameObject.SetActive(false);
        shopItems = new List<ShopItem>();
        for (int i = 0; i < LanguageSetting.Inst.TotalShopItem.Length; i++)
        {
            ShopItemData data = LanguageSetting.Inst.TotalShopItem[i];
            if (data.type == ShopItemType.StarterKit)
            {
                GameObject go = Instantiate(tp_item_starter.gameObject, container);
                go.gameObject.SetActive(true);
                // The starter clone's ShopItem component is a ShopItemStarterKit, so Set
                // dispatches to its override.
                ShopItem shopItem = go.GetComponent<ShopItem>();
                shopItem.Set(data);
                shopItems.Add(shopItem);
            }
            else
            {
                GameObject go = Instantiate(tp_item.gameObject, container);
                go.gameObject.SetActive(true);
                ShopItem shopItem = go.GetComponent<ShopItem>();
                shopItem.Set(data);
                shopItems.Add(shopItem);
            }
        }
    }

    /// <summary>
    /// Requires Init to have run, because shopItems is created there. Index i pairs the row with
    /// its data entry.
    /// </summary>
    public void RefreshState()
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            ShopItemData data = LanguageSetting.Inst.TotalShopItem[i];
            ShopItem shopItem = shopItems[i];
            shopItem.Set(data);
        }
    }

    private void OnEnable()
    {
        IsInit = true;
    }
}
