/*
 * Lets the player spend owned material items to raise the level of one equipment slot of a role.
 * Refresh(role) clears every pending choice and redraws the role, its equipment slots, the
 * attribute text, the exp bar and the material list. Clicking an equipped item copies it into a
 * preview that the material add and reduce handlers level up or down, while they also track a
 * pending cost and the list of materials to consume. The enhance button sends role, slot,
 * materials and cost to ItemManager and, on success, redraws and reselects the same slot with an
 * effect. Role buttons cycle through the account's roles.
 */
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Role;
using Player;
using Item;
using Attrib;
using SyreVik.Localization;

public class ItemEnhancePanel : BaseUiPanel
{
	//////////////////////////////////////////////////////////////////////
	// Constants
	//////////////////////////////////////////////////////////////////////
	public static readonly string Name = "UIPrefabs/Item/ItemEnhance/ItemEnhancePanel";

	//////////////////////////////////////////////////////////////////////
	// Public Members
	//////////////////////////////////////////////////////////////////////
    public ItemUI ItemUIPrefab;
    public EquipSlotUI EquipSlotUIPrefab;
	public Image RoleIconImage;
	public Text RoleNameText;
    public GameObject EquipmentRoot;
    public GameObject EnhanceFX;
	public Text EquipNameText;
	public Text EquipEnhanceText;
    public ProgressBarUI ExpProgressUI;
    public Text AttribText;
    public Button EnhanceButton;
    public Text EnhaceButtonText;
    public Image CoinImage;
    public Text CostText;
    public ScrollRect ItemsScrollRect;
    public LayoutGroup ItemsRoot;
    public Action OnBackButtonClickedCb;
    public Action OnNextRoleButtonClickedCb;
    public Action OnPrevRoleButtonClickedCb;
    public Action OnEnhanceButtonClickedCb;
    
    /// <summary>
    /// Effect instance created in Start and moved onto a slot after each successful enhance.
    /// </summary>
    private GameObject _fx;
    /// <summary>
    /// Preview copy of the selected equipped item; material changes alter exp and level on this
    /// copy only. Null while no slot is selected.
    /// </summary>
    private ItemEquipped _tempEquippped;
    private RoleInfo _currentRole;
    /// <summary>
    /// Cost of the materials picked so far, restarted from zero on each slot selection.
    /// </summary>
    private Currency _tempCost;
    
    /// <summary>
    /// Materials to consume, one entry per item id with the chosen count; passed to EnhanceItem.
    /// </summary>
    private List<ItemData> _materialList = new List<ItemData>();
    private List<EquipSlotUI> _equipSlotUiList = new List<EquipSlotUI>();

    /// <summary>
    /// Find-or-create: an unknown id is appended with Count 0, so even a lookup grows the list.
    /// </summary>
    public ItemData GetMatrialItemData(string inItemId)
    {
        ItemData data = _materialList.Find(x => x.Id == inItemId);
        if (data != null)
        {
            return data;
        }
        data = new ItemData() { Id = inItemId, Count = 0 };
        _materialList.Add(data);
        return data;
    }


    public List<EquipSlotUI> EquipSlotUiList
    {
        get
        {
            // Built once on first read: one slot per equip index, parented under EquipmentRoot. A
            // failed instantiation is skipped, so list positions then no longer line up with
            // SlotId.
            if (_equipSlotUiList.Count != 0)
            {
                return _equipSlotUiList;
            }
            for (int i = 0; i < RoleInfo.MaxRoleEquipItmes; i++)
            {
                EquipSlotUI EquipSlotUi = Instantiate(EquipSlotUIPrefab);
                if (EquipSlotUi == null)
                {
                    Debug.LogError("Instantiate EquipSlotUI failed.");
                    continue;
                }
                EquipSlotUi.SlotId = i;
                _equipSlotUiList.Add(EquipSlotUi);
                EquipSlotUi.transform.SetParent(EquipmentRoot.transform, false);
                // Slot clicks are not handled; only clicking the equipment inside a slot selects
                // it.
                EquipSlotUi.OnSlotClickedCb = null;
                EquipSlotUi.OnEquipemntClickedCb = OnEquipmentItemClicked;
            }
            return _equipSlotUiList;
        }
    }

