/*
 * Fills the enemy info panel from match data: portrait, name, level, score, the first lootable
 * item and the total lootable currency.
 */
using SyreVik;
using Role;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class PvpMatchEnemyInfoUI : MonoBehaviour
{
    public Image IconImage;
    public Text NameText;
    public Text LevelText;
    public Text ScoreText;

    public ItemUI SeedItem;

    public CurrencyUI AllCurrency;

    public void Refresh(PvpMatchData inData)
    {
        // An empty Icon falls back to 0. The key pads the number to two digits, so 7 gives icon07
        // and 0 gives icon00.
        int iconId = 0;
        if (!string.IsNullOrEmpty(inData.DefenderInfo.Icon))
        {
            iconId = int.Parse(inData.DefenderInfo.Icon);
        }
        var roleSpriteCollection = SpriteHelper.RoleSpriteCollection;
        var iconKey = string.Format("icon{0}", iconId.ToString("00"));
        IconImage.sprite = roleSpriteCollection.GetSprite(iconKey);
        NameText.text = inData.DefenderInfo.Name;
        LevelText.text = "Lv." + inData.DefenderInfo.Level;
        ScoreText.text = inData.DefenderRankData.Score.ToString();

        // The seed item stays hidden unless the first lootable item has a positive count. Only
        // that first item is ever shown.
        SeedItem.gameObject.SetActive(false);

        if (inData.LootableInfo != null 
            && inData.LootableInfo.ItemDatas != null 
            && inData.LootableInfo.ItemDatas.Count > 0)
        {
            var data = inData.LootableInfo.ItemDatas[0];
            if (data.Count > 0)
            {
                SeedItem.gameObject.SetActive(true);
                SeedItem.Refresh(data, 5);
            }
        }

        // The currency view is zeroed first, so a match without loot info does not keep the
        // previous amount.
        AllCurrency.Refresh(Currency.Zero);

        if (inData.LootableInfo != null)
        {
            AllCurrency.Refresh(inData.LootableInfo.AllLootableCurrency);
        }
    }
}
