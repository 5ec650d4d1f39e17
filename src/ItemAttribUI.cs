/*
 * Fills an item's attribute and description texts. Equipment lists each positive attribute value,
 * padded to at least three lines. Role fragments and other fragments show progress toward
 * ComposeNum with localized format strings. Any other item shows a description looked up by id.
 * Only equipment shows DescriptionText.
 */
using System;
using System.Linq;
using Attrib;
using Item;
using SyreVik.UUI;
using SyreVik;
using SyreVik.Localization;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Framework;

public class ItemAttribUI : MonoBehaviour
{
    public Image AttribBg;
    public Text AttribText;
    public Text DescriptionText;

	public void Refresh(ItemTableData inTableData)
	{
        if (inTableData == null)
            return;

		if(inTableData.Type == EItemType.Equipment) {
            RefreshEquipAttrib(inTableData);
        } else {
            RefreshFragmentAttrib(inTableData);
        }
	}

	void RefreshEquipAttrib(ItemTableData inTableData, int inItemLevel = 0)
    {
        bool isFirst = true;
        var sb = string.Empty;

        // Only the attribute set at index 0 is read.
        var attribData = inTableData.GetAttrib(0);
        var values = attribData.GetValues();

        int num = 0;
        for (int i = 0; i < values.Count; i++)
        {
            var value = values[i];
            // A value's position is cast straight to EAttrib, so the order of values must match
            // the enum order.
            var localName = AttribTableData.GetAttribLocalName((EAttrib)i);

            if (value <= 0) continue;
            if(!isFirst)
                sb += "\n";

            isFirst = false;
            sb += localName + "<color=#00FF00>＋" + value + "</color>";
            ++num;
        }

	   // Padding keeps the block at least three lines tall; a single attribute gets 2 extra
	   // newlines.
	   if(num < 3)
	   {
	       for (int i = 0; i < 3-num; i++)
	       {
	           sb += "\n";
	       }
	   }

        AttribText.text = sb;

       DescriptionText.gameObject.SetActive(true);
       DescriptionText.text = inTableData.LocalDesc;
    }

    private void RefreshFragmentAttrib(ItemTableData inTableData)
    {
		ItemData itemData = GameManager.GetFramework<ItemManager>().GetItemData(inTableData.Id);
		        
		// RoleFragment is checked first, so role fragments never reach the generic fragment
		// format.
		if (inTableData.Type == EItemType.RoleFragment)
		{
			AttribText.text = string.Format(WelviraLocalization.Localize("ROLE_FRAGMENT_ATTRIB_STRING"), inTableData.ComposeNum, inTableData.LocalName, 
                WelviraLocalization.Localize("ROLE_NAME_" + inTableData.ComposeParts), itemData.Count, inTableData.ComposeNum);                
		}
		else if (inTableData.IsFragment)
		{
			AttribText.text = string.Format(WelviraLocalization.Localize("FRAGMENT_ATTRIB_STRING"), inTableData.ComposeNum, inTableData.LocalName, itemData.Count, inTableData.ComposeNum);		
		}
		else
		{
			// The localization key is built from the item id.
			AttribText.text = WelviraLocalization.Localize(string.Format("ITEM_DESC_{0}", inTableData.Id));
	    }
           
     	DescriptionText.gameObject.SetActive(false);
	}
}
