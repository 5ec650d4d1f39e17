using Item;
using SyreVik.UUI;
using SyreVik.Table.Solid;
using SyreVik.Localization;
using SyreVik.LifeCycle;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SyreVik.Utility;

public class ItemComposeFormulaUI : MonoBehaviour
{
    List<ItemUI> _itemInputs;

	public List<GameObject> ItemInputPlaces;
	public List<Text> TextItemAmounts;
    public GridLayoutGroup ItemWayToGetRoot;
    
    public List<ItemUI> ItemInputs
    {
        get
        {
            return _itemInputs ?? (_itemInputs = new List<ItemUI>());
        }
    }
}
