/*
 * Shows the outcome of a rank-up. Refresh fetches the hero again by type from RoleManager and
 * shows it on both the name plate and the info view.
 */
using Role;
using SyreVik.Framework;
using SyreVik.UUI;

// 角色升階結果：新的階級與能力
public class RoleRankUpPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/RoleRankUpPanel";

    public RoleUI RoleUI;
    public RoleInfoUI RoleInfoUI;

    public void Refresh(RoleInfo inRole)
    {
        // 顯示本地已更新的角色(含裝備與技能)
        RoleInfo role = GameManager.GetFramework<RoleManager>().GetRole(inRole.Type);
        RoleUI.Refresh(new RoleUIData { Role = role, TableData = role.RoleTableData });
        RoleInfoUI.Refresh(role);
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
