/*
 * Lists the owned items of the selected filter page, or of all types, as grid cells. Clicking a
 * cell remembers its item and opens the item info panel with back, cancel, use and, for role
 * fragments only, summon callbacks. Use applies an experience potion to a chosen role, and summon
 * trades the fragment for its role. Each path that ends the info panel rebuilds the grid.
 */
using System.Collections.Generic;
using Item;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 背包：依分頁列出擁有的道具，點選道具開啟道具資訊(ItemAttribPanel)，可對角色使用道具
public class ItemPanel : BaseUiPanel
{
    public ItemFilterButtonsUI FilterButtonsUI;
    public ItemUI ItemUIPrefab;
    public GridLayoutGroup ItemContainer;

    private bool _isAllPage;
    private ItemData _selectedItem;

    void Awake()
    {
        ItemUIPrefab.gameObject.SetActive(false);
        FilterButtonsUI.OnPageButtonClickedNotify = OnPageChanged;
        FilterButtonsUI.OnButtonAllClickedNotify = OnAllPage;
    }

    void OnPageChanged(EItemPanelPage inPage)
    {
        _isAllPage = false;
        RefreshItems();
    }

    void OnAllPage()
    {
        _isAllPage = true;
        RefreshItems();
    }

    void RefreshItems()
    {
        ItemManager itemManager = GameManager.GetFramework<ItemManager>();
        // The page choice comes from _isAllPage, which both filter callbacks set before
        // refreshing.
        List<ItemData> items = _isAllPage ? itemManager.GetItemDatasAllType() : itemManager.GetItemDatasByPage(FilterButtonsUI.SelectedPage);
        List<ItemUI> itemUIs = ItemContainer.gameObject.GetComponentsInChildren<ItemUI>(ItemUIPrefab, items.Count);
        // Each returned cell is bound to the item at the same index, so the helper must return no
        // more cells than there are items.
        for (int i = 0; i < itemUIs.Count; i++)
        {
            ItemUI itemUi = itemUIs[i];
            itemUi.Data = items[i];
            itemUi.name = "ItemUI_" + items[i].Id;
            itemUi.OnButtonClickCb = OnItemClicked;
            itemUi.Refresh((int)(ItemUI.UiStyle.ShowName | ItemUI.UiStyle.ShowCount));
        }
    }

    public void OnItemClicked(ItemUI inItemUi)
    {
        UISound.Button();
        _selectedItem = inItemUi.Data;
        ItemAttribPanel attrib = CanvasControl.Instance.ShowPanel<ItemAttribPanel>("UIPrefabs/Item/ItemAttribPanel");
        attrib.OnButtonBackClickedCb = OnItemAttribPanelClosed;
        attrib.OnButtonCancelClickedCb = OnItemAttribPanelClosed;
        attrib.OnButtonUseClickedCb = OnItemUseClicked;
        // Only role fragments get a summon callback; for every other item it is null.
        attrib.OnButtonSummonClickedCb = inItemUi.TableData.Type == EItemType.RoleFragment ? OnItemSummonClicked : (System.Action)null;
        attrib.Refresh(ItemAttribPanel.EMode.Attrib, inItemUi.TableData);
    }

    /// <summary>
    /// Back and cancel both end here, so the grid is rebuilt in case counts changed.
    /// </summary>
    void OnItemAttribPanelClosed()
    {
        CanvasControl.Instance.HidePanel<ItemAttribPanel>();
        RefreshItems();
    }

    // 使用道具：選一個角色，對他使用
    void OnItemUseClicked()
    {
        CanvasControl.Instance.HidePanel<ItemAttribPanel>();
        // Only role experience potions go on a role; any other item just closes the info panel and
        // logs.
        if (_selectedItem.ItemTableData.Type != EItemType.RoleExpPotion)
        {
            Debug.Log("Item " + _selectedItem.Id + " can not be used on a role.");
            return;
        }

        RolePanel rolePanel = CanvasControl.Instance.ShowPanel<RolePanel>("UIPrefabs/RolePanel");
        rolePanel.inSelectCallback = (inRoleIconUI) =>
        {
            // The item is read from _selectedItem when the role is picked; the role panel closes
            // and the grid rebuilds whatever the result.
            GameManager.GetFramework<ItemManager>().RoleUseItem(inRoleIconUI.Role.Type, _selectedItem.ItemTableData, (inResult, inValue) =>
            {
                rolePanel.ClosePanel();
                RefreshItems();
            });
        };
        rolePanel.Refresh(true);
    }

    // 以靈魂石召喚角色(碎片的 ComposeParts 為角色 Type)
    void OnItemSummonClicked()
    {
        CanvasControl.Instance.HidePanel<ItemAttribPanel>();
        // A fragment's ComposeParts holds the role Type to summon; the grid rebuilds even on
        // failure, but the new role is shown only on success.
        GameManager.GetFramework<Role.RoleManager>().SummonRole(_selectedItem.ItemTableData.ComposeParts, (inResult, inResponse) =>
        {
            RefreshItems();
            if (inResult)
            {
                GetRolePanel panel = CanvasControl.Instance.ShowPanel<GetRolePanel>(GetRolePanel.Name);
                panel.Refresh(inResponse.ModifiedRole, false, null);
            }
        });
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
