/*
 * Shows a hero tip by copying the name plate data from the given RoleUI. RoleInfo must be set
 * before Refresh is called.
 */
using Role;
using SyreVik.UUI;

// 編隊時長按角色顯示的角色資訊
public class RoleTipPanel : BaseUiPanel
{
    public RoleUI RoleUI;
    public RoleInfoUI RoleInfoUI;

    public RoleInfo RoleInfo;

    public void Refresh(RoleUI inRoleUi)
    {
        RoleUI.Refresh(inRoleUi.UIData);
        RoleInfoUI.Refresh(RoleInfo);
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
