/*
 * Fills a list of team slots from a role list by position. Slots beyond the end of the list get
 * null and show as empty. It also forwards panel reordering to every slot.
 */
using System.Collections.Generic;
using SyreVik.UUI;
using UnityEngine;

public class TeamUI : MonoBehaviour
{
	public List<TeamPlaceUI> TeamPlaces;

    public void Refresh(List<Role.RoleInfo> inRoleUiList, BaseUiPanel inPanel)
    {
        for (var i = 0; i < this.TeamPlaces.Count; i++)
        {
            var place = this.TeamPlaces[i];

            if (place == null)
            {
                continue;
            }


            // With three roles and five slots, the slots at indices 3 and 4 receive null and are
            // cleared.
            Role.RoleInfo info = inRoleUiList.Count > i ? inRoleUiList[i] : null;
            place.Refresh(info, inPanel);

            //Editorial修正為不顯示角色主動技只顯示建議夥伴技能
            if(inPanel.name.Equals("EditorialTeamPanel(Clone)"))
            {
                // Runs after place.Refresh, which would otherwise show the icon again for any slot
                // holding a role; the check matches the instantiated object's name exactly.
                place.SkillImage.gameObject.SetActive(false);
            }
        }
    }
    
    /// <summary>
    /// 在PANEL重排序後需要做調整
    /// </summary>
    /// <param name="inPanel"></param>
    public void AfterPanelResorted(BaseUiPanel inPanel)
    {
        // Each slot reapplies the panel canvas's layer and sorting to its model.
        foreach (var place in this.TeamPlaces)
        {
            // 通知節點需要重排序
            place.AfterPanelResorted(inPanel);
        }
    }
}
