using Item;
using UnityEngine;
using UnityEngine.UI;

// An item robbed in a PvP match (a record row).
public class PvpRewardItemUI : MonoBehaviour
{
    public Image ItemImage;
    public Text CountText;

    public void Refresh(ItemData inItem)
    {
        ItemImage.sprite = Util.SpriteHelper.GetItemSprite(inItem.ItemTableData.SpriteName);
        CountText.text = "x" + inItem.Count;
    }
}
