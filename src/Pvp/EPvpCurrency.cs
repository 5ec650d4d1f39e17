namespace Pvp
{
    // ItemUI styles of the PvP screens (ItemUI.Refresh(item, style)).
    public static class EPvpCurrency
    {
        // 品質底圖與數量 (PvpMatchEnemyInfoUI passes the same style as 5)
        public const int RareShow = (int)(ItemUI.UiStyle.ShowQuality | ItemUI.UiStyle.ShowCount);
    }
}
