using UnityEngine;

/// <summary>
/// 道具屬性面板上販賣區塊的根物件（其文字與按鈕由 ItemAttribPanel 直接操作）。
/// </summary>
public class ItemSellUI : MonoBehaviour
{
}
