/*
 * One cell of the PvP map grid. It shows the object placed there and, in edit mode, acts as both
 * drag source and drop target. A drop from another slot is a swap; a drop from any other source is
 * a drag-in. A drop is refused when it targets the castle, when it would replace a container from
 * outside the grid, or when it would exceed the role limit. The drag source learns the outcome
 * through OnDragDropResult before the editor panel applies the change.
 */
using Pvp;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PvpMapSlotUI : MonoBehaviour, IBeginDragHandler, IDropHandler, IPvpEditorDragFrom
{
    public PvpEditorPanel EditorPanel;
    public PvpObjectUI ObjectUI;
    public PvpObjectData Data;
    public PvpObjectPlace Place;

    public Image SelectedImage;
    public Image Bg;

    public bool Enable = true;

    public bool IsEditMode
    {
        // Edit mode simply means an EditorPanel is assigned.
        get { return EditorPanel != null; }
    }

    public bool IsPlaced
    {
        get { return Data != null; }
    }

    public bool Selected
    {
        get { return SelectedImage.enabled; }
        set { SelectedImage.enabled = value; }
    }

    public void Refresh(PvpObjectData inData, Canvas inPanelCanvas)
    {
        // A role slot that is refreshed with the same object returns early and keeps its current
        // view.
        if (Data != null && Data.Type == EPvpObjectType.Role && Data.IsSameObject(inData))
        {
            Debug.Log(name + " Refresh by pass same data");
            return;
        }
        Data = inData;
        if (Data != null)
        {
            // The object's place is set to this slot's place, so the data records wherever this
            // view shows it.
            if (Data.Place == null)
            {
                Data.Place = new PvpObjectPlace(Place);
            }
            else
            {
                Data.Place.SetPlace(Place);
            }
            ObjectUI.gameObject.SetActive(true);
            ObjectUI.Refresh(inPanelCanvas, Data);
        }
        else
        {
            ObjectUI.Clear();
            ObjectUI.gameObject.SetActive(false);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsEditMode || !Enable)
            return;
        if (Data == null)
            return;
        // The slot's object and selection frame hide while the editor panel shows the floating
        // drag view.
        PvpEditorPanel.Instance.ShowDragObjectUi(this, eventData, Data);
        ObjectUI.gameObject.SetActive(false);
        SelectedImage.gameObject.SetActive(false);
    }

    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log(name + " OnDrop:" + eventData.pointerDrag.name);
        if (!IsEditMode || !Enable)
            return;
        if (eventData.pointerDrag == null)
            return;

        var dragObjectUi = eventData.pointerDrag.GetComponent<PvpEditorDragObjectUI>();

        if (dragObjectUi == null)
        {
            Debug.Log("DragObject is null");
            return;
        }

        if (dragObjectUi.DragFrom == null)
        {
            Debug.Log("DragFrom is null");
            return;
        }

        if (dragObjectUi.DragFrom == this)
        {
            Debug.Log("same PvpMapSlot return");
            return;
        }

        // Nothing can be dropped onto the castle.
        if (Data != null && Data.Type == EPvpObjectType.MainCastle)
            return;

        // Only a drag from another map slot counts as a swap; anything else brings an object in.
        bool isSwap = dragObjectUi.DragFrom is PvpMapSlotUI;

        // For a drag from outside the grid, an occupied container slot refuses the drop, and the
        // source is told it failed.
        if (!isSwap && Data != null)
        {
            if (Data.Type == EPvpObjectType.ElementContainer
                || Data.Type == EPvpObjectType.SeedContainer)
            {
                Debug.Log("Can't replace with container");
                dragObjectUi.DragFrom.OnDragDropResult(false, null);
                dragObjectUi.DragFrom = null;
                return;
            }
        }

        if (!isSwap)
        {
            // When roles are at the cap, a new role may only go onto a slot that already holds a
            // role, which replaces one role with another.
            if (dragObjectUi.Data != null && dragObjectUi.Data.Type == EPvpObjectType.Role)
            {
                if (EditorPanel.PvpEditorManager.IsRolePlacedFull)
                {
                    if (Data == null || (Data != null && Data.Type != EPvpObjectType.Role))
                    {
                        Debug.Log("Role count reach maxman");
                        dragObjectUi.DragFrom.OnDragDropResult(false, null);
                        dragObjectUi.DragFrom = null;
                        return;
                    }
                }
            }
        }

        // The source is told of success, along with this slot's current object, before DragFrom is
        // cleared. The reference is kept in from so the swap can still use it.
        dragObjectUi.DragFrom.OnDragDropResult(true, Data);
        var from = dragObjectUi.DragFrom;
        dragObjectUi.DragFrom = null;

        if (isSwap)
        {
            var other = from as PvpMapSlotUI;
            EditorPanel.ProcessMapSlotSwap(other, this);
        }
        else
        {
            EditorPanel.ProcessMapSlotDragIn(dragObjectUi.Data, this);
        }
    }

    public void OnDragDropResult(bool inSuccess, PvpObjectData inSwapData)
    {
        if (!IsEditMode || !Enable)
            return;
        // On success the source keeps its object hidden; on failure it shows the object again.
        ObjectUI.gameObject.SetActive(!inSuccess);
        SelectedImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// Unlike OnDragDropResult, this always shows the object and selection frame again.
    /// </summary>
    public void OnEndDrag()
    {
        if (!IsEditMode || !Enable)
            return;

        ObjectUI.gameObject.SetActive(true);
        SelectedImage.gameObject.SetActive(true);
    }

}
