/*
 * Base class for editor panels that hold a set of draggable object UIs and accept drops back from
 * the map. A drop is handed to the editor panel's map-slot removal only while an EditorPanel is
 * assigned. Subclasses fill _editorObjectUIs in Refresh and may recount in RefreshOnDrop. Both
 * managers are fetched from GameManager on first use and cached.
 */
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Pvp;
using Quest;
using Role;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//有放置道具的格子
public abstract class PvpEditorContainerUI : MonoBehaviour, IEventSystemHandler, IDropHandler
{
    public PvpEditorPanel EditorPanel;

    protected List<PvpEditorObjectUI> _editorObjectUIs = new List<PvpEditorObjectUI>();
    private PvpEditorManager _pvpEditorManager;
    private Role.RoleManager _roleManager;

    public bool IsEditMode
    {
        // Edit mode depends only on whether an EditorPanel is assigned.
        get { return EditorPanel != null; }
    }

    public PvpEditorManager PvpEditorManager
    {
        get { return _pvpEditorManager ?? (_pvpEditorManager = GameManager.GetFramework<PvpEditorManager>()); }
    }

    public Role.RoleManager RoleManager
    {
        get { return _roleManager ?? (_roleManager = GameManager.GetFramework<Role.RoleManager>()); }
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Logged before the mode check, so drops are logged even outside edit mode.
        Debug.Log(name + " OnDrop:" + eventData.pointerDrag.name);
        if (IsEditMode == false)
        {
            return;
        }
        EditorPanel.ProcessMapSlotRemove(eventData);
    }

    public abstract void Refresh();

    public virtual void RefreshOnDrop(PvpObjectData inData)
    {
    }

    public PvpEditorObjectUI GetFirstElement()
    {
        if (_editorObjectUIs != null && _editorObjectUIs.Count > 0)
        {
            // Returns the first UI whose own GameObject is active, or null when every one is
            // hidden.
            return _editorObjectUIs.Find(x => x.gameObject.activeSelf);
        }
        return null;
    }

    public void SetPvpEditorObjectUIEnable(bool inOnOff)
    {
        foreach (var obj in _editorObjectUIs)
        {
            // Applies to every object UI, including inactive ones.
            obj.Enable = inOnOff;
        }
    }
}
