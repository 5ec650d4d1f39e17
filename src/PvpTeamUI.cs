/*
 * Shows one role icon per non-null role in the given list, filling each icon with the role and its
 * table row.
 */
using System.Collections.Generic;
using Role;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// The portraits of a PvP team.
public class PvpTeamUI : MonoBehaviour
{
    public RoleIconUI RoleIconPrefab;
    public LayoutGroup TeamLayoutGroup;

    public void Refresh(List<RoleInfo> inRoles)
    {
        // A null list counts as empty and null entries are dropped, so the loop never reads a null
        // role.
        List<RoleInfo> roles = inRoles == null ? new List<RoleInfo>() : inRoles.FindAll(x => x != null);
        List<RoleIconUI> icons = TeamLayoutGroup.gameObject.GetComponentsInChildren(RoleIconPrefab, roles.Count);
        for (int i = 0; i < icons.Count; i++)
        {
            icons[i].Refresh(new RoleUIData() { TableData = roles[i].RoleTableData, Role = roles[i] });
        }
    }
}
