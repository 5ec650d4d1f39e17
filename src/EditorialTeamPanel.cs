/*
 * Lets the player edit a team of up to four roles for one selection mode. Refresh loads the mode's
 * team number, role ids and role infos from RoleManager into private fields. It then builds a
 * RoleUIData per role, sorts the list and binds it to icons found under ListContainer. Taps,
 * sorting, clearing and team switches change only those fields and redraw the icons, TeamUi, the
 * leader detail view and the stamina total. Save writes them back only when _dirityFlag is set.
 */
using System.Collections.Generic;
using System.Collections;
using Game;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;
using Role;
using UnityEngine;
using UnityEngine.UI;

class EditorialTeamPanel : BaseUiPanel
{
    public static string Name = "UIPrefabs/EditorialTeamPanel";

    public RoleIconUI RoleIconUiPrefab;
    public TeamUI TeamUi;
    public RoleUI RoleUi;

    public LayoutGroup ListContainer;

    public ScrollRect RoleScrollRect;
    public Animator RoleBgAnimator;
    
    public Text SortText;

    public Text TotalStaminaLabel;

    public GroupButton GroupButton;

    public List<RoleIconUI> AllRoleIconUis = new List<RoleIconUI>();
    public List<RoleUIData> AllRoleUiDatas = new List<RoleUIData>();

    public System.Action<RoleIconUI> inSelectCallback;

    /// <summary>
    /// Cycles 0 to 4 over RoleUIData.ESortType; Refresh does not reset it, so the last sort order
    /// is kept between openings.
    /// </summary>
    private int _sortIndex = 0;
    /// <summary>
    /// While true, a null _roleInfo does not start the background animation; it is cleared by the
    /// first RefreshRoleBg call that reaches the detail view.
    /// </summary>
    private bool _enter = false;
    private RoleInfo _roleInfo;

    /// <summary>
    /// Team being edited: its number, role type ids with the leader at index 0, and the matching
    /// role infos; Load fills all three, Save writes back the first two.
    /// </summary>
    private int _tempTeamNum;
    private List<string> _tempRoleList;
    private List<RoleInfo> _tempRoleInfoList;
    private ERoleSelectMode _mode;

    /// <summary>
    /// Set by add, remove and clear; reset by Load.
    /// </summary>
    private bool _dirityFlag = false;

    private RoleManager _roleManager;

    public RoleManager RoleManager
    {
        get
        {
            return _roleManager ?? (_roleManager = GameManager.GetFramework<RoleManager>());
        }
    }

