/*
 * Drives a crafting view that walks down an item's recipe tree. Refresh resets a horizontal strip
 * of title icons to one root item. Clicking a recipe input pushes that input's icon onto the
 * strip, clicking a strip icon drops every icon after it, and the way-to-get button pops the last
 * one. Each of these steps sets CurData, which fills the output slot and name, and then
 * RefreshFormula shows the formula layout matching the item's part count, with its inputs,
 * owned/required amounts, cost and buttons. All item icons come from one pooled cache and go back
 * to it when removed.
 */
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemComposePanel : BaseUiPanel
{
	//////////////////////////////////////////////////////////////////////
	// Constants
	//////////////////////////////////////////////////////////////////////
	public const int MaxComposeParts = 4;
	public const string Name = "UIPrefabs/Item/ItemCompose/ItemComposePanel";

	//////////////////////////////////////////////////////////////////////
	// Public members
	//////////////////////////////////////////////////////////////////////
	public UnityEngine.Object ItemUIPrefab;
	public Image ComposePanelBg;
	public ScrollRect ScrollRectTitle;
	public Text TextItemName;
	public Image ItemSelected;
	/// <summary>
	/// Expected to hold one entry per part count from 0 through MaxComposeParts, since
	/// RefreshFormula indexes it by the clamped count.
	/// </summary>
	public List<ItemComposeFormulaUI> Formulas;
	public GridLayoutGroup ItemTitleRoot;
	public GameObject ItemOutputPlace;
	public Image ImageCost;
	public Text TextCostLabel;
	public Text TextCostMoney;
	public Button ButtonBack;
	public Button ButtonCompose;
	public Button ButtonWayToGetBack;
	public CurrencyUI CostCurrencyUI;

	public System.Action OnButtonBackClickedCb;
	public System.Action OnButtonComposeClickedCb;
	public System.Action OnTestAddItemClickedCb;

	private Item.ItemTableData _curData;
	/// <summary>
	/// Looked up on the background image each time it is read.
	/// </summary>
	public Animator PanelAnimator
	{
		get
		{
			return ComposePanelBg.GetComponent<Animator>();
		}
	}

	public ItemUI ItemOutput { get; private set; }

    /// <summary>
    /// Root item passed to Refresh; RefreshButton compares it with CurData to tell the root from a
    /// drilled-into input.
    /// </summary>
    public Item.ItemTableData TableData { get; private set; }

    public Item.ItemTableData CurData
    {
        get
        {
            return _curData;
        }
        // Every assignment also shows the output slot with the player's item data for this id and
        // the item's localized name, so ItemOutput must already exist, which Initial ensures.
        private set
        {
            _curData = value;
            ItemOutput.gameObject.SetActive(true);
            ItemOutput.Data = GameManager.GetFramework<Item.ItemManager>().GetItemData(_curData.Id);
            ItemOutput.Refresh((int)ItemUI.UiStyle.ShowId);

            Item.ItemTableData titleData = Item.ItemTableData.GetTableData(_curData.Id);
            TextItemName.text = titleData.LocalName;
        }
    }

	private RecycleableCache<ItemUI> _itemUICache;
	public RecycleableCache<ItemUI> ItemUICache
	{
		get
		{
			// Created on first use from ItemUIPrefab; the output slot, formula inputs and title
			// icons all draw from and return to this cache.
			return _itemUICache ?? (_itemUICache = GameManager.GetFramework<RecycleableManager>().GetCache<ItemUI>(ItemUIPrefab));
		}
	}

	private ItemComposeFormulaUI _curFormula;
	private bool _initialized = false;

	//////////////////////////////////////////////////////////////////////
	// Initial
	// Called on Awake, protected with _initialized
	//////////////////////////////////////////////////////////////////////
	private void Awake()
	{
		Initial();
	}

	/// <summary>
	/// Can be called before Awake; the flag makes any later call, including Awake's, return at
	/// once.
	/// </summary>
	public void Initial()
	{
		if (_initialized == true)
		{
			return;
		}

		Debug.Log("EquipCompose Initial");

		// The highlight stays hidden until a title icon is selected.
		ItemSelected.gameObject.SetActive(false);

        ItemOutput = ItemUICache.Generator();
        ItemOutput.transform.SetParent(ItemOutputPlace.transform, false);

		InitialFormulas();

		_initialized = true;
	}

	private void InitialFormulas()
	{
		for (int iFormula = 0; iFormula < Formulas.Count; iFormula++)
		{
			ItemComposeFormulaUI formulaUi = Formulas[iFormula];
			// A formula with no input places gets no item icons.
			if (formulaUi.ItemInputPlaces.Count <= 0)
			{
				continue;
			}

			for (int iPart = 0; iPart < formulaUi.ItemInputPlaces.Count; iPart++)
			{
				GameObject go = formulaUi.ItemInputPlaces[iPart];
				ItemUI itemUi = ItemUICache.Generator();
				itemUi.gameObject.SetActive(true);
				itemUi.transform.SetParent(go.transform, false);
				itemUi.name = "Item_F" + iFormula + "_" + iPart;
				// Clicking an input drills into that part by pushing it onto the title strip.
				itemUi.OnButtonClickCb = onButtonItemInputClicked;
				formulaUi.ItemInputs.Add(itemUi);
			}
			// Formulas start hidden; RefreshFormula shows only the one in use.
			formulaUi.gameObject.SetActive(false);
		}
	}

	//////////////////////////////////////////////////////////////////////
	// EventListener
	/////////////////////////////////////////////////////////////////////
	public void Refresh(Item.ItemTableData inTableData)
	{
		Debug.Log("EquipCompose Refresh : " + inTableData.Name);
        TableData = inTableData;
		// Clearing before adding leaves the strip holding just this root item, which also becomes
		// CurData.
		ClearTitleIcon();
		TitleIconAdd(TableData);
	}

	public void RefreshButton()
	{
		// No parts means the item cannot be composed: on the root item only Back is shown, on a
		// drilled-into base material only the way-to-get button, which pops back one level. Any
		// parts show only Compose.
		if (CurData.InputParts.Count == 0)
		{
			if (TableData.Id == CurData.Id)
			{
				ButtonBack.gameObject.SetActive(true);
				ButtonCompose.gameObject.SetActive(false);
				ButtonWayToGetBack.gameObject.SetActive(false);
			}
			else
			{
				ButtonBack.gameObject.SetActive(false);
				ButtonCompose.gameObject.SetActive(false);
				ButtonWayToGetBack.gameObject.SetActive(true);
			}
		}
		else
		{
			ButtonBack.gameObject.SetActive(false);
			ButtonCompose.gameObject.SetActive(true);
			ButtonWayToGetBack.gameObject.SetActive(false);
		}

	}

	private void SetSelected(ItemUI inItem)
	{
		if (inItem == null)
		{
			// Reparenting to the panel before hiding keeps the highlight from being carried along
			// when its current title icon is recycled.
			ItemSelected.transform.SetParent(transform, false);
			ItemSelected.gameObject.SetActive(false);
		}
		else
		{
			ItemSelected.gameObject.SetActive(true);
			ItemSelected.transform.SetParent(inItem.transform, false);

			// Centered on and scaled to the new parent icon.
			ItemSelected.transform.localPosition = Vector3.zero;
			ItemSelected.transform.localScale = new Vector3(1,1,1);
		}
	}

	private void TitleIconAdd(Item.ItemTableData inTableData)
	{
		Debug.Log("EquipCompose TitleIconAdd:" + inTableData.Name);

		// Set first because the icon, formula and buttons below all read CurData.
		CurData = inTableData;

		ItemUI itemUi = ItemUICache.Generator();
		itemUi.name = "ItemTitle_" + CurData.Name;
		itemUi.gameObject.SetActive(true);
		itemUi.Refresh(CurData.Id, ItemUI.UiStyle.ShowIdLevelBg);
		itemUi.OnButtonClickCb = onButtonItemTitleClicked;
		itemUi.transform.SetParent(ItemTitleRoot.transform, false);
		SetSelected(itemUi);

		// Started by method name string, so the string must stay in step with DelayScrollToLast.
		StartCoroutine("DelayScrollToLast", 0.3f);

		RefreshFormula();
	}

	private IEnumerator DelayScrollToLast(float inWaitSecond)
	{
		yield return new WaitForSeconds(inWaitSecond);
		Debug.Log("ScrollRect to last");
		// 1.0 is the right end of the strip, where the newest icon sits.
		ScrollRectTitle.horizontalNormalizedPosition = 1.0f;
	}

	private void TitleIconRemoveTail()
	{
		Debug.Log("Title Icon Remove Tail");
		// Icons come back in hierarchy order, so the last entry is the current item and the one
		// before it its parent; with fewer than two only the root remains and nothing is removed.
		ItemUI[] uiList =  ItemTitleRoot.GetComponentsInChildren<ItemUI>();
		if (uiList.Length < 2)
		{
			return;
		}
		ItemUI itemLast = uiList[uiList.Length-1];      //selected item to remove
		ItemUI itemPrev = uiList[uiList.Length-2];      //new selected item
		ItemUICache.Recycle(itemLast);
		SetSelected(itemPrev);

		CurData = itemPrev.TableData;
		RefreshFormula();
	}

	private void ClearTitleIcon()
	{
		SetSelected(null);
		ItemUI[] uiList =  ItemTitleRoot.GetComponentsInChildren<ItemUI>();
		foreach (ItemUI itemUi in uiList)
		{
			ItemUICache.Recycle(itemUi);
		}
	}

	private void ClearTitleIconAfter(ItemUI inItem)
	{
		SetSelected(inItem);
		ItemUI[] uiList =  ItemTitleRoot.GetComponentsInChildren<ItemUI>();
		// Icons after the first one whose Id matches the clicked icon are recycled; e.g. strip
		// A,B,C,D with C clicked keeps A,B,C. Matching is by Id, so a repeated id cuts at its
		// first occurrence.
		bool clear=false;
		foreach (ItemUI itemUi in uiList)
		{
			if( clear )
			{
				ItemUICache.Recycle(itemUi);
			}
			if (itemUi.Id == inItem.Id)
			{
				clear = true;
			}
		}
		CurData = inItem.TableData;

		RefreshFormula();
	}

	private void RefreshFormula()
	{
		ClearFormula();
		// The clamped part count picks the layout: 2 parts use Formulas[2], while 6 parts fall
		// back to Formulas[4].
		int iFormulaIdx = Mathf.Clamp(CurData.InputParts.Count, 0, MaxComposeParts);
		_curFormula = Formulas[iFormulaIdx];

		if (_curFormula == null)
		{
			Debug.LogError("ComposePart out of range(" + iFormulaIdx + ")");
			return;
		}

		Debug.Log("Formula Parts =" + iFormulaIdx);
		Debug.Log("Show " + _curFormula.name);
		_curFormula.gameObject.SetActive(true);
		// Formula 0 has no inputs, so the input, amount and cost refresh is skipped and only the
		// buttons update.
		if (iFormulaIdx != 0)
		{
			RefreshFormulaCompose();

			//Compose Cost
            if (CostCurrencyUI != null)
            {
                CostCurrencyUI.Refresh(_curData.ComposeCost);
            }
		}
		RefreshButton();
	}

	private void RefreshFormulaCompose()
	{
		ItemOutput.gameObject.SetActive(true);
		ItemOutput.Refresh((int)ItemUI.UiStyle.ShowId);
		ItemOutput.OnButtonClickCb = null;

		// Input i of the formula shows InputParts[i], using the player's own item data for that
		// id.
		for (int iInput = 0; iInput < _curFormula.ItemInputs.Count; iInput++)
		{
			ItemUI itemInputUi = _curFormula.ItemInputs[iInput];

			string id = CurData.InputParts[iInput].Id;

			Item.ItemData itemData = GameManager.GetFramework<Item.ItemManager>().GetItemData(id);

			Debug.Log("Formula(" + iInput + "):" + itemData.ItemTableData.Name);
			itemInputUi.Refresh(itemData, (int)ItemUI.UiStyle.ShowIdLevelBg);

			itemInputUi.OnButtonClickCb = onButtonItemInputClicked;

		}
		RefreshAmount(_curFormula);
	}

	private void RefreshFormulaWayToGet()
	{
		ItemOutput.Refresh((int)ItemUI.UiStyle.ShowName);
	}

	private void ClearFormula()
	{
		foreach (ItemComposeFormulaUI formulaUi in Formulas)
		{
			formulaUi.gameObject.SetActive(false);
		}
	}

	private void RefreshAmount(ItemComposeFormulaUI inFormula)
	{
		if (inFormula == null || inFormula.ItemInputs.Count <= 0)
		{
			return;
		}
		// Amounts come back in the same order as the inputs, one per part.
		List<Item.ItemComposeAmount> amountList = GameManager.GetFramework<Item.ItemManager>().GetComposePartAmounts(CurData);

		for (int iInput = 0; iInput < inFormula.ItemInputs.Count; iInput++)
		{
			ItemUI itemInputUi = inFormula.ItemInputs[iInput];
			Text textAmount = inFormula.TextItemAmounts[iInput];
			Item.ItemComposeAmount composeAmount = amountList[iInput];

			// e.g. 3 owned of 5 needed reads 3/5; none owned shows a red 0, as in 0/5.
			string strAmount = composeAmount.ComposeAmount > 0 ? composeAmount.ComposeAmount.ToString() : "<color=#FF0000>0</color>" ;
			textAmount.text = strAmount + "/" + composeAmount.RequireAmount;
		}
	}

	/// <summary>
	/// True only when each part's ComposeAmount is above zero; RequireAmount is not compared, and
	/// an empty list gives true.
	/// </summary>
	public bool IsFormulaEnough(Item.ItemTableData inTableData)
	{
		List<Item.ItemComposeAmount> amountList = GameManager.GetFramework<Item.ItemManager>().GetComposePartAmounts(inTableData);
		for (int i=0; i<amountList.Count; i++ )
		{
			if (amountList[i].ComposeAmount <= 0 )
			{
				return false;
			}
		}
		return true;
	}

	public void OnButtonBackClicked()
	{
        UISound.ButtonBack();
		Debug.Log("PanelEquipCompose.OnButtonBackClicked.");
		if( OnButtonBackClickedCb != null)
		{
			OnButtonBackClickedCb();
		}
	}

	public void OnButtonComposeClicked()
	{
        UISound.Button();
		Debug.Log("PanelEquipCompose.OnButtonCompposeClicked.");
		// Nothing to compose without a current item and a formula that has inputs.
		if( CurData == null || _curFormula == null || _curFormula.ItemInputs.Count <= 0 )
		{
			return;
		}

		// The result callback refreshes the shown amounts only on success but notifies
		// OnButtonComposeClickedCb either way.
		GameManager.GetFramework<Item.ItemManager>().ComposeItem(CurData.Id, (bool inResult, Item.ResponseComposeItem inResponse) => {
			if( inResult )
			{
				RefreshAmount(_curFormula);
			}
			if ( OnButtonComposeClickedCb != null)
			{
				OnButtonComposeClickedCb();
			}
		});
	}

	public void OnButtonWayToGetBackClicked()
	{
        UISound.Button();
		// Pops back from a base material to the item whose recipe listed it.
		TitleIconRemoveTail();
	}

	private void onButtonItemTitleClicked(ItemUI inItem)
	{
        UISound.Button();
		Debug.Log("EquipCompse Title item" + inItem.Name + " clicked");
		// Truncates the strip after the clicked icon and makes it current.
		ClearTitleIconAfter(inItem);
	}

    private void onButtonItemInputClicked(ItemUI inItem)
    {
        UISound.Button();
		Debug.Log("EquipCompose Input item " + inItem.Name+ " clicked.");
		// Drills into the clicked part: its icon is appended and becomes CurData.
		TitleIconAdd(inItem.TableData);
    }

    private void onTestAddItemClicked(ItemUI inItemUI)
    {
        // Asks the manager to add one of this item and notifies OnTestAddItemClickedCb whatever
        // the result.
        GameManager.GetFramework<Item.ItemManager>().TestAddItem(inItemUI.Id, 1, (bool inResult, Item.ResponseTestAddItem inResponse) =>
        {
            if ( OnTestAddItemClickedCb != null)
            {
                OnTestAddItemClickedCb();
            }
        });
    }
}