    public ItemUI SelectedItem { get; private set; }

    public EquipSlotUI SelectedEquipSlot { get; private set; }

    //////////////////////////////////////////////////////////////////////
    // Unity Message
    //////////////////////////////////////////////////////////////////////

    private void Start()
    {
        // Created hidden so ShowEnhanceFx can reparent and show it later.
        _fx = Instantiate(EnhanceFX);
        _fx.gameObject.SetActive(false);
    }
	
    //////////////////////////////////////////////////////////////////////
    //
    //////////////////////////////////////////////////////////////////////  
	public void Refresh(RoleInfo inRoleInfo)
	{
		_currentRole = inRoleInfo;
        // Selection, preview, materials and cost are reset before the redraws below, which read
        // them; with no selection the attribute text empties and the exp bar hides.
        SelectedItem = null;
        SelectedEquipSlot = null;
        _tempEquippped = null;
        _materialList.Clear();
        _tempCost = Currency.Zero;

        
        //Refresh Role
        RefreshRoleIcon();
        RefreshEquipment();
        RefreshSelectedItem();
        RefreshAttribText();
        RefreshExpProgress();
        RefreshInventory();
        EnhaceButtonText.text = WelviraLocalization.Localize("ITEM_ENHANCE_START");
        CostText.text = _tempCost.ToString();
	}

    public void RefreshRoleIcon()
    {
        RoleIconImage.sprite = Util.SpriteHelper.GetRoleSprite(_currentRole.IconSpriteName);
        RoleNameText.text = WelviraLocalization.instance.Get(_currentRole.RoleNameLocalizeKey);
    }

    public void RefreshEquipment()
    {
        // Get Current Equipment List
        RoleEquipTableData equipSetData = RoleEquipTableData.GetTableData(_currentRole.Type, _currentRole.Rank);
        if (equipSetData == null)
        {
            Debug.LogError("RoleEquipTableData is null on Role:" + _currentRole.Type + ",Rank:" + _currentRole.Rank);
            return;
        }
        if (equipSetData.EquipIds.Count < RoleInfo.MaxRoleEquipItmes)
        {
            Debug.LogError("RoleEquipTableData EquipIds count(" + equipSetData.EquipIds.Count + ") != " + RoleInfo.MaxRoleEquipItmes + " on Role:" + _currentRole.Type + ",Rank:" + _currentRole.Rank);
            return;
        }
        for (int i = 0; i < RoleInfo.MaxRoleEquipItmes; i++)
        {
            string equipId = equipSetData.EquipIds[i];
            ItemEquipped equipped = _currentRole.GetEquippedAtSlot(i);
            // Each slot gets the equip id the table expects there plus whatever the role has
            // equipped in it.
            EquipSlotUiList[i].Refresh(EquipSlotUI.EMode.Enhance, _currentRole, equipId, equipped);
        }
    }

    public void RefreshSelectedItem()
    {
        //Enable Equipment
        foreach (EquipSlotUI slotUi in EquipSlotUiList)
        {
            // With a selection only that slot stays enabled; with none, all are.
            slotUi.Enabled = SelectedEquipSlot == null || slotUi == SelectedEquipSlot;
        }

        EquipNameText.text = SelectedItem == null ? string.Empty : SelectedItem.LocalName;

        if (SelectedEquipSlot == null)
        {
            EquipEnhanceText.gameObject.SetActive(false);
        }
        else
        {
            EquipEnhanceText.gameObject.SetActive(true);
            // Key built from the real equipped level, e.g. level 3 reads ITEM_ENHANCE_LEVEL_3; the
            // preview level is not used.
            EquipEnhanceText.text = WelviraLocalization.Localize("ITEM_ENHANCE_LEVEL_" + SelectedEquipSlot.EquippedItem.Level);
        }
    }

