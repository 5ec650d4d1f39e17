/*
 * Runs the PVP map editor screen. On open it shares the current role list with all object icons,
 * redraws the map area from the level table and saved PVP data, updates the placed-role counter
 * and shows the container page for the selected tab. Dragging objects between containers and map
 * slots changes the slot UIs at once. One fixed update later the changed objects are sent to the
 * editor manager, and a successful reply redraws the map, counter and page and sets the
 * tutorial-placement flag. Level-up, finish-now, seed and collect requests check local state
 * first, ask for confirmation where they need it, and on success redraw the affected map objects
 * and the detail view. A tutorial coroutine limits input to one hero and one free slot until that
 * flag is set.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Pvp;

public class PvpEditorPanel : SyreVik.UUI.BaseUiPanel
{
    public static string Name = "UIPrefabs/Pvp/PvpEditorPanel";

    /// <summary>
    /// Assigned in Start, so it stays null until a panel has started; the last panel to start
    /// replaces any earlier one.
    /// </summary>
    public static PvpEditorPanel Instance{ get; private set;}

    /// <summary>
    /// Values are used as indexes into ContainerUis and the Tabs buttons, so PageRole must stay 0
    /// and PageBlock 1 to match the list order.
    /// </summary>
    public enum EContainerPage
    {
        PageRole,
        PageBlock,
    }

    private PvpEditorManager _pvpEditorManager;

    /// <summary>
    /// Fetched from the framework on first access and then cached. PlayerManager and RoleManager
    /// below work the same way.
    /// </summary>
    public PvpEditorManager PvpEditorManager
    {
        get
        {
            return _pvpEditorManager ?? (_pvpEditorManager = SyreVik.Framework.GameManager.GetFramework<PvpEditorManager>());
        }
    }

    private Player.PlayerManager _playerManager;

    public Player.PlayerManager PlayerManager
    {
        get
        {
            return _playerManager ?? (_playerManager = SyreVik.Framework.GameManager.GetFramework<Player.PlayerManager>());
        }
    }

    private Role.RoleManager _roleManager;

    public Role.RoleManager RoleManager
    {
        get
        {
            return _roleManager ?? (_roleManager = SyreVik.Framework.GameManager.GetFramework<Role.RoleManager>());
        }
    }

    public PvpEditorDragObjectUI DragObjectUi;

    public PvpMapAreaUI MapAreaUi;

    public PvpEditorMainUI MainUi;

    public PvpEditorDetailUI DetailUi;

    /// <summary>
    /// RefreshPage indexes this list with the page value cast to int, so its order must match
    /// EContainerPage.
    /// </summary>
    public List<PvpEditorContainerUI> ContainerUis;

    /// <summary>
    /// Set by RefreshPage to the visible container. MapSlotRemvoe and the tutorial coroutine
    /// dereference it, so those need a page to have been shown first.
    /// </summary>
    private PvpEditorContainerUI _currentContainerUi;

    public GroupButton Tabs;

    #region UI Texts

    public Text RolePlacedCountText;

    #endregion

    public Canvas LeftCanvas;

    public Canvas RightCanvas;

    public Canvas DragObject;

    public GameObject TutorialMask;

    /// <summary>
    /// Cleared when the tutorial coroutine starts and set by RefreshAfterObjectUpdated. The
    /// coroutine polls it each frame to know the hero was placed.
    /// </summary>
    private bool OnTutorialHeroPlaced = false;

    public EContainerPage CurrentPage;

    private PvpMapSlotUI _selectedUi;

    /// <summary>
    /// The setter removes the highlight from the previous slot. It then highlights the new slot
    /// only when that slot holds a placed object, so selecting an empty slot leaves Selected false.
    /// OnSlotSelected reads that result to decide whether the detail view opens.
    /// </summary>
    public PvpMapSlotUI SelectedSlot
    {
        get
        {
            return _selectedUi;
        }

        set
        {
            if (_selectedUi != null)
            {
                _selectedUi.Selected = false;
            }

            _selectedUi = value;

            if (_selectedUi != null)
            {
                _selectedUi.Selected = _selectedUi.IsPlaced;
            }
        }
    }

    private PvpLevelTableData LevelTableData
    {
        get
        {
            return PvpEditorManager.PvpLevelTableData;
        }
    }

    /// <summary>
    /// Gives the drag object a back reference so its drops can be routed to this panel.
    /// </summary>
    private void Start()
    {
        PvpEditorPanel.Instance = this;
        if (DragObjectUi != null)
        {
            DragObjectUi.OwnerPanel = this;
        }
    }

    /// <summary>
    /// Rebuilds the map and the current page, then clears the selection so the panel always opens
    /// with the detail view closed.
    /// </summary>
    public override void BeforeOpen()
    {
        base.BeforeOpen();
        RefreshOnOpen(CurrentPage);
        OnSlotSelected(null);
    }

    /// <summary>
    /// Hides the big loading indicator and broadcasts the tutorial event through the game manager.
    /// While the PVP tutorial is unfinished, the first occupied slot is preselected so its details
    /// are on screen.
    /// </summary>
    public override void AfterOpen()
    {
        var panel = SyreVik.UUI.CanvasControl.Instance.FindPanel<WaitingPanel>();
        panel.ShowBigLoading(false);
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialPvpEditorPanelShow");

        if (!SyreVik.Framework.GameManager.GetFramework<PvpTutorialManager>().IsTutorialFinished)
        {
            OnSlotSelected(MapAreaUi.FindFirstNotEmptyUI());
        }
    }

    /// <summary>
    /// Shows the big loading indicator again and announces the main PVP panel to the tutorial.
    /// </summary>
    public override void AfterClose()
    {
        var panel = SyreVik.UUI.CanvasControl.Instance.FindPanel<WaitingPanel>();
        panel.ShowBigLoading(true);
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialPvpMainPanelShow");
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// Stacks the panel, right, left and drag canvases on consecutive orders within the panel's
    /// sorting layer. For example, inLastOrder 10 gives panel 11, right 12, left 13 and drag 14,
    /// and returns 14. The dragged icon therefore draws above both side canvases, and the next
    /// panel starts above it.
    /// </summary>
    public override int AddSortOrder(int inLastOrder)
    {
        inLastOrder++;
        PanelCanvas.sortingOrder = inLastOrder;

        inLastOrder++;
        RightCanvas.overrideSorting = true;
        RightCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
        RightCanvas.sortingOrder = inLastOrder;

        inLastOrder++;
        LeftCanvas.overrideSorting = true;
        LeftCanvas.sortingLayerID = PanelCanvas.sortingLayerID;
        LeftCanvas.sortingOrder = inLastOrder;

        inLastOrder++;
        DragObject.overrideSorting = true;
        DragObject.sortingLayerID = PanelCanvas.sortingLayerID;
        DragObject.sortingOrder = inLastOrder;

        // Runs after every canvas has its new order so the map area works from the final sorting
        // values.
        this.MapAreaUi.OnCanvasResorted(this.PanelCanvas);

        return inLastOrder;
    }

    /// <summary>
    /// Tabs highlights inPage while the page shown is CurrentPage. The only caller passes
    /// CurrentPage, so the two agree.
    /// </summary>
    private void RefreshOnOpen(EContainerPage inPage = EContainerPage.PageRole)
    {
        Debug.Log("PvpEditorPanel Refresh After Panel Open");

        // Static field shared by every PvpObjectUI. It is pointed at the current role list on each
        // open, before the map is redrawn.
        PvpObjectUI.stRoleInfoSource = RoleManager.RoleList;

        MapAreaUi.Refresh(LevelTableData, PvpEditorManager.PvpData);

        RefreshRolePlacedCount();

        Tabs.SetButtonSelected((int)inPage);
        RefreshPage(CurrentPage);

        DetailUi.Refresh(null);
    }

    /// <summary>
    /// Shared callback for place-request replies and for the shop panel closing. An empty list
    /// skips the map redraw, but the counter and page are still refreshed and the tutorial flag is
    /// still set, so any successful place reply or shop close ends the tutorial's wait.
    /// </summary>
    private void RefreshAfterObjectUpdated(List<PvpObjectData> inUpdateList)
    {
        Debug.Log("PvpEditorPanel Refresh After Object Updated.");

        if (inUpdateList.Count > 0)
        {
            MapAreaUi.RefreshPvpObjects(LevelTableData, inUpdateList);
        }

        RefreshRolePlacedCount();
        RefreshPage(CurrentPage);

        OnTutorialHeroPlaced = true;
    }

    /// <summary>
    /// Used after level-up, finish-now, seed and collect replies. It redraws only the listed map
    /// objects and the detail view; the placed counter and container page are left as they are.
    /// </summary>
    private void RefreshAfterObjectLevelUp(List<PvpObjectData> inDatas)
    {
        Debug.Log("PvpEditorPanel Refresh After Object level up.");

        this.MapAreaUi.RefreshPvpObjects(this.LevelTableData, inDatas);
        this.DetailUi.Refresh();
    }

    public void RefreshRolePlacedCount()
    {
        // Shows placed over allowed, for example "3/5".
        RolePlacedCountText.text = "" + PvpEditorManager.RolePlacedCount + "/" + PvpEditorManager.RolePlaceAllowCount;
    }

    /// <summary>
    /// Only the container whose index equals the page is activated and rebuilt; every other one is
    /// hidden. A page value past the list's end hides them all and leaves _currentContainerUi
    /// unchanged.
    /// </summary>
    public void RefreshPage(EContainerPage inPage)
    {
        for (int i = 0; i < ContainerUis.Count; i++)
        {
            var container = ContainerUis[i];
            if (i == (int)inPage)
            {
                _currentContainerUi = container;
                container.gameObject.SetActive(true);
                container.Refresh();
                continue;
            }

            container.gameObject.SetActive(false);
        }
    }

    public void OnButtonRoleClicked()
    {
        UISound.Button();
		// Returning early when the page is already shown avoids rebuilding its container on
		// repeated clicks.
		if (this.CurrentPage == EContainerPage.PageRole)
		{
			return;
		}

        CurrentPage = EContainerPage.PageRole;
        RefreshPage(CurrentPage);
    }

    public void OnButtonBlockClicked()
    {
        UISound.Button();
        if (CurrentPage == EContainerPage.PageBlock)
        {
            return;
        }

        CurrentPage = EContainerPage.PageBlock;
        RefreshPage(CurrentPage);
    }

    public void OnButtonCloseClicked()
    {
        UISound.Button();
        ClosePanel();
    }

    /// <summary>
    /// The detail view opens only when the setter marked the slot Selected, meaning it holds a
    /// placed object. DetailUi is still refreshed with the slot, or with null, either way.
    /// </summary>
    public void OnSlotSelected(PvpMapSlotUI inUi)
    {
        SelectedSlot = inUi;
        MainUi.DetailOnOff = SelectedSlot != null && SelectedSlot.Selected;

        DetailUi.Refresh(SelectedSlot);
    }

    public void OnButtonShopClicked()
    {
        PvpShopPanel panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<PvpShopPanel>("UIPrefabs/Pvp/PvpShopPanel");
        // Whatever list the shop hands back on close goes through the same refresh as a place
        // reply.
        panel.PanleCloseCallback = RefreshAfterObjectUpdated;
    }

    public void OnButtonCollectAllClicked()
    {
        // Null means collect from every object; RequestCollectObject skips its status check in
        // that case.
        RequestCollectObject(null);
    }

    /// <summary>
    /// Setting pointerDrag makes the Unity EventSystem deliver the rest of this drag's events to
    /// the drag object instead of the source the user pressed.
    /// </summary>
    public void ShowDragObjectUi(IPvpEditorDragFrom inDragFrom, PointerEventData inEventData, PvpObjectData inData)
    {
        this.DragObjectUi.Refresh(inData);
        this.DragObjectUi.DragFrom = inDragFrom;
        this.DragObjectUi.gameObject.SetActive(true);
        inEventData.pointerDrag = this.DragObjectUi.gameObject;
    }

    public void OnMainCastleButtonClicked()
    {
    }

    /// <summary>
    /// The server update uses clones, so neither slot's data is changed before the reply. The moved
    /// object's clone takes the target place, and if the target is occupied its clone takes the
    /// source place. The two slot UIs then swap their data locally, and the request is sent one
    /// fixed update later.
    /// </summary>
    public void ProcessMapSlotSwap(PvpMapSlotUI inFrom, PvpMapSlotUI inTo)
    {
        var from = inFrom.Data.Clone();
        from.Place.SetPlace(inTo.Place);

        List<PvpObjectData> updateDatas = new List<PvpObjectData>();
        updateDatas.Add(from);

        if (inTo.Data != null && inTo.Data.Type != EPvpObjectType.None)
        {
            var to = inTo.Data.Clone();
            to.Place.SetPlace(inFrom.Place);
            updateDatas.Add(to);
        }

        // Both values are read before either Refresh call so that the second Refresh receives the
        // first slot's old data.
        var datafrom = inFrom.Data;
        var datato = inTo.Data;

        inFrom.Refresh(datato, PanelCanvas);
        inTo.Refresh(datafrom, PanelCanvas);

        // A selected object keeps its selection as it moves; OnSlotSelected runs the setter again
        // on the target slot.
        if (inFrom.Selected)
        {
            OnSlotSelected(inTo);
        }

        StartCoroutine(DelayRequestPlaceObjects(updateDatas));
    }

    /// <summary>
    /// Places a container object into a slot. An existing occupant is cloned with its place reset,
    /// which asks the server to return it to its container. Only the target slot is redrawn here;
    /// the displaced object reappears in its container when a successful reply refreshes the page.
    /// </summary>
    public void ProcessMapSlotDragIn(PvpObjectData inFromData, PvpMapSlotUI inToUi)
    {
        var from = inFromData.Clone();
        from.Place.SetPlace(inToUi.Place);

        List<PvpObjectData> updateDatas = new List<PvpObjectData>();
        updateDatas.Add(from);

        if (inToUi.Data != null && inToUi.Data.Type != EPvpObjectType.None)
        {
            var to = inToUi.Data.Clone();
            to.Place.Reset();
            updateDatas.Add(to);
        }

        inToUi.Refresh(inFromData, PanelCanvas);

        if (inToUi.Selected)
        {
            OnSlotSelected(inToUi);
        }

        StartCoroutine(DelayRequestPlaceObjects(updateDatas));
    }

    /// <summary>
    /// Acts only when the drag is this panel's drag object and it started on a map slot. Drops that
    /// began in a container return without any change.
    /// </summary>
    public void ProcessMapSlotRemove(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null)
        {
            return;
        }
        var objectUi = eventData.pointerDrag.GetComponent<PvpEditorDragObjectUI>();
        if (objectUi == null)
        {
            Debug.Log("DragObject is null");
            return;
        }

        if (objectUi.DragFrom == null)
        {
            Debug.Log("DragFrom is null");
            return;
        }

        var isSlot = objectUi.DragFrom is PvpMapSlotUI;
        if (!isSlot)
        {
            return;
        }

        var slotUi = objectUi.DragFrom as PvpMapSlotUI;

        MapSlotRemvoe(slotUi, objectUi);
    }

    /// <summary>
    /// Empty slots and element or seed containers cannot be removed. Unlike swap and drag-in, the
    /// place is reset on the slot's own data object rather than on a clone, so local data changes
    /// before the server replies.
    /// </summary>
    public void MapSlotRemvoe(PvpMapSlotUI inSlot, PvpEditorDragObjectUI inDragObject = null)
    {
        if (inSlot.Data == null || inSlot.Data.Type == EPvpObjectType.ElementContainer || inSlot.Data.Type == EPvpObjectType.SeedContainer)
        {
            return;
        }

        var updateData = inSlot.Data;
        updateData.Place.Reset();

        List<PvpObjectData> updateDatas = new List<PvpObjectData>();
        updateDatas.Add(updateData);

        if (inDragObject != null)
        {
            // Reports a successful drop to the source slot and clears DragFrom so the drag object
            // no longer refers to that slot.
            inDragObject.DragFrom.OnDragDropResult(true, null);
            inDragObject.DragFrom = null;
        }

        inSlot.Refresh(null, PanelCanvas);

        if (inSlot.Selected)
        {
            OnSlotSelected(null);
        }

        // Shows the removed object again in the visible container.
        this._currentContainerUi.RefreshOnDrop(updateData);

        StartCoroutine(DelayRequestPlaceObjects(updateDatas));
    }

    /// <summary>
    /// Waits one physics step before sending. Each call starts its own coroutine, so several moves
    /// in one frame send separate requests.
    /// </summary>
    private IEnumerator DelayRequestPlaceObjects(List<PvpObjectData> inObjects)
    {
        yield return new UnityEngine.WaitForFixedUpdate();
        RequestPlaceObjects(inObjects);
    }

    /// <summary>
    /// When the request fails the callback returns without touching the UI, so the slot changes
    /// shown before the request remain on screen.
    /// </summary>
    private void RequestPlaceObjects(List<PvpObjectData> inObjects)
    {
        SyreVik.Framework.GameManager.GetFramework<PvpEditorManager>().RequestPlaceObject
        (
            inObjects,
            (bool inResult, ResponsePlaceObject inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }

                this.RefreshAfterObjectUpdated(inResponse.UpdateDatas);
            }
        );
    }

    /// <summary>
    /// Status is first brought up to date from local time, so an object whose timer has run out
    /// counts as finished. Any level limit stops the request silently. Too little currency shows a
    /// message with the cost; otherwise the user confirms, and on success each updated object gets
    /// a LevelUp notification.
    /// </summary>
    public void RequestLevelUpObject(PvpObjectData inObjectData)
    {
        Debug.Log("Request level up object " + inObjectData.Index);
        System.DateTime current_time = SyreVik.DateTimeHelper.GetLocalTime();
        inObjectData.CheckFinishedTime(current_time);

        if (inObjectData.IsLevelLimit(this.PvpEditorManager.PvpLevelTableData, this.PvpEditorManager.PvpData.MainCastleLevel) != EPvpObjectLevelLimit.None)
        {
            return;
        }

        var restCurrency = this.PlayerManager.PlayerInfo.Currency;
        if (restCurrency < inObjectData.LevelUpCost)
        {
            SyreVik.UUI.MessageBoxExtensions.ShowMessage(
                SyreVik.UUI.MessageBox.Instance,
                string.Empty,
                SyreVik.Localization.WelviraLocalization.Localize("PVP_LEVLE_UP_OJBECT_CURRENCY_NOT_ENOUGH"),
                inObjectData.LevelUpCost);
            return;
        }

        SyreVik.UUI.MessageBox panel = SyreVik.UUI.MessageBox.Cache.Generator();
        panel.ShowConfirmMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("PVP_LEVEL_UP_OBJECT_CONFIRM"), inObjectData.LevelUpCost, (bool inConfirm) =>
        {
            if (!inConfirm)
            {
                return;
            }
            
            this.PvpEditorManager.RequestLevelUpObject(inObjectData, (bool inResult, ResponseLevelUpObject inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }

                RefreshAfterObjectLevelUp(inResponse.UpdateDatas);

                foreach(var updateData in inResponse.UpdateDatas)
                {
                    this.PvpEditorManager.SendNotification(updateData, EPvpObjectStatus.LevelUp);
                }
            });
        });
    }

    /// <summary>
    /// Allowed only while the object is in production or levelling up. The price comes from the
    /// remaining seconds converted by GlobalSetting, using the same current_time as the status
    /// check. On success the object's pending notifications are cancelled.
    /// </summary>
    public void RequestFinishNowObject(PvpObjectData inObjectData)
    {
        Debug.Log("Request finish now object " + inObjectData.Index);
        System.DateTime current_time = SyreVik.DateTimeHelper.GetLocalTime();
        inObjectData.CheckFinishedTime(current_time);

        if (inObjectData.Status != EPvpObjectStatus.InProduction && inObjectData.Status != EPvpObjectStatus.LevelUp)
        {
            return;
        }

        var needCurrency = GlobalSetting.Setting.TimeToCurrency(inObjectData.LeftSeconds(current_time));
        var restCurrency = this.PlayerManager.PlayerInfo.Currency;
        if (restCurrency < needCurrency)
        {
            SyreVik.UUI.MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("PVP_FINISH_NOW_OJBECT_CURRENCY_NOT_ENOUGH"));
            return;
        }

        SyreVik.UUI.MessageBox panel = SyreVik.UUI.MessageBox.Cache.Generator();
        panel.ShowConfirmMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("PVP_FINISH_NOW_OBJECT_CONFIRM"), needCurrency, (bool inConfirm) =>
        {
            if (!inConfirm)
            {
                return;
            }

            this.PvpEditorManager.RequestFinishNowObject(inObjectData, (bool inResult, ResponseFinishNowObject inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }

                RefreshAfterObjectLevelUp(inResponse.UpdateDatas);

                foreach(var updateData in inResponse.UpdateDatas)
                {
                    this.PvpEditorManager.CancelNotification(updateData);
                }
            });
        });
    }

    /// <summary>
    /// Allowed only on an idle object. Seed containers also need at least one of the chosen seed
    /// item in the inventory; other types skip that check. On success each updated object gets an
    /// InProduction notification.
    /// </summary>
    public void RequestSeedObject(PvpObjectData inObjectData, PvpSeedTableData inSeedTableData)
    {
        Debug.Log("Request seed object " + inObjectData.Index);
        System.DateTime current_time = SyreVik.DateTimeHelper.GetLocalTime();
        inObjectData.CheckFinishedTime(current_time);

        if (inObjectData.Status != EPvpObjectStatus.None)
        {
            return;
        }

        if (inObjectData.Type == EPvpObjectType.SeedContainer)
        {
            var item = SyreVik.Framework.GameManager.GetFramework<Item.ItemManager>().GetItemData(inSeedTableData.SeedItemId);
            if (item.Count <= 0)
            {
                return;
            }
        }
        
        SyreVik.UUI.MessageBox.ShowConfirmMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("PVP_START_PRODUCT_CONFIRM"), (bool inConfirm) =>
        {
            if (!inConfirm)
            {
                return;
            }
            
            this.PvpEditorManager.RequestSeedObject(inObjectData, inSeedTableData, (bool inResult, ResponseSeedObject inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }

                RefreshAfterObjectLevelUp(inResponse.UpdateDatas);

                foreach(var updateData in inResponse.UpdateDatas)
                {
                    this.PvpEditorManager.SendNotification(updateData, EPvpObjectStatus.InProduction);
                }
            });
        });
    }

    /// <summary>
    /// A specific object must be waiting for harvest.
    /// </summary>
    public void RequestCollectObject(PvpObjectData inObjectData)
    {
        if (inObjectData != null && inObjectData.Status != EPvpObjectStatus.WaitForHarvest)
        {
            return;
        }

        this.PvpEditorManager.RequestCollectObject(inObjectData, (bool inResult, ResponseCollectObject inResponse) =>
        {
            if (!inResult)
            {
                return;
            }

            RefreshAfterObjectLevelUp(inResponse.UpdateDatas);

            // With no attack and nothing collected, a single "none" message is shown instead of
            // the result list.
            if (!inResponse.InAttacked && inResponse.CollectItemDatas.Count == 0 && inResponse.CollectCurrency == Currency.Zero)
            {
                SyreVik.UUI.MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("PVP_COLLECT_NONE"));
                return;
            }

            // Items are joined as count immediately followed by local name, separated by commas,
            // and the currency comes last. For example, 3 of one item plus some currency gives
            // "3<name>,<currency text>". After an attack with nothing collected, only the heading
            // is shown.
            string resultString = string.Empty;
            foreach (var item in inResponse.CollectItemDatas)
            {
                resultString += string.IsNullOrEmpty(resultString) ? string.Empty : ",";
                resultString += item.Count + item.ItemTableData.LocalName;
            }

            if (inResponse.CollectCurrency != Currency.Zero)
            {
                resultString += string.IsNullOrEmpty(resultString) ? string.Empty : ",";
                resultString += inResponse.CollectCurrency.ToLocalString();
            }

            resultString = SyreVik.Localization.WelviraLocalization.Localize("PVP_COLLECT_RESUT") + "\n" + resultString;
            SyreVik.UUI.MessageBox.ShowMessage(string.Empty, resultString);
        });
    }

    public void DoTutorialPlaceHero(Action inFinishedCallback)
    {
        StartCoroutine(ProcessTutorialPlaceHero(inFinishedCallback));
    }

    /// <summary>
    /// If the visible container has no first element or the map has no free slot, the mask is
    /// hidden and the callback runs at once. Otherwise every container object and slot is disabled
    /// except the hero and the free slot. The slot background is raised to 0.7 alpha as a highlight
    /// until a place reply sets the flag, after which the alpha is set to 0, input is restored and
    /// the callback runs.
    /// </summary>
    private IEnumerator ProcessTutorialPlaceHero(Action inFinishedCallback)
    {
        OnTutorialHeroPlaced = false;
        TutorialMask.SetActive(true);

        var heroObject = _currentContainerUi.GetFirstElement();
        var freeSlot = MapAreaUi.FindFirstFreeSlot();

        if (heroObject == null || freeSlot == null)
        {
            TutorialMask.SetActive(false);

            if (inFinishedCallback != null)
            {
                inFinishedCallback();
            }

            yield break;
        }

        _currentContainerUi.SetPvpEditorObjectUIEnable(false);
        MapAreaUi.SetSlotsEnable(false);

        heroObject.Enable = true;
        freeSlot.Enable = true;

        Color originalColor = freeSlot.Bg.color;

        var TempColor = originalColor;
        TempColor.a = 0.7f;
        freeSlot.Bg.color = TempColor;

        
        while (!OnTutorialHeroPlaced)
        {
            yield return new WaitForEndOfFrame();
        }

        TempColor = freeSlot.Bg.color;
        TempColor.a = 0f;
        freeSlot.Bg.color = TempColor;

        _currentContainerUi.SetPvpEditorObjectUIEnable(true);
        MapAreaUi.SetSlotsEnable(true);

        TutorialMask.SetActive(false);

        if (inFinishedCallback != null)
        {
            inFinishedCallback();
        }
    }
}
