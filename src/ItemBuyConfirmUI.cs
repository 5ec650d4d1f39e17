/*
 * Shows a shop product's purchase count through a localized format string and passes its price to
 * a CurrencyUI.
 */
using Item;
using Shop;
using SyreVik.UUI;
using SyreVik.Localization;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;

public class ItemBuyConfirmUI : MonoBehaviour 
{
	public Text BuyCountText;
	public CurrencyUI BuyPrice;

	public void Refresh(ProductTableData inProductData)
	{
		BuyCountText.text = string.Format(WelviraLocalization.Localize("ITEM_BUY_CONFIRM_STRING"), inProductData.Count);
		BuyPrice.Refresh(inProductData.Price);
	}
}
