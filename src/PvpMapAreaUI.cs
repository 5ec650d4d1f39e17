/*
 * Drives the grid of map slot views. Refresh fixes the grid's row count from level table data,
 * gives each slot a column and row place, and empties it. It then fills slots from the map's
 * object list and redraws the separate castle slot. Later changes come in through
 * RefreshPvpObjects and OnReplaceObjectReuslt, which find slots either by place or by the object
 * they hold. OnCanvasResorted copies a canvas's layer and sorting onto child sprite and skinned
 * mesh renderers.
 */
using System.Collections.Generic;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using Pvp;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class PvpMapAreaUI : MonoBehaviour
{
    public PvpEditorPanel EditorPanel;
    public Canvas ParentCanvas;
    public GridLayoutGroup SlotGridLyaoutGroup;
    public PvpMapSlotUI SlotPrefab;
    public PvpMapSlotUI CastleSlot;
    public Image BgPlaceable;

    /// <summary>
    /// Created lazily by SlotUis, so callers never see null; Refresh replaces the whole list.
    /// </summary>
    private List<PvpMapSlotUI> _slotUis;

    private PvpEditorManager _pvpEditorManager;

    public List<PvpMapSlotUI> SlotUis
    {
        get { return _slotUis ?? (_slotUis = new List<PvpMapSlotUI>()); }
        set { _slotUis = value; }
    }

    /// <summary>
    /// Fetched from GameManager on first use and cached after that.
    /// </summary>
    public PvpEditorManager PvpEditorManager
    {
        get
        {
            return _pvpEditorManager ??
                   (_pvpEditorManager = GameManager.GetFramework<PvpEditorManager>());
        }
    }

    private void Start()
    {
    }

    public void OnCanvasResorted(Canvas inCanvas)
    {
        ParentCanvas = inCanvas;
        // These renderers are not ordered by canvas sorting, so each one gets the canvas's layer,
        // sorting layer and order. The true argument includes inactive children.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
        foreach (var spriteRenderer in spriteRenderers)
        {
            spriteRenderer.gameObject.layer = inCanvas.gameObject.layer;
            spriteRenderer.sortingLayerName = inCanvas.sortingLayerName;
            spriteRenderer.sortingOrder = inCanvas.sortingOrder;
        }

        SkinnedMeshRenderer[] skinnedMeshRenderers =
            GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (var skinnedMeshRenderer in skinnedMeshRenderers)
        {
            skinnedMeshRenderer.gameObject.layer = inCanvas.gameObject.layer;
            skinnedMeshRenderer.sortingLayerName = inCanvas.sortingLayerName;
            skinnedMeshRenderer.sortingOrder = inCanvas.sortingOrder;
        }
    }

    /// <summary>
    /// For each changed object: if it is placed in this level, redraw the slot at its place;
    /// otherwise clear every slot that still holds the same object. A place with no matching slot
    /// is skipped.
    /// </summary>
    public void OnReplaceObjectReuslt(List<PvpObjectData> inDatas)
    {
        var levelData = PvpEditorManager.PvpLevelTableData;
        foreach (var data in inDatas)
        {
            if (data.IsPlaced(levelData))
            {
                var ui = GetSlotUi(data.Place);
                if (ui != null)
                {
                    ui.Refresh(data, ParentCanvas);
                }
            }
            else
            {
                var uis = GetSlotUis(data);
                foreach (var slotUi in uis)
                {
                    slotUi.Refresh(null, ParentCanvas);
                }
            }
        }
    }

    public void Refresh(PvpLevelTableData inLevelData, PlayerPvpData inPvpData)
    {
        SlotGridLyaoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
        // The row count is fixed at Row, so the grid lays out Col columns.
        SlotGridLyaoutGroup.constraintCount = inLevelData.Row;

        var total = inLevelData.Col * inLevelData.Row;
        // The slot list comes from this call with total = Col * Row. Each slot's place below is
        // derived from its position in this list.
        SlotUis = SlotGridLyaoutGroup.gameObject.GetComponentsInChildren(SlotPrefab, total);
        for (var index = 0; index < SlotUis.Count; index++)
        {
            var ui = SlotUis[index];
            ui.EditorPanel = EditorPanel;
            // The index is split by Row: with Row 4, index 9 gives X 2 and Y 1. X is the column
            // and Y the row, matching GetSlotUi(inCol, inRow).
            ui.Place = new PvpObjectPlace(index/inLevelData.Row, index%inLevelData.Row);
            ui.name = "PvpMapSlotUI(" + ui.Place.X + "," + ui.Place.Y + ")";
            // Every slot is emptied before RefreshPlaced, so nothing from a previous map remains.
            ui.Data = null;
            ui.ObjectUI.Clear();
            ui.Selected = false;
        }

        // The background gets the grid's extent divided by its own scale, so once scaled it spans
        // exactly Col by Row cells.
        var size = new Vector2(
            SlotGridLyaoutGroup.cellSize.x*inLevelData.Col/BgPlaceable.transform.localScale.x,
            SlotGridLyaoutGroup.cellSize.y*inLevelData.Row/BgPlaceable.transform.localScale.y);

        BgPlaceable.rectTransform.SetSize(size);

        RefreshPlaced(inLevelData, inPvpData);

        CastleSlot.Selected = false;
        // The castle lives in its own slot outside the grid and is redrawn from MainCastleData.
        CastleSlot.Refresh(inPvpData.MapData.MainCastleData, ParentCanvas);
    }

    private void RefreshPlaced(PvpLevelTableData inLevelData, PlayerPvpData inPvpData)
    {
        RefreshPvpObjects(inLevelData, inPvpData.MapData.AllObjects.Datas);
    }

    public void RefreshPvpObjects(PvpLevelTableData inLevelData, List<PvpObjectData> inNewObjects)
    {
        foreach (var pvpObjectData in inNewObjects)
        {
            // Unplaced objects are simply skipped here. Unlike OnReplaceObjectReuslt, this method
            // does not clear slots those objects once held.
            if (pvpObjectData.IsPlaced(inLevelData))
            {
                var ui = GetSlotUi(pvpObjectData.Place);
                if(ui == null)
                    continue;
                ui.Refresh(pvpObjectData, ParentCanvas);
            }
        }
    }

    public PvpMapSlotUI GetSlotUi(int inCol, int inRow)
    {
        return SlotUis.Find(x => x.Place.IsEqual(inCol, inRow));
    }
    public PvpMapSlotUI GetSlotUi(PvpObjectPlace inPlace)
    {
        return inPlace == null? null: GetSlotUi(inPlace.X, inPlace.Y);
    }
    public List<PvpMapSlotUI> GetSlotUis(PvpObjectData inObjectData)
    {
        // Slots are matched with IsSameObject, so one object can return more than one slot.
        return SlotUis.FindAll(x => x.Data != null && x.Data.IsSameObject(inObjectData));
    }

    /// <summary>
    /// Both searches follow list order and return null when nothing matches.
    /// </summary>
    public PvpMapSlotUI FindFirstNotEmptyUI()
    {
        return SlotUis.Find(x => x.IsPlaced);
    }
    public PvpMapSlotUI FindFirstFreeSlot()
    {
        return SlotUis.Find(x => !x.IsPlaced);
    }

    public void SetSlotsEnable(bool inOnOff)
    {
        foreach (var slot in SlotUis)
        {
            // Enable gates this slot's drag and drop handlers.
            slot.Enable = inOnOff;
        }
    }
}
