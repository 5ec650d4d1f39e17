/*
 * Shows one seed recipe: its product count and its duration formatted from seconds. When an
 * element type is given, the item icon shows that element's item with a count of 1. Otherwise it
 * shows the recipe's seed item with the count passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik;
using SyreVik.UUI;

using Pvp;
using Item;

public class PvpEditorSeedUI : MonoBehaviour
{
    public Text ProductCountText;

    public Text TimeText;

    public ItemUI SeedItem;

    public PvpSeedTableData Data;

    public void Refresh(PvpSeedTableData inData, int inCount, Role.EElementType inElementType)
    {
        Data = inData;
        ProductCountText.text = Data.Count.ToString();
        TimeText.text = SyreVik.DateTimeHelper.SecondsToDateTimeString(Data.Seconds, false);

        if (inElementType != Role.EElementType.None)
        {
            SeedItem.Refresh(new ItemData()
            {
                Id = ItemTableData.GetElementItemId(inElementType),
                Count = 1
            }, EPvpCurrency.RareShow);
        }
        else
        {
            SeedItem.Refresh(new ItemData()
            {
                Id = Data.SeedItemId,
                Count = inCount
            }, EPvpCurrency.RareShow);
        }
    }
}
