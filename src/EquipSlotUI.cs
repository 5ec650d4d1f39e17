/*
 * Shows one equipment slot that displays either an equipped item or an empty placeholder for a
 * given item id, with hints about whether that item can be equipped. Refresh is the entry point:
 * it stores the role and display mode, then either fills the slot with the equipped item or works
 * out an EState for the empty slot and shows the matching indicators for that mode. The item view
 * is built lazily by the Equipment getter and reused on later refreshes. Clicks leave the slot
 * through two callbacks: OnSlotClickedCb for the slot itself and OnEquipemntClickedCb for the item
 * view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SyreVik.Framework;
using Item;
using Role;
using Util;
using SyreVik.Localization;

public class EquipSlotUI  : MonoBehaviour
{
    public static readonly string StringNoItemKey           = "EQUIP_SLOT_UI_NO_ITEM";
    public static readonly string StringEquipableKey        = "EQUIP_SLOT_UI_EQUIPABLE";
    public static readonly string StringComposeableKey      = "EQUIP_SLOT_UI_COMPOSEABLE";
    public static readonly string StringLevelLimitKey       = "EQUIP_SLOT_UI_LEVEL_LIMIT";
    public ItemEquipped EquippedItem { get; private set; }
    public enum EState
    {
        None,
        NoItem,
        Equipable,
        ComposeAble,
        LevelLimit,
        Equipped,
    }

    public enum EMode
    {
        Normal,
        Small,
        Enhance,
    }

    public UnityEngine.Object ItemUIPrefab;
    public GameObject ItemUIPlace;
    public Image ImageSlot;
    public Button ButtonSlot;
    public Image ImageEmpty;
    public Image ImageEqipable;
    public Image ImageNonEquipable;
    public Text TextEquipable;
    public Text TextNonEquipable;

    public int SlotId;
    public Image ImageDisable;
    ItemUI _equipment;
    public Action<EquipSlotUI> OnSlotClickedCb;
    public Action<EquipSlotUI, ItemUI> OnEquipemntClickedCb;

    bool _enabled;

    /// <summary>
    /// Instantiates ItemUIPrefab on first access only, then returns the cached view; passing false
    /// to SetParent keeps the prefab's local layout under ItemUIPlace, and the click hook is wired
    /// once here; returns null when the instantiated object is not a GameObject.
    /// </summary>
    public ItemUI Equipment
    {
        get
        {
            if (_equipment != null)
                return _equipment;

            var go = Instantiate(ItemUIPrefab) as GameObject;

            if (go == null)
            {
                Debug.LogError("EquipSlotUI load ItemUI prefab failed.");
                return null;
            }

            _equipment = go.GetComponent<ItemUI>();
            go.transform.SetParent(ItemUIPlace.transform, false);
            _equipment.transform.localPosition = Vector3.zero;
            _equipment.OnButtonClickCb = OnEquipmentClicked;
            return _equipment;
        }
    }

    public bool Enabled
    {
        get { return _enabled; }
        // ImageDisable is an overlay shown whenever the slot is disabled, so it is always the
        // inverse of the flag.
        set
        {
            _enabled = value;
            ImageDisable.gameObject.SetActive(!_enabled);
        }
    }

    public RoleInfo RoleInfo { get; set; }

    public EState State { get; private set; }

    public EMode Mode { get; private set; }

    public string ItemId { get; private set; }

    /// <summary>
    /// Assigning through the Enabled property also hides the disable overlay at start.
    /// </summary>
    void Awake()
    {
        State = EState.None;
        Enabled = true;
    }

    /// <summary>
    /// Mode and RoleInfo are assigned before branching because both refresh paths and CheckState
    /// read them.
    /// </summary>
    public void Refresh(EMode inMode, RoleInfo inRoleInfo, string inItemId, ItemEquipped inItemEquipped)
    {
        RoleInfo = inRoleInfo;
        Mode = inMode;
        if(inItemEquipped == null)
            RefreshWithoutItem(inItemId);
        else
            RefreshWithItem(inItemEquipped);
    }

/// <summary>
/// Hides every empty-slot visual and turns off the slot button, so while an item is equipped only
/// the item view's own click callback fires.
/// </summary>
void RefreshWithItem(ItemEquipped inItemEquipped)
{
    //Refresh EquippedItem
    EquippedItem            = inItemEquipped;
    ButtonSlot.enabled      = false;
    ImageEmpty.gameObject.SetActive(false);
    ImageEqipable.gameObject.SetActive(false);
    ImageNonEquipable.gameObject.SetActive(false);
    TextEquipable.gameObject.SetActive(false);
    TextNonEquipable.gameObject.SetActive(false);
    Equipment.gameObject.SetActive(true);

    //refresh others
    int buttonSizeId        = 0;
    // Normal and Enhance both pass 72 and Small passes 0; any other mode keeps the initial 0.
    switch(Mode)
    {
        case EMode.Normal:  buttonSizeId = 72; break;
        case EMode.Small:   buttonSizeId = 0; break;
        case EMode.Enhance: buttonSizeId = 72; break;
        default: break;
    }
    Equipment.Refresh(inItemEquipped.ItemId, buttonSizeId);
    Equipment.RefreshLevel(inItemEquipped.Level, inItemEquipped.MaxLevel);

    //set item Id
    ItemId = EquippedItem.ItemId;
}

/// <summary>
/// Clears EquippedItem so CheckState cannot return Equipped for this slot.
/// </summary>
void RefreshWithoutItem(string inItemId)
{
    //Refresh ItemId
    EquippedItem            = null;
    ItemId                  = inItemId;

    //Init image
    Equipment.gameObject.SetActive(false);
    // Only Normal mode lets the empty slot be clicked; Small and Enhance slots are display-only.
    ButtonSlot.enabled      = Mode == EMode.Normal;
    // Every indicator is hidden first so that only the one matching the new state is shown
    // afterwards.
    ImageEqipable.gameObject.SetActive(false);
    ImageNonEquipable.gameObject.SetActive(false);
    TextEquipable.gameObject.SetActive(false);
    TextNonEquipable.gameObject.SetActive(false);
    ImageEmpty.gameObject.SetActive(false);

    //Check state
    State                   = CheckState();
    switch(Mode)
    {
        case EMode.Normal:
        case EMode.Enhance:
            ImageEmpty.gameObject.SetActive(true); //空的裝備欄
            var itemData = ItemTableData.GetTableData(ItemId);
            if(itemData != null)
            {
                // The "_g" variant of the item's sprite is used for the empty slot; if the table
                // entry or sprite is missing, ImageEmpty keeps whatever sprite it had before.
                var sprite = SpriteHelper.GetItemSprite(itemData.SpriteName + "_g"); //改裝備的圖案
                if(sprite != null)
                    ImageEmpty.sprite = sprite;
            }
            ShowNormalMode();
            break;
        case EMode.Small:
            ShowSmallMode();
            break;
    }
}

/// <summary>
/// Also runs for Enhance mode, but every SetActive is gated on Normal, so in Enhance only the label
/// text changes while the empty image stays the only visible part; Equipped has no case and shows
/// nothing extra.
/// </summary>
void ShowNormalMode()
{
    switch(State)
    {
        case EState.NoItem:
            TextNonEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextNonEquipable.text   = WelviraLocalization.Localize(StringNoItemKey);
            break;
        case EState.Equipable:
            ImageEqipable.gameObject.SetActive(Mode == EMode.Normal);
            TextEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextEquipable.text      = WelviraLocalization.Localize(StringEquipableKey);
            break;

        case EState.ComposeAble:
            ImageNonEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextNonEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextNonEquipable.text   = WelviraLocalization.Localize(StringComposeableKey);
            break;

        case EState.LevelLimit:
            ImageNonEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextNonEquipable.gameObject.SetActive(Mode == EMode.Normal);
            TextNonEquipable.text   = WelviraLocalization.Localize(StringLevelLimitKey);
            break;
        case EState.None:
            Debug.Log("EquipSlotUI check state, but missing item id.");
            break;
    }
}

/// <summary>
/// Small mode shows icons but no text, and the NoItem state shows no indicator at all.
/// </summary>
void ShowSmallMode()
{
    switch(State)
    {
        case EState.Equipable:
            ImageEqipable.gameObject.SetActive(true);
            break;
        case EState.ComposeAble:
        case EState.LevelLimit:
            ImageNonEquipable.gameObject.SetActive(true);
            break;
        case EState.None:
            Debug.Log("EquipSlotUI check state, but missing item id.");
            break;
    }
}

/// <summary>
/// Decides in this order: Equipped, then None for an empty id, then ownership. An owned item gives
/// LevelLimit only if RoleInfo is set and RequestLv exceeds the role level (RequestLv 10, Level 8
/// gives LevelLimit; Level 10 gives Equipable). An item with a zero count gives ComposeAble or
/// NoItem, depending on IsComposeEnough.
/// </summary>
EState CheckState()
{
    if(EquippedItem != null)
        return EState.Equipped;

    if(string.IsNullOrEmpty(ItemId))
        return EState.None;

    var im      = GameManager.GetFramework<ItemManager>();

    var itemData = im.GetItemData(ItemId);
            
    //if already own the item
    if(itemData.Count > 0)
        return (RoleInfo != null && itemData.ItemTableData.RequestLv > RoleInfo.Level) ? EState.LevelLimit : EState.Equipable;
    else
        return (im.IsComposeEnough(itemData.ItemTableData, true)) ? EState.ComposeAble : EState.NoItem;
}

/// <summary>
/// Passes this slot so the handler can read SlotId, ItemId and State; nothing happens when no
/// callback is set.
/// </summary>
public void OnSlotClicked()
{
    Debug.Log("Equipment Slot " + SlotId + " Cliceked. ItemId:" + ItemId);
    if(OnSlotClickedCb != null)
        OnSlotClickedCb(this);
}

/// <summary>
/// Reached through the hook set in the Equipment getter; forwards both the slot and the clicked
/// item view.
/// </summary>
public void OnEquipmentClicked(ItemUI inItemUI)
{
    Debug.Log("Equipment  item(" + ItemId + ") at slot " + SlotId + " clicked.");

    if(OnEquipemntClickedCb != null)
        OnEquipemntClickedCb(this, inItemUI);
}
}