    public void RefreshExpProgress()
    {
        if (_tempEquippped == null)
        {
            ExpProgressUI.gameObject.SetActive(false);
            return;
        }
        ExpProgressUI.gameObject.SetActive(true);
        Debug.Log("temp Enhance Level:" + _tempEquippped.Level);
        // At max level the bar is drawn full using the exp figure for that level.
        if (_tempEquippped.ReachMaxLevel)
        {
            int exp = _tempEquippped.EnhanceTableData.GetExp(_tempEquippped.Level);
            ExpProgressUI.SetProgress(exp, exp);
        }
        else
        {
            ExpProgressUI.SetProgress(_tempEquippped.Exp, _tempEquippped.RequireExp);
        }
        
        // The max-level caption follows the real equipped item, so a preview that only reaches max
        // shows a full bar but keeps the text SetProgress set.
        if (SelectedEquipSlot.EquippedItem.ReachMaxLevel)
        {
            ExpProgressUI.ProgressText.text = WelviraLocalization.Localize("ITEM_ENHANCE_PANEL_REACH_MAX_LEVEL");
        }
    }

    public void RefreshInventory()
    {
        // Rebuilding clears chosen materials and resets each icon's EnhanceCount to 0, so any
        // previous picks are dropped.
        _materialList.Clear();
        ItemManager itemMgr = GameManager.GetFramework<ItemManager>();
        List<ItemData> itemList = itemMgr.GetItemDatasEnhanceMaterial();
        // Asked for one icon per material item; if fewer come back a warning is logged and the
        // extra materials are not shown.
        List<ItemUI> itemUIList = ItemsRoot.gameObject.GetComponentsInChildren<ItemUI>(ItemUIPrefab, itemList.Count);
        if (itemUIList.Count < itemList.Count)
        {
            Debug.LogWarning("LayoutGroup(" + ItemsRoot.name + ") GetChildList result less then needs(" + itemList.Count + ")");
        }
        for (int i = 0; i < itemList.Count; i++ )
        {
            if (i >= itemUIList.Count)
            {
                continue;
            }
            ItemData itemData = itemList[i];
            ItemUI itemUi = itemUIList[i];
            itemUi.Data = itemData;
            itemUi.EnhanceCount = 0;
            itemUi.OnEnhanceAddItemCb = OnMaterialItemAdd;
            itemUi.OnEnhanceReduceItemCb = OnMaterialItemReduce;

            itemUi.name = "ItemUI_" + itemData .ItemTableData.Name;
            itemUi.Refresh(ItemUI.UiStyle.Enhance);
        }
    }

    public void RefreshAttribText()
    {
         if (SelectedItem == null)
        {
            AttribText.text = string.Empty;
            return;
        }
        bool first = true;
        string text = string.Empty;
        
        // attrib before, use level 0
        AttribTableData attribPre = SelectedItem.TableData.GetAttrib(0);
        // attrib after, use the equipped level
        AttribTableData attribNext = SelectedItem.TableData.GetAttrib(SelectedEquipSlot.EquippedItem.Level);
        // Values are indexed by EAttrib, and the level-0 list must be at least as long as the
        // next-level list; an attribute at or below zero on both levels is skipped.
        List<float> valuePreList = attribPre.GetValues();
        List<float> valueNextList = attribNext.GetValues();
        for ( int iEAttrib = 0; iEAttrib < valueNextList.Count; iEAttrib++ )
        {
            float currentValue = valuePreList[iEAttrib];
            float nextValue = valueNextList[iEAttrib];
            string localAttribName = AttribTableData.GetAttribLocalName((EAttrib)iEAttrib);

            if (currentValue <= 0 && nextValue <=0)
            {
                continue;
            }
            if (first == false)
            {
                text += "\n";
            }
            first = false;

            // e.g. 10 at level 0 and 16 at the equipped level reads the name, a red 10 and a green
            // ＋6.
            text += localAttribName + ":<color=#FF0000>" + currentValue + "</color>";
            if (nextValue > currentValue)
            {
                text +=  "<color=#00DD00>＋" +  (nextValue-currentValue)  + "</color>";    
            }
        }
        AttribText.text = text;
    }

