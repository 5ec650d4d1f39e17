/*
 * A PvP object placed in the editor that can be dragged out and that accepts drops. With no
 * EditorPanel, or with Enable false, every drag and drop callback returns early. Starting a drag
 * hands this object to the panel singleton, which shows the floating copy, and then hides this
 * object. A successful drop keeps it hidden, while a failed drop or the end of the drag shows it
 * again. A drop onto it is passed to the panel's map-slot removal.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Pvp;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorObjectUI : MonoBehaviour, IBeginDragHandler, IDropHandler, IPvpEditorDragFrom
{
    public PvpObjectData Data;
    public PvpEditorPanel EditorPanel;
    public bool Enable = true;

    //------------------------------------------------------------
    public bool IsEditMode
    {
        get { return EditorPanel != null; }
    }

    //------------------------------------------------------------
    // Interface
    //------------------------------------------------------------
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsEditMode || !this.Enable)
            return;

        // This call goes through PvpEditorPanel.Instance rather than the EditorPanel field.
        PvpEditorPanel.Instance.ShowDragObjectUi(this, eventData, this.Data);
        this.gameObject.SetActive(false);
    }

    //------------------------------------------------------------
    public void OnDragDropResult(bool inSuccess, PvpObjectData inSwapData)
    {
        if (!IsEditMode || !this.Enable)
            return;

        Debug.Log("PvpEditorObjectUI OnDragDropResult:" + inSuccess);
        // On success the object has moved, so it stays hidden; on failure it reappears.
        this.gameObject.SetActive(!inSuccess);
    }

    //------------------------------------------------------------
    public void OnEndDrag()
    {
        if (!IsEditMode || !this.Enable)
            return;

        this.gameObject.SetActive(true);
    }

    //------------------------------------------------------------
    public void OnDrop(PointerEventData eventData)
    {
        Debug.Log(name + " OnDrop:" + eventData.pointerDrag.name);

        if (!IsEditMode || !this.Enable)
            return;

        EditorPanel.ProcessMapSlotRemove(eventData);
    }
}
