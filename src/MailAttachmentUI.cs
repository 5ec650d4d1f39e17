/*
 * Shows one mail attachment in a mail's attachment grid: a fixed icon for cash, coin, role,
 * experience or energy, an element icon for element items, or a spawned item widget for other
 * items, plus the count. Refresh turns the icons on or off, then lets CheckItem re-type element
 * items as one of the five element kinds. The later switch picks a sprite from that adjusted type.
 * The item widget is created on first use and then reused for every later Refresh of the same
 * component.
 */
using UnityEngine;
using UnityEngine.UI;
using MailSystem;
using Item;
using SyreVik.UUI;
using SyreVik.Localization;
using SyreVik.Framework;

public class MailAttachmentUI:MonoBehaviour
{
    public ItemUI ItemUIPrefab;
    public Image CashImage;
    public Image CoinImage;
    public Image RoleImage;
	public Image ElementImage;
	public GameObject ItemUIPlace;
	public Image ExpImage;
	public Image EnergyImage;
    public Text CountText;

    /// <summary>
    /// Backing field for the lazily created item widget, null until ItemUI is first read.
    /// </summary>
    ItemUI _itemUI;
    /// <summary>
    /// Instantiates ItemUIPrefab under ItemUIPlace on first access and caches it, so repeated
    /// Refresh calls reuse one widget instead of stacking copies.
    /// </summary>
    public ItemUI ItemUI
    {
        get
        {
            if (_itemUI != null)
            {
                return _itemUI;
            }

            _itemUI = GameObject.Instantiate<ItemUI>(this.ItemUIPrefab);
            // Passing false keeps the prefab's local layout values, so the widget sits inside
            // ItemUIPlace rather than keeping its world position.
            _itemUI.transform.SetParent(this.ItemUIPlace.transform, false);
            _itemUI.gameObject.SetActive(true);

            return _itemUI;
        }
    }

    public void Refresh(MailSystem.MailAttachment inAttachment)
    {
        // These five toggles use the type as it came from the mail, before CheckItem rewrites it,
        // so an element item shows none of them.
        this.CashImage.gameObject.SetActive(inAttachment.AttacmentType == EMailAttachmentType.Cash);
        this.CoinImage.gameObject.SetActive(inAttachment.AttacmentType == EMailAttachmentType.Coin);
        this.RoleImage.gameObject.SetActive(inAttachment.AttacmentType == EMailAttachmentType.Role);
        this.ExpImage.gameObject.SetActive(inAttachment.AttacmentType == EMailAttachmentType.Exp);
        this.EnergyImage.gameObject.SetActive(inAttachment.AttacmentType == EMailAttachmentType.Energy);

		// Must run before the switch: for element items it changes AttacmentType to Fire, Water,
		// Wood, Light or Dark, which routes them to the element sprite branch instead of the item
		// widget.
		this.CheckItem(ref inAttachment);
		// The element icon follows the attachment's Value alone, not its type, so it is on
		// whenever Value is an element item id.
		this.ElementImage.gameObject.SetActive(ItemTableData.IsElementItemId(inAttachment.Value));

		switch (inAttachment.AttacmentType)
		{
		case EMailAttachmentType.Item:
            this.ItemUI.Refresh(new Item.ItemData
            {
                Id = inAttachment.Value,
                Count = inAttachment.Count
            }, 1);
            break;
		case EMailAttachmentType.Role:
			// The role icon loads a fragment sprite named from the value, for example Value "12"
			// loads "fragment12".
			this.RoleImage.sprite = Util.SpriteHelper.GetItemSprite("fragment" + inAttachment.Value);
			break;
		case EMailAttachmentType.Fire:
		case EMailAttachmentType.Water:
		case EMailAttachmentType.Wood:
		case EMailAttachmentType.Light:
		case EMailAttachmentType.Dark:
			// Element attachments use the item sprite keyed directly by the item id held in Value.
			this.ElementImage.sprite = Util.SpriteHelper.GetItemSprite(inAttachment.Value);
			break;
		}

        // Every attachment kind shows its count here, including cash and coin amounts.
        this.CountText.text = inAttachment.Count.ToString();
    }

	/// <summary>
	/// Hides the item slot for anything that is not an item, and for element items maps ids 451 to
	/// 455 onto the Fire, Water, Wood, Light and Dark types, in that order. The ref parameter makes
	/// the changed type visible to Refresh. An element id outside those five keeps the Item type
	/// but still hides the item slot.
	/// </summary>
	private void CheckItem(ref MailSystem.MailAttachment inAttachment)
	{
        var tmpIsItem = inAttachment.AttacmentType == EMailAttachmentType.Item;
        if (!tmpIsItem)
        {
            this.ItemUIPlace.SetActive(false);
            return;
        }
        
        if (ItemTableData.IsElementItemId(inAttachment.Value))
        {
	        if (inAttachment.Value == "451")
	        {
		        inAttachment.AttacmentType = EMailAttachmentType.Fire;
	        }
	        else if (inAttachment.Value == "452")
	        {
		        inAttachment.AttacmentType = EMailAttachmentType.Water;
	        }
	        else if (inAttachment.Value == "453")
	        {
		        inAttachment.AttacmentType = EMailAttachmentType.Wood;
	        }
	        else if (inAttachment.Value == "454")
	        {
		        inAttachment.AttacmentType = EMailAttachmentType.Light;
	        }
	        else if (inAttachment.Value == "455")
	        {
		        inAttachment.AttacmentType = EMailAttachmentType.Dark;
	        }

            // Element items are drawn through ElementImage, so the item slot is hidden for them
            // even though the source type was Item.
            tmpIsItem = false;
        }

		this.ItemUIPlace.SetActive(tmpIsItem);
	}
}