    public void Refresh(ERoleSelectMode inMode, bool inExcludeUnSummoned = false)
    {
        _mode = inMode;

        Load();

        // Until the tutorial is finished the freshly loaded team is emptied, so the panel opens
        // with no roles chosen.
        if (!GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
        {
            _tempRoleList.Clear();
            _tempRoleInfoList.Clear();
        }

        _enter = true;
        // Seeding with the leader makes the first RefreshRoleBg see the same role and skip the
        // animation.
        if (_tempRoleInfoList.Count > 0)
        {
            _roleInfo = _tempRoleInfoList[0];
        }
        
        RoleBgAnimator.gameObject.SetActive(false);
        SortText.text = RoleUIData.GetSortLocalizeString(RoleUIData.ESortType.Summoned);
        CreateAllRoleUiData(inExcludeUnSummoned);
        // Sorting binds the icons that DisplayData then marks, so this order must hold.
        RefreshSortRole(_sortIndex);
        DisplayData();
        GroupButton.SelectIndex = _tempTeamNum;
        GroupButton.SetButtonSelected(GroupButton.SelectIndex);
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialEditRolePanel");

        RoleScrollRect.horizontalNormalizedPosition = 0f;
    }
    /// <summary>
    /// Sorts the list returned by RoleManager.RoleList. Each entry pairs table data with the role
    /// from GetRole, which may be null; null entries are dropped only when inExcludeUnSummoned is
    /// true.
    /// </summary>
    public void CreateAllRoleUiData(bool inExcludeUnSummoned = false)
    {
        AllRoleUiDatas.Clear();
        List<RoleInfo> roleInfos = RoleManager.RoleList;
        roleInfos.Sort();
        foreach (RoleInfo roleInfo in roleInfos)
        {

            RoleInfo theRoleInfo = RoleManager.GetRole(roleInfo.Type);
            if (theRoleInfo == null && inExcludeUnSummoned)
            {
                continue;
            }
            AllRoleUiDatas.Add(new RoleUIData
            {
                TableData = roleInfo.RoleTableData,
                Role = theRoleInfo,
            });
        }
    }

    private void RefreshSortRole(int inSortIndex)
    {
        // Summoned uses RoleUIData's default ordering; an index outside the five cases keeps the
        // current order but still rebinds the icons.
        RoleUIData.ESortType theType = (RoleUIData.ESortType)inSortIndex;
        switch (theType)
        {
            case RoleUIData.ESortType.Summoned:
                AllRoleUiDatas.Sort();
                break;
            case RoleUIData.ESortType.Level:
                AllRoleUiDatas.Sort(RoleUIData.SortByLevel());
                break;
            case RoleUIData.ESortType.Rarity:
                AllRoleUiDatas.Sort(RoleUIData.SortByRarity());
                break;
            case RoleUIData.ESortType.Rank:
                AllRoleUiDatas.Sort(RoleUIData.SortByRank());
                break;
            case RoleUIData.ESortType.AttribType:
                AllRoleUiDatas.Sort(RoleUIData.SortByAttribType());
                break;
        }
        CreateAllRoleIconUis();
    }

    /// <summary>
    /// Icon i shows entry i and stores i as its Index. Entries beyond the icons the container
    /// yields get no icon, leaving AllRoleIconUis shorter than AllRoleUiDatas.
    /// </summary>
    void CreateAllRoleIconUis()
    {
        AllRoleIconUis.Clear();
        var iconUis = ListContainer.gameObject.GetComponentsInChildren(RoleIconUiPrefab, AllRoleUiDatas.Count);
        for (int i = 0; i < AllRoleUiDatas.Count; i++)
        {
            if (i >= iconUis.Count)
            {
                continue;
            }
            RoleUIData roleUiData = AllRoleUiDatas[i];
            RoleIconUI roleIconUi = iconUis[i];
            roleIconUi.Refresh(roleUiData);
            roleIconUi.Index = i;
            AllRoleIconUis.Add(roleIconUi);

        }
    }
    /// <summary>
    /// When the shown role differs in ElementType, or _roleInfo is null after the entry pass, only
    /// the role is recorded and ProcessPlayAnimator calls back 0.15 s later with the leader. That
    /// call matches _roleInfo, so it refreshes RoleUi from the leader's RoleUIData.
    /// </summary>
    void RefreshRoleBg(RoleInfo inRoleInfo)
    {
        if ((_roleInfo != null && _roleInfo != inRoleInfo && _roleInfo.ElementType != inRoleInfo.ElementType)
            || (!_enter && _roleInfo == null))
        {
            _roleInfo = inRoleInfo;
            StartCoroutine(ProcessPlayAnimator(RoleBgAnimator));
            return;
        }
        foreach (var roleUiData in AllRoleUiDatas)
        {
            if (roleUiData.Role == inRoleInfo)
            {
                RoleUi.Refresh(roleUiData);
            }
        }
        if (_tempRoleInfoList.Count > 0)
        {
            _roleInfo = _tempRoleInfoList[0];
        }

        _enter = false;
    }

    public void DisplayData()
    {
        
        UpdateRoleIconSelected();
        TotalStaminaLabel.text = "0";
        UpdateTeamInfo();
    }

    /// <summary>
    /// Waits 0.15 s after showing the animator before updating the detail view, and hides the
    /// animator when AnimatorHelper reports the animation done.
    /// </summary>
    public IEnumerator ProcessPlayAnimator(Animator inAnimator)
    {
        RoleBgAnimator.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.15f);


        RefreshRoleBg(_tempRoleInfoList[0]);

        yield return StartCoroutine(AnimatorHelper.WaitAnimationEnd(RoleBgAnimator));
        RoleBgAnimator.gameObject.SetActive(false);
    }



    public RoleIconUI GetUnSelectUIByID(string inID)
    {
        foreach (RoleIconUI roleIconUi in AllRoleIconUis)
        {
            if (roleIconUi.Role.Type == inID)
            {
                return roleIconUi;
            }
        }
        return null;
    }

    /// <summary>
    /// Each member's icon gets the select marker; only the first id's icon gets the leader image,
    /// and an empty team shows none.
    /// </summary>
    void UpdateRoleIconSelected()
    {
        foreach (var roleIconUi in AllRoleIconUis)
        {
            roleIconUi.LeaderImage.gameObject.SetActive(false);
            roleIconUi.SelectObject.gameObject.SetActive(_tempRoleList.Contains(roleIconUi.Role.Type));
            if (_tempRoleList.Count > 0)
            {
                roleIconUi.LeaderImage.gameObject.SetActive(_tempRoleList[0].Equals(roleIconUi.Role.Type));
            }
        }
    }

    protected override void AfterResorted()
    {
        if (TeamUi != null)
            TeamUi.AfterPanelResorted(this);
    }

