/*
 * Lists the player's heroes as RoleIconUI entries, sorted, and remembers one chosen hero in
 * _currentRole. A click either goes to inSelectCallback in select mode or opens RoleDetailPanel.
 * The detail panel's callbacks move the selection here and rebuild the list. Level-up results and
 * detail updates both pass through OnRoleUpdated, which refreshes the list and then notifies
 * OnRoleUpdateCallback. Tutorial events are sent whenever the panel is shown or hidden.
 */
using System;
using System.Collections.Generic;
using Role;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 角色列表：擁有的角色，選一個角色後交給 inSelectCallback(選角模式)，或開啟角色詳細(RoleDetailPanel)
public class RolePanel : BaseUiPanel
{
    public RoleIconUI RoleIconUIPrefab;
    public LayoutGroup ListContainer;

    // 選角模式(Refresh(true))時，選到的角色交給這裡
    public Action<RoleIconUI> inSelectCallback;
    public Action OnRoleUpdateCallback;

    private List<RoleIconUI> _roleIconUIs = new List<RoleIconUI>();
    private RoleInfo _currentRole;

    void Awake()
    {
        // The template entry stays hidden, so it is never shown as a hero.
        RoleIconUIPrefab.gameObject.SetActive(false);
    }

    void OnEnable()
    {
        GameManager.Instance.SendMessage("EventTutorialRolePanelShow");
    }

    void OnDisable()
    {
        GameManager.Instance.SendMessage("EventTutorialRolePanelHide");
    }

    public void Refresh(bool inIsSelectMode)
    {
        // Clearing the callback keeps later refreshes, which pass inSelectCallback != null, in
        // list mode.
        if (!inIsSelectMode)
        {
            inSelectCallback = null;
        }

        List<RoleInfo> roles = GameManager.GetFramework<RoleManager>().RoleList;
        // Sorted with RoleInfo's own ordering before the icons are matched to roles by index.
        roles.Sort();
        _roleIconUIs = ListContainer.gameObject.GetComponentsInChildren<RoleIconUI>(RoleIconUIPrefab, roles.Count);
        for (int i = 0; i < _roleIconUIs.Count; i++)
        {
            RoleIconUI iconUI = _roleIconUIs[i];
            iconUI.Index = i;
            iconUI.name = "RoleIconUI_" + roles[i].Type;
            iconUI.Role = roles[i];
            // Keeps the highlight on the hero last chosen through SelectRole across rebuilds.
            iconUI.Selected = roles[i] == _currentRole;
            iconUI.OnRoleIconUISelect = OnRoleSelect;
        }
    }

    // 選取角色(不開啟詳細)
    public void SelectRole(string inRoleType)
    {
        foreach (RoleIconUI iconUI in _roleIconUIs)
        {
            // If no icon matches the type, every icon is deselected and _currentRole keeps its
            // previous value.
            iconUI.Selected = iconUI.Role.Type == inRoleType;
            if (iconUI.Selected)
            {
                _currentRole = iconUI.Role;
            }
        }
    }

    public void ShowCurrentRoleDetail()
    {
        if (_currentRole == null)
        {
            return;
        }

        RoleDetailPanel panel = CanvasControl.Instance.ShowPanel<RoleDetailPanel>(RoleDetailPanel.Name);
        panel.RoleInfo = _currentRole;
        panel.OnRoleUpdateCallback = OnRoleUpdated;
        // Switching heroes inside the detail panel moves the selection here too.
        panel.OnRoleChangeCb = (inRole) => SelectRole(inRole.Type);
        // Closing the detail panel rebuilds the list in whichever mode is current.
        panel.OnPanelCloseCb = (inRole) => Refresh(inSelectCallback != null);
    }

    public void OnRoleSelect(RoleIconUI inRoleIconUI)
    {
        UISound.Button();
        SelectRole(inRoleIconUI.Role.Type);
        // In select mode the chosen icon is handed over and the detail panel is not opened.
        if (inSelectCallback != null)
        {
            inSelectCallback(inRoleIconUI);
            return;
        }
        ShowCurrentRoleDetail();
    }

    // 角色圖示上的升級按鈕
    public void OnRoleLevelUpClicked(RoleIconUI inRoleIconUI)
    {
        UISound.Button();
        // The result is not checked, so the list is refreshed after every reply.
        GameManager.GetFramework<RoleManager>().RoleLevelUp(inRoleIconUI.Role, (inResult, inResponse) => OnRoleUpdated());
    }

    void OnRoleUpdated()
    {
        Refresh(inSelectCallback != null);
        if (OnRoleUpdateCallback != null)
        {
            OnRoleUpdateCallback();
        }
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