    public void RefreshCost()
    {
        // Reads the real equipped item, so a selected slot is required; at max level a label
        // replaces the pending cost.
        if (SelectedEquipSlot.EquippedItem.ReachMaxLevel)
        {
            CostText.text = WelviraLocalization.Localize("ITEM_ENHANCE_PANEL_MAX_LEVEL");
        }
        else
        {
            CostText.text = _tempCost.ToString();
        }
    }
    
    //////////////////////////////////////////////////////////////////////
    // Button click listener
    //////////////////////////////////////////////////////////////////////
    public void OnNextRoleButtonClicked()
    {
        Debug.Log("ItemEnhancePanel.OnNextRoleButtonClicked.");
        UISound.Button();
        var roles = GameManager.GetFramework<PlayerManager>().AccountData.Roles;
        // Roles are compared by reference and the last role wraps to the first. A role missing
        // from the list gives IndexOf -1, so the first role is shown.
        if (_currentRole == roles[roles.Count - 1])
        {
            Refresh(roles[0]);
        }
        else
        {
            Refresh(roles[roles.IndexOf(_currentRole) + 1]);
        }
        
        if (OnNextRoleButtonClickedCb != null)
        {
            OnNextRoleButtonClickedCb();
        }
    }

    public void OnPrevRoleButtonClicked()
    {
        Debug.Log("ItemEnhancePanel.OnPrevRoleButtonClicked.");
        UISound.Button();
        var roles = GameManager.GetFramework<PlayerManager>().AccountData.Roles;
        // The first role wraps to the last.
        if (_currentRole == roles[0])
        {
            Refresh(roles[roles.Count - 1]);
        }
        else
        {
            Refresh(roles[roles.IndexOf(_currentRole) - 1]);
        }

        if (OnPrevRoleButtonClickedCb != null)
        {
            OnPrevRoleButtonClickedCb();
        }
    }

    public void OnBackButtonClicked()
    {
        Debug.Log("ItemEnhancePanel.OnBackButtonClicked");
        UISound.ButtonBack();
        ClosePanel();
        if (OnBackButtonClickedCb != null)
        {
            OnBackButtonClickedCb();
        }
    }
    
    public void OnEnhanceButtonClicked()
    {
        Debug.Log("ItemEnhancePanel.OnEnhanceButtonClicked.");
        if (SelectedEquipSlot == null)
        {
            return;
        }
        // A selected slot always comes with a preview, so the call below can read its SlotId; with
        // no materials picked nothing is sent.
        if (_materialList.Count == 0)
        {
            return;
        }
         // Hidden here; only a successful result shows it again on the slot.
         _fx.gameObject.SetActive(false);
        GameManager.GetFramework<ItemManager>().EnhanceItem(_currentRole, _tempEquippped.SlotId, _materialList, _tempCost, (bool inResult, ResponseEnhanceItem inResponse) => {
            if (!inResult)
            {
                return;
            }
            // Slot and item are captured because Refresh nulls both selections; the slot list is
            // built once, so the captured slot is the same object Refresh redraws.
            EquipSlotUI targetSlotUi = SelectedEquipSlot;
            ItemUI selectedItem = SelectedItem;
            Refresh(_currentRole);                                                   //this will set all slot and item to init state.
            ShowEnhanceFx(targetSlotUi);
            OnEquipmentItemClicked(targetSlotUi, selectedItem);         //force fire click, and avoid image click effect.
        });

        // Fires after the EnhanceItem call returns, whatever the result.
        if (OnEnhanceButtonClickedCb != null)
        {
            OnEnhanceButtonClickedCb();
        }
    }