    /// <summary>
    /// Attributes are reset with the whole team passed in before summing; stamina of 120.6 and 80.7
    /// gives 201.3, shown floored as "201".
    /// </summary>
    void UpdateTeamInfo()
    {
        if (_tempRoleInfoList.Count > 0)
        {
            RefreshRoleBg(_tempRoleInfoList[0]);
        }

        float theTotalStamina = 0;
        foreach (var theRoleInfo in _tempRoleInfoList)
        {
            theRoleInfo.ResetAttrib(true, _tempRoleInfoList);
            theTotalStamina += theRoleInfo.CurrentAttrib.Stamina;
        }
        TeamUi.Refresh(_tempRoleInfoList, this);

        TotalStaminaLabel.text = Mathf.FloorToInt(theTotalStamina).ToString();
    }

    /// <summary>
    /// Saves before switching, because Load overwrites the fields and clears the dirty flag, which
    /// would discard unsaved edits.
    /// </summary>
    public void OnTeamChange(GroupButtonElement inButton)
    {
        Save();
        _tempTeamNum = inButton.Index;
        RoleManager.SetSelectTeam(_tempTeamNum, _mode);
        Load();
        DisplayData();
    }

    public void OnRoleSelect(RoleIconUI inRoleUI)
    {
        OnRoleSelect(inRoleUI, true);
    }
    public void OnRoleSelect(RoleIconUI inRoleUI,bool withSound)
    {
        
        if (!_tempRoleList.Contains(inRoleUI.Role.Type))
        {
            // With four ids listed, a fifth role is refused with a message and nothing changes.
            if (_tempRoleList.Count >= 4)
            {
                UISound.Play("button_cancel");
                MessageBox.ShowMessage(string.Empty, WelviraLocalization.instance.Get("TOO_MANY_ROLE"), () => { });
                return;
            }
            if (withSound)
            {
                if (!inRoleUI.SelectObject.activeSelf)
                {
                    UISound.Play("cursor7");
                }
                inRoleUI.SelectObject.SetActive(true);
                _tempRoleList.Add(inRoleUI.Role.Type);
                _dirityFlag = true;
            }
        }
        else
        {
            if (withSound && inRoleUI.SelectObject.activeSelf)
            {
                UISound.Play("cursor7");
            }
            // Removing the first id makes the next one the leader on redraw.
            inRoleUI.LeaderImage.gameObject.SetActive(false);
            inRoleUI.SelectObject.SetActive(false);
            _tempRoleList.Remove(inRoleUI.Role.Type);
            _dirityFlag = true;
        }
        // Role infos are rebuilt from the edited id list before redrawing.
        _tempRoleInfoList = RoleManager.GetRoleInfos(_tempRoleList);

        UpdateRoleIconSelected();
        UpdateTeamInfo();
    }

    public void OnShowRoleDetail(RoleUI inRoleUi)
    {
        if (inRoleUi == null || inRoleUi.NameText.text == string.Empty)
        {
            return;
        }
        RoleTipPanel thePanel = CanvasControl.Instance.ShowPanel<RoleTipPanel>("UIPrefabs/RoleTipPanel");
        thePanel.RoleInfo = inRoleUi.Role;
        thePanel.Refresh(inRoleUi);
    }

    public void OnSortButtonClicked()
    {
        UISound.Button();

        // From 4 the index reaches 5 and wraps to 0, matching the five sort cases.
        ++_sortIndex;
        if (_sortIndex >= 5)
        {
            _sortIndex = 0;
        }

        SortText.text = RoleUIData.GetSortLocalizeString((RoleUIData.ESortType)_sortIndex);
        RefreshSortRole(_sortIndex);
        DisplayData();

    }

    public void OnClearSelect()
    {
        UISound.Button();

        _tempRoleList.Clear();
        _tempRoleInfoList.Clear();
        _dirityFlag = true;
        // Clearing is written to RoleManager at once, not on confirm.
        Save();
        DisplayData();
    }

    public void OnConfirmClicked()
    {
        UISound.Button();
        Save();
        ClosePanel();
    }

    void Load()
    {
        _tempTeamNum = RoleManager.GetSelectTeam(_mode);
        _tempRoleList = RoleManager.GetSelectTeamRoles(_mode);
        _tempRoleInfoList = RoleManager.GetSelectTeamRoleInfos(_mode);
        _dirityFlag = false;
    }

    void Save()
    {
        if (!_dirityFlag)
        {
            return;

        }
        RoleManager.SetSelectTeam(_tempTeamNum, _mode);
        RoleManager.SetSelectTeamRoles(_tempRoleList, _mode);
    }
}
