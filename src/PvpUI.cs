/*
 * Groups the UI pieces of the PVP editor: the level and status sections of a container's detail
 * panel, edge zones that scroll a view while the pointer rests on them, and the block palette
 * whose entries are dragged onto the map. Both detail sections take a slot on Refresh, redraw
 * once, then run a coroutine that redraws every second while the object is levelling up or
 * producing. When that ends, the coroutine asks the detail panel to refresh its status once. The
 * block palette builds one entry per block table row and shows how many unplaced blocks of that
 * level remain, hiding entries with none. Starting a drag shows one fewer, and the drop result
 * recounts from the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Item;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Pvp;
using Role;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//-----------------------------------------------------------
// PvpEditorUI
//-----------------------------------------------------------
public class PvpContainerDetailLevelUI : MonoBehaviour
{
    public PvpEditorDetailContainerUI DetailUi;
    public PvpEditorPanel EditorPanel;

    public Text LevelText;

    public Text HpText;
    public Text ProtectRateLabel;
    public Text ProtectRateText;
    public Text ImproveCountRateLabel;
    public Text ImproveCountRateText;
    public Text ReduceTimeRateLabel;
    public Text ReduceTimeRateText;

    public Text LeftTimeLabel;
    public Text LeftTimeText;

    public Button LevelUpButton;
    public Button FinishNowButton;
    public CurrencyUI FinishNowCurrency;

    public PvpMapSlotUI Slot;
    /// <summary>
    /// Taken from Slot.Data on each Refresh; when null, RefreshInfo draws nothing and the update
    /// loop ends at once.
    /// </summary>
    public PvpObjectData Data;

    public void Refresh(PvpMapSlotUI inSlot)
    {
        Slot = inSlot;
        // Slot itself must not be null, but its Data may be.
        Data = Slot.Data;
        RefreshInfo();
        // Stops any loop left from an earlier slot before starting a new one, so only the current
        // Data is polled.
        StopAllCoroutines();
        StartCoroutine(ProcessUpdate());
    }

    private IEnumerator ProcessUpdate()
    {
        // Redraws after each one-second wait, since Refresh has already drawn once. The condition
        // is read again after each redraw, so the loop ends once the status is no longer LevelUp.
        while (Data != null && Data.Status == EPvpObjectStatus.LevelUp)
        {
            yield return new WaitForSeconds(1f);
            RefreshInfo();
        }
        // A last redraw shows the final state, and the status refresh lets the detail panel switch
        // views even if the level-up ended between clicks.
        RefreshInfo();
        DetailUi.RefreshStatus(); //避免LevelUp太快沒有click到finishnow，檢查時間的同時也要refreshstatus才行
    }

    //Level Up,Finish - Refresh時間資訊
    private void RefreshInfo()
    {
        if (Data == null)
        {
            return;
        }
        // One timestamp serves the finish check, the remaining time and the cash cost, so all
        // three agree.
        DateTime nowTime = DateTimeHelper.GetLocalTime();
        Data.CheckFinishedTime(nowTime);
        // Stats come from the row for this element type and level. If there is no row, an error is
        // logged and the text, time fields and button keep their previous state.
        PvpContainerTableData tableData = PvpContainerTableData.GetTableData(Data.ElementType, Data.Level);
        if (tableData == null)
        {
            Debug.LogError("PvpContainerDetailLevelUI,Refresh,PvpContainerTableData Level:" + Data.Level + ",not found");
            return;
        }
        // For example, a level 2 container whose element type has a maximum level of 5 reads
        // "2/5".
        LevelText.text = string.Format("{0}/{1}", Data.Level, PvpContainerTableData.GetMaxLevel(Data.ElementType));
        HpText.text = tableData.Hp.ToString();
        ImproveCountRateText.text = tableData.ImproveCountRate + "%";
        ProtectRateText.text = tableData.ProtectRate + "%";
        ReduceTimeRateText.text = tableData.ReduceTimeRate + "%";
        // A status without a case here leaves the time fields and finish controls as they were.
        switch (Data.Status)
        {
            case EPvpObjectStatus.None:
                LeftTimeLabel.gameObject.SetActive(false);
                LeftTimeText.gameObject.SetActive(false);
                FinishNowButton.gameObject.SetActive(false);
                FinishNowCurrency.gameObject.SetActive(false);
                break;
            case EPvpObjectStatus.InProduction:
            case EPvpObjectStatus.LevelUp:
                LeftTimeLabel.gameObject.SetActive(true);
                LeftTimeText.gameObject.SetActive(true);
                FinishNowButton.gameObject.SetActive(true);
                FinishNowCurrency.gameObject.SetActive(true);
                // The remaining seconds are converted to a cash cost, which goes in the seventh
                // and last Currency argument; the other six amounts are zero.
                int leftTime = Data.LeftSeconds(nowTime);
                int cash = GlobalSetting.Setting.TimeToCash(leftTime);
                LeftTimeText.text = Data.ToLeftTime(nowTime);
                FinishNowCurrency.Refresh(new Currency(0, 0, 0, 0, 0, 0, cash));
                break;
            case EPvpObjectStatus.WaitForHarvest:
                LeftTimeLabel.gameObject.SetActive(false);
                LeftTimeText.gameObject.SetActive(false);
                FinishNowButton.gameObject.SetActive(false);
                FinishNowCurrency.gameObject.SetActive(false);
                break;
        }
        if (Data != null)
        {
            EPvpObjectLevelLimit levelLimit = Data.IsLevelLimit(EditorPanel.PvpEditorManager.PvpLevelTableData, EditorPanel.PvpEditorManager.PvpData.MainCastleLevel);
            // Any limit other than None, such as MaxLevel or InProduction, disables the button.
            LevelUpButton.interactable = levelLimit == EPvpObjectLevelLimit.None;
        }
    }

    public void OnLevelButtonClicked()
    {
        EditorPanel.RequestLevelUpObject(Data);
    }

    public void OnFinishNowButtonCliecked()
    {
        // Finish-now also completes a level-up; the loop then sees the status change on its next
        // tick.
        EditorPanel.RequestFinishNowObject(Data);
    }
}

public class PvpContainerDetailStatusUI : MonoBehaviour
{
    public PvpEditorDetailContainerUI DetailUi;
    public PvpEditorPanel EditorPanel;

    //InSelectedSeed;
    public GameObject SelectSeed;
    //InProduction
    public GameObject InProduction;

    public PvpMapSlotUI Slot;
    public PvpObjectData Data;
    public PvpEditorSeedUI SeedUiPrefab;
    public ScrollRect ScrollRect;
    public GridLayoutGroup GridLayoutGroup;

    public Text HarvestTimeLable;
    public Text HarvestTimeText;
    public Text ProductCountText;
    public Text RobbedCountText;

    public Button HarvestButton;
    public Button HarvestNowButton;
    public CurrencyUI HarvestNowCurrency;

    public void Refresh(PvpMapSlotUI inSlot)
    {
        Slot = inSlot;
        // Taken from the slot without a null check; RefreshInfo returns early on null, but the
        // update loop reads Status directly.
        Data = Slot.Data;
        // Both sections are hidden first, and RefreshInfo then shows only the one that fits the
        // current status.
        SelectSeed.gameObject.SetActive(false);
        InProduction.gameObject.SetActive(false);
        RefreshInfo();
        StopAllCoroutines();
        StartCoroutine(ProcessUpdate());
    }

    private void RefreshInfo()
    {
        if (Data == null)
        {
            return;
        }
        DateTime nowTime = DateTimeHelper.GetLocalTime();
        Data.CheckFinishedTime(nowTime); //Check Finish Time
        switch (Data.Status)
        {
            case EPvpObjectStatus.None:
                // A container with no element type lists the seeds the player owns. An element
                // container lists the element seed templates instead.
                if (Data.ElementType == Role.EElementType.None)
                {
                    RefreshSeeds();
                }
                else
                {
                    RefreshElementSeeds();
                }
                SelectSeed.gameObject.SetActive(true);
                HarvestTimeLable.gameObject.SetActive(false);
                HarvestTimeText.gameObject.SetActive(false);
                ProductCountText.gameObject.SetActive(false);
                RobbedCountText.gameObject.SetActive(false);
                HarvestNowButton.gameObject.SetActive(false);
                HarvestNowCurrency.gameObject.SetActive(false);
                HarvestButton.gameObject.SetActive(false);
                break;
            case EPvpObjectStatus.InProduction:
                InProduction.gameObject.SetActive(true);
                HarvestTimeLable.gameObject.SetActive(true);
                HarvestTimeText.gameObject.SetActive(true);
                ProductCountText.gameObject.SetActive(true);
                RobbedCountText.gameObject.SetActive(true);
                HarvestNowButton.gameObject.SetActive(true);
                HarvestNowCurrency.gameObject.SetActive(true);
                HarvestButton.gameObject.SetActive(false);
                int leftTime = Data.LeftSeconds(nowTime);
                // The finish-now cost is computed from the remaining seconds at this moment, the
                // same way as in the level section.
                int cash = GlobalSetting.Setting.TimeToCash(leftTime);
                HarvestTimeText.text = Data.ToLeftTime(nowTime);
                HarvestNowCurrency.Refresh(new Currency(0, 0, 0, 0, 0, 0, cash));
                // CurrentCount is given the remaining seconds, and the total is ProductInfo.Count;
                // for example, 3 of 10 shows "3/10".
                ProductCountText.text = Data.ProductInfo.CurrentCount(Data.LeftSeconds(nowTime))
                    + "/" + Data.ProductInfo.Count;
                RobbedCountText.text = string.Format(MilloLocalization.Localize("PVP_ROBBED_COUNT"), Data.ProductInfo.RobbedCount);
                break;
            // Ready to harvest: the countdown and finish-now controls are hidden, and only the
            // normal harvest button is shown.
            case EPvpObjectStatus.WaitForHarvest:
                InProduction.gameObject.SetActive(true);
                HarvestTimeLable.gameObject.SetActive(false);
                HarvestTimeText.gameObject.SetActive(false);
                ProductCountText.gameObject.SetActive(true);
                RobbedCountText.gameObject.SetActive(true);
                ProductCountText.text = Data.ProductInfo.CurrentCount(Data.LeftSeconds(nowTime))
                    + "/" + Data.ProductInfo.Count;
                RobbedCountText.text = string.Format(MilloLocalization.Localize("PVP_ROBBED_COUNT"), Data.ProductInfo.RobbedCount);
                HarvestNowButton.gameObject.SetActive(false);
                HarvestNowCurrency.gameObject.SetActive(false);
                HarvestButton.gameObject.SetActive(true);
                break;
        }
    }

    private void RefreshSeeds()
    {
        List<ItemData> ownSeeds = GameManager.GetFramework<ItemManager>().GetItemDatas(EItemType.Seed);
        List<PvpEditorSeedUI> uis = GameObjectExtensions.GetComponentsInChildren<PvpEditorSeedUI>(GridLayoutGroup.gameObject, SeedUiPrefab, ownSeeds.Count);
        // The loop follows uis.Count and indexes ownSeeds with it, so it relies on the helper
        // returning no more UIs than the count asked for.
        for (int i = 0; i < uis.Count; i++)
        {
            ItemData itemData = ownSeeds[i];
            PvpEditorSeedUI ui = uis[i];
            PvpSeedTableData tableData = PvpSeedTableData.GetDataBySeedItemId(itemData.Id);
            // The count shown is the owned stack count, and no element type is passed.
            ui.Refresh(tableData, itemData.Count, EElementType.None);
        }
    }

    //為每個元素容器納入種子圖樣表
    private void RefreshElementSeeds()
    {
        SelectSeed.gameObject.SetActive(true);
        List<PvpSeedTableData> tdatas = PvpSeedTableData.GetElementSeeds();
        List<PvpEditorSeedUI> uis = GameObjectExtensions.GetComponentsInChildren<PvpEditorSeedUI>(GridLayoutGroup.gameObject, SeedUiPrefab, tdatas.Count);
        // This loop follows tdatas.Count instead, so the helper has to return at least one UI per
        // element seed.
        for (int i = 0; i < tdatas.Count; i++)
        {
            PvpEditorSeedUI ui = uis[i];
            PvpSeedTableData tdata = tdatas[i];
            // Every element seed shows a count of 1 and is tagged with this container's element
            // type.
            ui.Refresh(tdata, 1, Data.ElementType);
        }
    }

    private IEnumerator ProcessUpdate()
    {
        // Data is read here without a null check, so this loop needs a slot that has data. Unlike
        // the level section, it redraws first and then waits a second.
        while (Data.Status == EPvpObjectStatus.InProduction)
        {
            RefreshInfo();
            yield return new WaitForSeconds(1f);
        }
        RefreshInfo();
        DetailUi.RefreshStatus(); //避免production太快沒有click到finishnow，檢查時間的同時也要refreshstatus才行
    }

    public void OnSeedUIClicked(PvpEditorSeedUI inUi)
    {
        // Sends this container and the clicked entry's seed table row to the editor panel.
        EditorPanel.RequestSeedObject(Data, inUi.Data);
    }

    public void OnHarvestButtonClicked()
    {
        EditorPanel.RequestCollectObject(Data);
    }

    public void OnHarvestNowButtonClicked()
    {
        // Harvest-now uses the same finish-now request as the level section's finish button.
        EditorPanel.RequestFinishNowObject(Data);
    }
}

//-------------------------------------------
// PvpEditorSliderUI
//-------------------------------------------
public class PvpEditorAreaSliderUI : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}

/// <summary>
/// Edge zone that scrolls TargetScrollbar toward one end while the pointer stays inside it.
/// </summary>
public class PvpEditorAutoScrollUI : MonoBehaviour, IEventSystemHandler, IPointerExitHandler, IPointerEnterHandler
{
    public Scrollbar TargetScrollbar;
    public PvpEditorDragObjectUI DragObjectUi;
    public EScrollDriection Direction;
    /// <summary>
    /// Set while the pointer is inside the zone; leaving it, or the watched drag ending, clears it.
    /// </summary>
    public bool OnOff;

    public enum EScrollDriection
    {
        ToLeft = 0,
        ToRight = 1,
    }

    /// <summary>
    /// Subscribes in Awake and unsubscribes in OnDestroy, so the drag object's event keeps no
    /// reference to a destroyed zone.
    /// </summary>
    void Awake()
    {
        if (DragObjectUi != null)
        {
            DragObjectUi.OnEndDragEvent += OnDragUiEnd;
        }
    }

    void OnDestroy()
    {
        if (DragObjectUi != null)
        {
            DragObjectUi.OnEndDragEvent -= OnDragUiEnd;
        }
    }

    private void OnDragUiBegin()
    {

    }

    private void OnDragUiEnd()
    {
        Debug.Log(name + " OnDragUiEnd");
        OnOff = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log(name + " OnPointerEnter");
        OnOff = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Debug.Log(name + " OnPointerExist");
        OnOff = false;
    }

    void Update()
    {
        // Scrolling stays off until the PVP tutorial is finished, even while the pointer is
        // inside.
        if (!OnOff || TargetScrollbar == null || GameManager.GetFramework<PvpTutorialManager>().IsTutorialFinished == false)
        {
            return;
        }
        // ToLeft aims for value 0 and ToRight for 1. The step per second equals the scrollbar's
        // size, so with a size of 0.25 at 60 frames per second each frame moves about 0.0042.
        float moveRate = (Direction == EScrollDriection.ToLeft) ? 0 : 1;
        TargetScrollbar.value = Mathf.MoveTowards(TargetScrollbar.value, moveRate, TargetScrollbar.size * Time.deltaTime);
    }
}

/// <summary>
/// Block palette: one entry per block table row, counting the player's unplaced blocks of each
/// level.
/// </summary>
public class PvpEditorBlockContainerUI : PvpEditorContainerUI
{
    public PvpEditorBlockUI BlockUIPrefab;
    public ScrollRect BlockScrollRect;
    public GridLayoutGroup BlockGridLayoutGourp;

    /// <summary>
    /// Kept from the last Refresh so RefreshOnDrop can recount without rebuilding, which means
    /// Refresh must have run once first.
    /// </summary>
    public List<PvpEditorBlockUI> _allBlockUis;

    public override void Refresh()
    {
        PvpLevelTableData levelTableData = PvpEditorManager.PvpLevelTableData;
        List<PvpBlockTableData> tableDatas = PvpBlockTableData.DataSource.Datas;
        // The base list is emptied; the block entries are tracked in _allBlockUis instead.
        _editorObjectUIs.Clear();
        // One entry per block table row, matched to the rows by index.
        _allBlockUis = BlockGridLayoutGourp.gameObject.GetComponentsInChildren<PvpEditorBlockUI>(BlockUIPrefab, tableDatas.Count);
        for (int i = 0; i < tableDatas.Count; i++)
        {
            PvpBlockTableData tableData = tableDatas[i];
            PvpEditorBlockUI ui = _allBlockUis[i];
            // Counts unplaced blocks at this row's level, filtered with the current level table; a
            // count of zero hides the entry.
            List<PvpObjectData> unplaced = PvpEditorManager.MapData.AllObjects.GetUnPlacedBlocks(tableData.Level, levelTableData);
            ui.Refresh(tableData, unplaced.Count);
            // Assigned after the entry's Refresh, which puts the entry into edit mode from then
            // on.
            ui.EditorPanel = EditorPanel;
        }
    }

    public override void RefreshOnDrop(PvpObjectData inData)
    {
        PvpLevelTableData levelTableData = PvpEditorManager.PvpLevelTableData;
        // Recounts every entry, not just the one matching inData.
        foreach (var ui in _allBlockUis)
        {
            List<PvpObjectData> unplaced = PvpEditorManager.MapData.AllObjects.GetUnPlacedBlocks(ui.Data.Level, levelTableData);
            ui.RefreshCount(unplaced.Count);
        }
    }
}

public class PvpEditorBlockUI : MonoBehaviour, IEventSystemHandler, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IDropHandler, IPvpEditorDragFrom
{
    public PvpEditorPanel EditorPanel;
    public Image BlockImage;
    public Text LevelText;
    public Text CountText;

    public PvpBlockTableData Data;
    public BlockTableData BlockTableData;
    /// <summary>
    /// The last count from the map. The drag preview shows one less without changing this value, so
    /// the entry can go back to it.
    /// </summary>
    private int _count;

    public bool IsEditMode
    {
        get { return EditorPanel != null; }
    }

    public void Refresh(PvpBlockTableData inData, int inCount)
    {
        Data = inData;
        // global:: selects the BlockTableData type, because this class has a field with the same
        // name.
        BlockTableData = global::BlockTableData.GetTableDataByBlockID(inData.BlockId);
        BlockImage.sprite = Util.SpriteHelper.GetMapSprite(this.BlockTableData.SpriteName);
        LevelText.text = "Lv." + inData.Level;
        RefreshCount(inCount);
    }

    public void RefreshCount(int inCount)
    {
        _count = inCount;
        ShowCount(_count);
    }

    private void ShowCount(int inCount)
    {
        CountText.text = "x" + inCount;
        // Zero or below hides the whole entry, so dragging the last block hides it until the drag
        // ends or the count is redone.
        if (inCount <= 0)
        {
            gameObject.gameObject.SetActive(false);
        }
        else
        {
            gameObject.gameObject.SetActive(true);
        }
    }

    //交換前Data
    public void OnDragDropResult(bool inSuccess, PvpObjectData inSwapData)
    {
        // Only a successful drop recounts from the map. On failure the stored count stays, and
        // OnEndDrag restores the display.
        if (inSuccess)
        {
            PvpLevelTableData pvpLevelTableData = EditorPanel.PvpEditorManager.PvpLevelTableData;
            _count = EditorPanel.PvpEditorManager.MapData.AllObjects.GetUnPlacedBlocks(Data.Level, pvpLevelTableData).Count;
            ShowCount(_count);
        }
    }

    public void OnEndDrag()
    {
        ShowCount(_count);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // For example, with 3 unplaced blocks the entry shows "x2" during the drag; with 1, it
        // hides.
        ShowCount(_count - 1);
        PvpLevelTableData pvpLevelTableData = EditorPanel.PvpEditorManager.PvpLevelTableData;
        // The first unplaced block of this level becomes the object carried by the drag preview.
        PvpObjectData data = EditorPanel.PvpEditorManager.MapData.AllObjects.GetFirstUnPlacedBlock(Data.Level, pvpLevelTableData);
        // Goes through the static panel Instance rather than the EditorPanel field.
        PvpEditorPanel.Instance.ShowDragObjectUi(this, eventData, data);
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log(name + " OnDrop:" + eventData.pointerDrag.name);
        if (IsEditMode == false)
        {
            return;
        }
        // Dropping a map object back onto a palette entry removes it from its slot, the same as
        // dropping it onto the container.
        EditorPanel.ProcessMapSlotRemove(eventData);
    }
}
