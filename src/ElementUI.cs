/*
 * Shows the count of each of five item ids from the drop manager's pick-up list in fixed slots,
 * and enables a slot's button only when its count is above zero. Start runs the refresh once, and
 * callers run it again when counts change.
 */
using Item;
using SyreVik.Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElementUI : MonoBehaviour
{
	public List<Text> ElementCountList;

	public List<Button> ElementButtonList;

	public static List<string> ElementItemTypeOrder = new List<string> { "451", "452", "453", "454", "455" };

	private void Start()
	{
		this.OnRefresh();
	}

	public void OnRefresh()
	{
		Drop.DropManager framework = GameManager.GetFramework<Drop.DropManager>();
		List<ItemData> pickUpList = framework.PickUpList;
		for (int i = 0; i < ElementUI.ElementItemTypeOrder.Count; i++)
		{
			// Slot i always matches ElementItemTypeOrder[i]. ElementCountList needs one Text per
			// id; buttons may be fewer, and missing ones are skipped.
			ItemData itemData = pickUpList.Find((ItemData x) => x.Id == ElementUI.ElementItemTypeOrder[i]);
			if (itemData != null && itemData.Count > 0)
			{
				this.ElementCountList[i].text = itemData.Count.ToString();
				if (i < this.ElementButtonList.Count)
				{
					this.ElementButtonList[i].interactable = true;
				}
			}
			else
			{
				this.ElementCountList[i].text = "0";
				if (i < this.ElementButtonList.Count)
				{
					this.ElementButtonList[i].interactable = false;
				}
			}
		}
	}

	public void OnButtonClick(Button inButton)
	{
	}
}