    private void ShowEnhanceFx(EquipSlotUI inTargetSlot)
    {
        // Keeps its world position while reparenting, then is centered on the slot's item place.
        _fx.transform.SetParent(inTargetSlot.ItemUIPlace.transform);
        _fx.transform.localPosition = Vector3.zero;
        _fx.gameObject.SetActive(true);
    }

    //////////////////////////////////////////////////////////////////////
    // press equipment item listen
    //////////////////////////////////////////////////////////////////////
    private void OnEquipmentItemClicked(EquipSlotUI inEquipSlotUi, ItemUI inItemUi)
    {
        Debug.Log("ItemEnhancePanel.OnEquipmentItemClicked.");
        SelectedEquipSlot = inEquipSlotUi;
        SelectedItem = inItemUi;
        // Copying the fields means material previews change this object, not the slot's equipped
        // item.
        _tempEquippped = new ItemEquipped() {
            SlotId = SelectedEquipSlot.EquippedItem.SlotId,
            ItemId = SelectedEquipSlot.EquippedItem.ItemId,
            Level = SelectedEquipSlot.EquippedItem.Level,
            Exp = SelectedEquipSlot.EquippedItem.Exp
        };
        // Cost restarts at zero, and RefreshInventory below clears materials and counts, so
        // switching slots drops earlier picks.
        _tempCost = Currency.Zero;
        RefreshSelectedItem();
        RefreshAttribText();
        RefreshExpProgress();
        RefreshInventory();
        RefreshCost();

    }
    //////////////////////////////////////////////////////////////////////
    // press material item listen
    //////////////////////////////////////////////////////////////////////
    private void OnMaterialItemAdd(ItemUI inItemUi)
    {
        Debug.Log("Item " + inItemUi.LocalName + " Add");
        // Refused with no selection, once the preview is at max level, or when every owned unit of
        // this item is already picked.
        if (_tempEquippped == null)
        {
            return;
        }
        if (_tempEquippped.ReachMaxLevel == true)
        {
            return;
        }
        if (inItemUi.EnhanceCount >= inItemUi.Data.Count)
        {
            return;
        }
        inItemUi.EnhanceCount++;
        inItemUi.RefreshEnHance();
        // Each unit adds its Value as exp and CostPerExp times Value to the cost; e.g. Value 50
        // with CostPerExp 2 adds 50 exp and 100 cost.
        _tempCost += _tempEquippped.EnhanceTableData.CostPerExp * inItemUi.TableData.Value;
        ItemData itemData = GetMatrialItemData(inItemUi.Id);
        itemData.Count++;
        _tempEquippped.AddExp(inItemUi.TableData.Value);
        RefreshExpProgress();
        RefreshCost();
    }

    private void OnMaterialItemReduce(ItemUI inItemUi)
    {
        Debug.Log("Item " + inItemUi.LocalName + " Reduce");
        if (_tempEquippped == null)
        {
            return;
        }
        if (inItemUi.EnhanceCount <= 0)
        {
            return;
        }
        inItemUi.EnhanceCount--;
        inItemUi.RefreshEnHance();
        // Cost drops by the same amount a unit added.
        _tempCost -=  _tempEquippped.EnhanceTableData.CostPerExp * inItemUi.TableData.Value;

        // When the preview compares as less than the real equipped item the handler returns here,
        // after count and cost are lowered but before exp and the material entry change.
        if (_tempEquippped.LessThan(SelectedEquipSlot.EquippedItem))
        {
            return;
        }
        ItemData itemData = GetMatrialItemData(inItemUi.Id);
        // An entry reaching zero is removed, so EnhanceItem only receives materials actually used.
        if (itemData.Count > 0)
        {
            itemData.Count--;
            if (itemData.Count <= 0)
            {
                _materialList.Remove(itemData);
            }
            _tempEquippped.ReduceExp(inItemUi.TableData.Value);
        }
        RefreshExpProgress();
        RefreshCost();
    }
}
