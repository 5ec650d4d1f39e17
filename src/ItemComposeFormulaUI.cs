/*
 * Holds inspector references for a compose recipe view: input slots, amount labels and a grid
 * root. It also has a list of ItemUI inputs that is created empty on first read.
 */
using Item;
using SyreVik.UUI;
using SyreVik.Localization;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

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
