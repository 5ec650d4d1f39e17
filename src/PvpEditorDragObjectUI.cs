/*
 * A floating copy of a PvP object that follows the pointer while it is dragged in the editor.
 * Beginning a drag raises OnBeginDragEvent and stops the copy from blocking raycasts, so the
 * target under the pointer can take the drop. Each drag step moves the copy to the pointer's world
 * position while keeping its starting local z. Ending the drag raises OnEndDragEvent, restores
 * raycast blocking, hides the copy and tells the drag source that the drag is over.
 */
using UnityEngine;
using UnityEngine.EventSystems;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDragObjectUI : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public delegate void CustomDragEvent();
    public event CustomDragEvent OnBeginDragEvent;
    public event CustomDragEvent OnEndDragEvent;

    public PvpEditorPanel OwnerPanel;
    public Pvp.IPvpEditorDragFrom DragFrom;
    public Pvp.PvpObjectData Data;
    public PvpObjectUI ObjectUI;

    private float _localZ;
    private CanvasGroup _canvasGroup;

    void Awake()
    {
        // Local z is captured once, so drag moves, which set the world position, never change the
        // copy's depth.
        _localZ = this.transform.localPosition.z;
    }

    //------------------------------------------------------------
    public CanvasGroup CanvasGroup
    {
        get
        {
            // The CanvasGroup is found or added on first use and then cached.
            if (_canvasGroup != null)
                return _canvasGroup;

            // check if component is already there
            _canvasGroup = this.gameObject.GetComponent<CanvasGroup>();
            if (_canvasGroup != null)
                return _canvasGroup;

            // add component if not exist
            _canvasGroup = this.gameObject.AddComponent<CanvasGroup>();
            return _canvasGroup;
        }
    }


    //------------------------------------------------------------
    public void Refresh(Pvp.PvpObjectData inData)
    {
        this.Data = inData;
        // The object is drawn against the owner panel's LeftCanvas.
        ObjectUI.Refresh(OwnerPanel.LeftCanvas, Data);
    }

    //------------------------------------------------------------
    // Interface
    //------------------------------------------------------------
    public void OnBeginDrag(PointerEventData eventData)
    {
        Debug.Log("DragObjectUI OnBeginDrag :" + eventData.position);

        // fire event
        if (OnBeginDragEvent != null)
        {
            OnBeginDragEvent();
        }

        // Otherwise the copy under the pointer would catch the raycast instead of the drop target.
        this.CanvasGroup.blocksRaycasts = false;
    }

    //------------------------------------------------------------
    public void OnDrag(PointerEventData eventData)
    {
        // Camera.main converts the pointer position, which has z 0, so the depth is set back from
        // _localZ below.
        Vector3 screenPoint = Camera.main.ScreenToWorldPoint(eventData.position);

        this.transform.position = screenPoint;
        Vector3 pos = this.transform.localPosition;
        pos.z = this._localZ;
        this.transform.localPosition = pos;
    }

    //------------------------------------------------------------
    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("PvpEditorDragObjectUI OnEndDrag :" + eventData.position);

        // fire event
        if (OnEndDragEvent != null)
        {
            OnEndDragEvent();
        }

        // drop success has not been called , but this is always called. 
        // so we hide UI first, when send a dendDrag , the refresh will enable this UI .
        this.CanvasGroup.blocksRaycasts = true;
        this.gameObject.SetActive(false);

        // DragFrom may be null. When it is set, the source, for example a placed editor object, is
        // told to restore itself.
        if (DragFrom != null)
            DragFrom.OnEndDrag();
    }
}
