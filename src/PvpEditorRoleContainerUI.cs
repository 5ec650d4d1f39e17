/*
 * Builds the role page of the editor's containers. It creates one icon per role in the role
 * manager and reuses the grid's children through the prefab and count helper. Each icon gets a
 * PvpEditorObjectUI carrying that role's placement data, and icons for roles already on the map
 * are hidden. RefreshOnDrop shows an icon again when its object leaves the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pvp;

public class PvpEditorRoleContainerUI : PvpEditorContainerUI
{
    public RoleIconUI RoleIconUIPrefab;

    public UnityEngine.UI.ScrollRect RoleScrollRect;

    public UnityEngine.UI.GridLayoutGroup RoleGridLayoutGroup;

    public List<RoleIconUI> RoleIconUis;

    public override void Refresh()
    {
        var table = this.PvpEditorManager.PvpLevelTableData;
        List<RoleUIData> list = new List<RoleUIData>();

        foreach (var item in this.RoleManager.RoleList)
        {
            list.Add(new RoleUIData() { TableData = item.RoleTableData, Role = item });
        }

        this._editorObjectUIs.Clear();
        this.RoleIconUis = SyreVik.UUI.GameObjectExtensions.GetComponentsInChildren<RoleIconUI>(RoleGridLayoutGroup.gameObject, RoleIconUIPrefab, list.Count);

        for (int i = 0; i < list.Count; i++)
        {
            // When fewer icons exist than roles, the extra roles get no icon.
            if (i >= RoleIconUis.Count)
            {
                continue;
            }

            var data = list[i];
            var roleUi = RoleIconUis[i];
            roleUi.Refresh(data);
            // The component is added on the first refresh and reused on later ones.
            var editorUi = roleUi.GetComponent<PvpEditorObjectUI>() ?? roleUi.gameObject.AddComponent<PvpEditorObjectUI>();
            editorUi.EditorPanel = this.EditorPanel;
            editorUi.Data = PvpEditorManager.PlacedObjects.GetOrCreateRoleData(data.Role.Type);
            editorUi.gameObject.SetActive(!editorUi.Data.IsPlaced(table));

            this._editorObjectUIs.Add(editorUi);
        }
    }

    public override void RefreshOnDrop(PvpObjectData inData)
    {
        // Matched by Id; an object with no icon on this page is ignored.
        PvpEditorObjectUI containerUi = _editorObjectUIs.Find(x => x.Data.Id == inData.Id);

        if (containerUi != null)
        {
            containerUi.gameObject.SetActive(true);
        }
    }
}
