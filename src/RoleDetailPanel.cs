/*
 * Runs the screen that shows one role in detail: its animated model, element and hero icons,
 * skills, equipment slots, and the rank-up and rarity-up controls. Assigning RoleInfo rebuilds all
 * of these, and NextRole and PreRole move that assignment through the player's sorted role list.
 * Skill level-up, rank-up, rarity-up and equipping each send a request through RoleManager or
 * ItemManager. Their reply callbacks refresh the affected parts, update RoleUI and RoleInfoUI, and
 * fire OnRoleUpdateCallback. Equipping takes two steps: a slot click stores the slot and opens
 * ItemAttribPanel, whose equip button then sends the request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SyreVik.UUI;
using Player;
using Role;
using Quest;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Util;
using SmoothMoves;
using SyreVik;
using SyreVik.Localization;
using SyreVik.Framework;

public class RoleDetailPanel : BaseUiPanel
{
    /// <summary>
    /// Path string of the same form this panel passes to ShowPanel when it opens other panels.
    /// </summary>
    public const string Name = "UIPrefabs/RoleDetailPanel";

    public SkillUI SkillUIPrefab;
    public GridLayoutGroup SkillContainer;

    public EquipSlotUI EquipSlotUIPrefab;
    public GameObject RoleContent;
    public GameObject EquipmentRoot;

    public ProgressBarUI RoleFragmentsBar;
    public Button ButtonRarityUp;
    public Button ButtonRankUp;

    public Button InfoButton;
    public Button StoryButton;

    public GameObject RarityUpBright;
    public GameObject RankUpBright;

    public Image ElementImage;
    public Image ElementBgImage;
    public Image HeroTypeImage;

    public RectTransform InfoRectTransform;
    public RectTransform StoryRectTransform;


    /// <summary>
    /// Called by NextRole and PreRole with the newly shown role.
    /// </summary>
    public System.Action<RoleInfo> OnRoleChangeCb;
    /// <summary>
    /// Called once by OnCloseButtonClicked with the role shown at close time, then cleared.
    /// </summary>
    public System.Action<RoleInfo> OnPanelCloseCb;

    /// <summary>
    /// Fired after a skill level-up reply, and after a successful rank-up, rarity-up or equip.
    /// </summary>
    public System.Action OnRoleUpdateCallback;

    public RoleInfoUI RoleInfoUI;

    public RoleUI RoleUI;

    /// <summary>
    /// Start positions of the info and story sections, captured in Awake and restored whenever the
    /// shown role changes.
    /// </summary>
    private Vector3 _infoPos;
    private Vector3 _stotyPos;

    private SmoothMoves.BoneAnimation _currentRoleAnimation;
    /// <summary>
    /// Static, so all instances share it; it is filled on the first background click.
    /// </summary>
    private static List<string> _roleAnimationList;

    private List<EquipSlotUI> _equipSlotUiList = new List<EquipSlotUI>();
    /// <summary>
    /// Builds a new object on each read from the current role, so RoleInfo must be assigned before
    /// it is used.
    /// </summary>
    public RoleUIData RoleUIData { get { return new RoleUIData {Role = _roleInfo, TableData = _roleInfo.RoleTableData}; } }

    /// <summary>
    /// Creates the slot widgets on first access: one per MaxRoleEquipItmes, parented under
    /// EquipmentRoot and wired to the two click handlers.
    /// </summary>
    public List<EquipSlotUI> EquipSlotUiList
    {
        get
        {
            if (_equipSlotUiList.Count != 0)
            {
                return _equipSlotUiList;
            }

            // A failed instantiation is only logged and skipped, so the list can hold fewer slots.
            // Because a non-empty list is returned as is, it is not rebuilt later.
            for (var i = 0; i < RoleInfo.MaxRoleEquipItmes; i++)
            {
                var equipSlotUi = Instantiate(EquipSlotUIPrefab);
                if (equipSlotUi == null)
                {
                    Debug.LogError("Instantiate EquipSlotUI failed.");
                    continue;
                }

                // SlotId equals the slot's position in the list; the equip request later sends it
                // as the slot number.
                equipSlotUi.SlotId = i;
                _equipSlotUiList.Add(equipSlotUi);
                equipSlotUi.transform.SetParent(EquipmentRoot.transform, false);
                equipSlotUi.OnSlotClickedCb = OnEquipmentSlotClicked;
                equipSlotUi.OnEquipemntClickedCb = OnEquipmentItemClicked;
            }

            return _equipSlotUiList;
        }
    }

    private EquipSlotUI _selectedSlot;
    private RoleInfo _roleInfo;

    public RoleInfo RoleInfo
    {
        get { return _roleInfo; }
        set
        {
            // Stored first because every Refresh method below reads RoleInfo.
            _roleInfo = value;
            RefreshEquipment();
            RefreshRank();
            RefreshRarity();

            // Destory old role
            for (var i = RoleContent.transform.childCount - 1; i >= 0; i--)
            {
                // Clears the previous model before loading the new one, so RoleContent holds at
                // most the current role.
                Destroy(RoleContent.transform.GetChild(i).gameObject);
            }

            // Load new role
            _currentRoleAnimation = RoleHelper.LoadRole("Prefabs/Role/" + _roleInfo.RoleLevelTableData.Model);
            if (_currentRoleAnimation != null)
            {
                _currentRoleAnimation.transform.SetParent(RoleContent.transform, false);
                // Gives the model the canvas's layer and sorting so it draws in this panel's
                // order.
                ReSortRoleObject(_currentRoleAnimation.gameObject);
            }

            ElementImage.sprite = SpriteHelper.GetRoleSprite(_roleInfo.ElementSpriteName);
            HeroTypeImage.sprite = SpriteHelper.GetRoleSprite(_roleInfo.HeroSpriteName);
            RefreshSkills();

            RoleUI.Refresh(RoleUIData);
            RoleInfoUI.Refresh(_roleInfo);
        }
    }

    /// <summary>
    /// Reapplies the canvas sorting to each model under RoleContent after the panel has been
    /// re-sorted.
    /// </summary>
    protected override void AfterResorted()
    {
        foreach (Transform roleTransform in RoleContent.transform)
        {
            ReSortRoleObject(roleTransform.gameObject);
        }
    }

    /// <summary>
    /// Acts only when the SkinnedMeshRenderer sits on the given object itself and the panel has a
    /// canvas; otherwise nothing changes.
    /// </summary>
    private void ReSortRoleObject(GameObject inRoleObject)
    {
        if (inRoleObject == null)
        {
            return;
        }

        var canvas = PanelCanvas;
        var skinnedMeshRenderer = inRoleObject.GetComponent<SkinnedMeshRenderer>();
        if (skinnedMeshRenderer != null && canvas != null)
        {
            skinnedMeshRenderer.gameObject.layer = canvas.gameObject.layer;
            skinnedMeshRenderer.sortingLayerName = canvas.sortingLayerName;
            skinnedMeshRenderer.sortingOrder = canvas.sortingOrder;
        }
    }

    void Awake()
    {
        _infoPos = InfoRectTransform.localPosition;
        _stotyPos = StoryRectTransform.localPosition;
    }

    void OnDestroy()
    {

    }

    public void SkillLevelup(SkillUI inSkillUI)
    {
        var playerManager = GameManager.GetFramework<PlayerManager>();
        var currency = playerManager.PlayerInfo.Currency;

        // Blocks the request when there is no next level, when that level is above the role's
        // level, or when the player has less currency than LevelUpCost. Example: a role at level 5
        // cannot raise a skill to level 6.
        var nextLevelSkill = inSkillUI.SkillInfo.SkillLevelTableData.GetNextLevelSkill();
        if (nextLevelSkill == null
            || nextLevelSkill.Level > RoleInfo.Level
            || currency < inSkillUI.SkillInfo.SkillLevelTableData.LevelUpCost)
        {
            //lock skill level up
            return;
        }

        Debug.Log("Set LevelUpButton disable");
        // Disabled before the request goes out, so repeated clicks do not send duplicate requests
        // while it is pending.
        inSkillUI.LevelupButton.interactable = false;

        var roleManager = GameManager.GetFramework<RoleManager>();
        roleManager.SkillLevelup(RoleInfo, inSkillUI.SkillInfo,
             (inResult, inResponse) => 
             {
                 // These refreshes run whatever inResult is; the other reply handlers here check
                 // it first.
                 RefreshSkills();

                RoleUI.Refresh(RoleUIData);
                RoleInfoUI.Refresh(_roleInfo);

                if (OnRoleUpdateCallback != null)
                {
                    OnRoleUpdateCallback();
                }
             });
    }

    public void RefreshRank()
    {
        Debug.Log("RefreshRank");
        // The button and its highlight both follow IsRankUpAble, so the highlight shows exactly
        // when rank-up is possible.
        ButtonRankUp.interactable = RoleInfo.IsRankUpAble;
        RankUpBright.gameObject.SetActive(RoleInfo.IsRankUpAble);
    }

    public void RefreshRarity()
    {
        var itemManager = GameManager.GetFramework<Item.ItemManager>();
        // Looks up the rarity row for the next rarity and the role's element, and the player's
        // fragments for this role.
        var tableData = RoleRarityTableData.GetTableData(RoleInfo.NextRarity, RoleInfo.ElementType);
        var itemData = itemManager.GetItemData(RoleInfo.RoleLevelTableData.RoleTableData.FragmentId);

        ButtonRarityUp.interactable = (!RoleInfo.IsRarityMax);
        // The highlight needs a row for the next rarity and enough fragments. Example: 12 owned
        // against an UpgradeRequire of 20 leaves it off.
        RarityUpBright.gameObject.SetActive(tableData != null && (itemData.Count >= tableData.UpgradeRequire));

        // At max rarity, or when no row exists for the next rarity, the bar is shown full with the
        // max text.
        if (RoleInfo.IsRarityMax)
        {
            RoleFragmentsBar.SetProgress(100, 100);
            RoleFragmentsBar.ProgressText.text = WelviraLocalization.Localize("ROLE_RARITY_UP_MAX");
        }
        else
        {
            if (tableData == null)
            {
                RoleFragmentsBar.SetProgress(100, 100);
                RoleFragmentsBar.ProgressText.text = WelviraLocalization.Localize("ROLE_RARITY_UP_MAX");
                // This early return skips the RoleUI refresh at the end of the method.
                return;
            }
            else
            {
                var itemManager2 = GameManager.GetFramework<Item.ItemManager>();
                var itemData2 = itemManager2.GetItemData(RoleInfo.RoleLevelTableData.RoleTableData.FragmentId);
                Debug.Log("Role FragmentId:" + RoleInfo.RoleLevelTableData.RoleTableData.FragmentId + ", Count:" +
                          itemData2.Count);

                // Example: 12 fragments against a requirement of 20 shows the bar at 12 of 20.
                RoleFragmentsBar.SetProgress(itemData2.Count, tableData.UpgradeRequire);
            }
        }

        RoleUI.Refresh(RoleUIData);
    }

    public void RefreshEquipment()
    {
        // The equipment row depends on rank, so this must run again after a rank change.
        var equipTableData = RoleEquipTableData.GetTableData(RoleInfo.Type, RoleInfo.Rank);
        if (equipTableData == null)
        {
            Debug.LogError("RoleEquipTableData is null on Role:" + RoleInfo.Type + ",Rank:" + RoleInfo.Rank);
            return;
        }

        // A row with fewer ids than there are slots is logged and the slots are left unchanged.
        // Ids beyond MaxRoleEquipItmes are ignored.
        if (equipTableData.EquipIds.Count < RoleInfo.MaxRoleEquipItmes)
        {
            Debug.LogError("RoleEquipTableData EquipIds count(" + equipTableData.EquipIds.Count + ") != " +
                           RoleInfo.MaxRoleEquipItmes + " on Role:" + RoleInfo.Type + ",Rank:" + RoleInfo.Rank);
            return;
        }

        for (var i = 0; i < RoleInfo.MaxRoleEquipItmes; i++)
        {
            // Slot i shows the i-th item id from the row together with whatever the role has
            // equipped in that slot.
            var equipId = equipTableData.EquipIds[i];
            var equipItemEquipped = RoleInfo.GetEquippedAtSlot(i);
            EquipSlotUiList[i].Refresh(EquipSlotUI.EMode.Normal, RoleInfo, equipId, equipItemEquipped);
        }
    }

    public void RefreshSkills()
    {
        var skillList = RoleInfo.SkillList;

        // The loop pairs each skill widget with the skill at the same index, so it relies on there
        // being no more widgets than skills.
        var skillUIs = SkillContainer.gameObject.GetComponentsInChildren(SkillUIPrefab, skillList.Count - 1);
        for (var i = 0; i < skillUIs.Count; i++)
        {
            var skillUi = skillUIs[i];
            var skillInfo = skillList[i];
            skillUi.Refresh(RoleInfo, skillInfo);
        }
    }

    void OnEnable()
    {
        // Each time the panel is shown, it sends the tutorial show event and resets to the info
        // page.
        GameManager.Instance.SendMessage("EventTutorialRoleDetailPanelShow");
        OnRoleInfoClicked();
    }

    void OnDisable()
    {

    }

    public void NextRole()
    {
        UISound.Button();
        
        var roles = GameManager.GetFramework<PlayerManager>().AccountData.Roles;
        // Sorts the account's role list itself, not a copy.
        roles.Sort();
        // Matches by ==. If the current role is not found the index is -1, so NextRole shows the
        // first role.
        var index = roles.FindIndex(x => x == _roleInfo);
        index++;
        // Wraps past the end. Example: with three roles, index 2 moves to 0.
        if (index >= roles.Count)
        {
            index = 0;
        }
        RoleInfo = roles[index];
        RoleUI.UIData.Role = roles[index];
        // Resets the section positions so the new role starts from the top.
        InfoRectTransform.localPosition = _infoPos;
        StoryRectTransform.localPosition = _stotyPos;

        if (OnRoleChangeCb != null)
        {
            OnRoleChangeCb(RoleInfo);
        }
    }

    public void PreRole()
    {
        UISound.Button();
        
        var roles = GameManager.GetFramework<PlayerManager>().AccountData.Roles;
        roles.Sort();
        var index = roles.FindIndex(x => x == _roleInfo);
        index--;
        // Wraps below the start. A role not found gives -2, which also wraps to the last role.
        if (index < 0)
        {
            index = roles.Count - 1;
        }
        RoleInfo = roles[index];
        RoleUI.UIData.Role = roles[index];
        InfoRectTransform.localPosition = _infoPos;
        StoryRectTransform.localPosition = _stotyPos;

        if (OnRoleChangeCb != null)
        {
            OnRoleChangeCb(RoleInfo);
        }
    }

    #region Equipment

    public void OnEquipmentSlotClicked(EquipSlotUI inSlotUi)
    {
        if (inSlotUi == null)
        {
            Debug.LogError("OnEquipmentSlotClicked, but slot ui is null.");
            return;
        }

        // Kept for OnItemAttribPanleEquipClicked, which reads this slot's item and slot id.
        _selectedSlot = inSlotUi;
        var attrib = CanvasControl.Instance.ShowPanel<ItemAttribPanel>("UIPrefabs/Item/ItemAttribPanel");
        var tableData = Item.ItemTableData.GetTableData(inSlotUi.ItemId);
        if (tableData == null)
        {
            // Only logged, so the attribute panel is still refreshed with a null table row.
            Debug.LogError("OnEquipmentSlotClicked, but ItemTableData is null.");
        }

        attrib.OnButtonCancelClickedCb = OnItemAttribPanelCancelClicked;
        attrib.OnButtonBackClickedCb = OnItemAttribPanelCancelClicked;
        attrib.OnButtonEquipClickedCb = OnItemAttribPanleEquipClicked;
        Debug.Log("Show ItemAttribPanel State:" + inSlotUi.State);
        // Equipable and LevelLimit open the equip view, Equipped the read-only view, and NoItem
        // and ComposeAble the empty-slot view. Other states leave the panel unrefreshed.
        switch (inSlotUi.State)
        {
            case EquipSlotUI.EState.Equipable:
            case EquipSlotUI.EState.LevelLimit:
                attrib.Refresh(ItemAttribPanel.EMode.Equip, tableData, RoleInfo);
                break;
            case EquipSlotUI.EState.Equipped:
                attrib.Refresh(ItemAttribPanel.EMode.AttribOk, tableData, RoleInfo);
                break;
            case EquipSlotUI.EState.NoItem:
            case EquipSlotUI.EState.ComposeAble:
                attrib.Refresh(ItemAttribPanel.EMode.EquipEmpty, tableData, RoleInfo);
                break;
        }
    }

    public void OnEquipmentItemClicked(EquipSlotUI inEquipSlotUi, ItemUI inItemUi)
    {
        var attrib = CanvasControl.Instance.ShowPanel<ItemAttribPanel>("UIPrefabs/Item/ItemAttribPanel");
        attrib.OnButtonCancelClickedCb = OnItemAttribPanelCancelClicked;
        attrib.OnButtonBackClickedCb = OnItemAttribPanelCancelClicked;
        // Cleared so a handler left over from an earlier slot click cannot fire from this
        // read-only view.
        attrib.OnButtonEquipClickedCb = null;
        attrib.Refresh(ItemAttribPanel.EMode.AttribOk, inItemUi.TableData, RoleInfo);
    }

    #endregion

    #region RankUp

    public void OnButtonRankUpClicked()
    {
        UISound.Button();

        Debug.Log("ButtonRnakUp Clicked");
        var roleManager = GameManager.GetFramework<RoleManager>();
        // Failure replies change nothing. On success, rank, equipment (keyed by rank) and skills
        // are refreshed before the result panel opens.
        roleManager.RoleRankUp(RoleInfo,
             (inResult, inResponse) =>
             {
                 if (inResult)
                 {
                     RefreshRank();
                     RefreshEquipment();
                     RefreshSkills();

                     var panel = CanvasControl.Instance.ShowPanel<RoleRankUpPanel>(RoleRankUpPanel.Name);
                     if (panel != null)
                     {
                         panel.Refresh(inResponse.Role);
                     }

                RoleUI.Refresh(RoleUIData);
                RoleInfoUI.Refresh(_roleInfo);

                     if (OnRoleUpdateCallback != null)
                     {
                         OnRoleUpdateCallback();
                     }
                 }
             });
    }

    #endregion

    #region RarityUp

    public void OnButtonRarityUpClicked()
    {
        UISound.Button();

        Debug.Log("Button Rarity Up Clicked");
        var roleManager = GameManager.GetFramework<RoleManager>();
        // On success, only rarity is refreshed before the rarity result panel shows the role from
        // the reply.
        roleManager.RoleRarityUp(RoleInfo,
             (inResult, inResponse) =>
             {
                 if (inResult)
                 {
                     RefreshRarity();

                     var panel = CanvasControl.Instance.ShowPanel<RoleRarityUpPanel>(RoleRarityUpPanel.Name);
                     if (panel != null)
                     {
                         panel.Refresh(inResponse.UpdateRole);
                     }

                RoleUI.Refresh(RoleUIData);
                RoleInfoUI.Refresh(_roleInfo);

                     if (OnRoleUpdateCallback != null)
                     {
                         OnRoleUpdateCallback();
                     }
                 }
             });
    }

    #endregion

    public void OnRoleBgClicked()
    {
        if (_currentRoleAnimation == null)
        {
            return;
        }

        // Built once with the clips a background click can choose from.
        if (_roleAnimationList == null)
        {
            _roleAnimationList = new List<string>();
            _roleAnimationList.Add("atk");
            _roleAnimationList.Add("dick");
            _roleAnimationList.Add("skill01");
            _roleAnimationList.Add("victory");
        }

        var count = _roleAnimationList.Count;
        // Range with integers excludes the upper bound, so any index from 0 to count - 1 can be
        // picked.
        var animationName = _roleAnimationList[UnityEngine.Random.Range(0, count)];
        StopCoroutine("ProcessRoleAnimation");
        StartCoroutine(ProcessRoleAnimation(animationName));
    }

    /// <summary>
    /// Plays the clip, checks once per frame until it ends, then returns the model to idle.
    /// </summary>
    private IEnumerator ProcessRoleAnimation(string clipName)
    {
        _currentRoleAnimation.Play(clipName);
        while (_currentRoleAnimation.IsPlaying(clipName))
        {
            yield return new WaitForEndOfFrame();
        }

        _currentRoleAnimation.Play("idle");
    }

    public void OnRoleInfoClicked()
    {
        RoleInfoUI.OnInfoPageButtonClicked();
        // The button for the page now shown is disabled and the other enabled. The story handler
        // below does the reverse.
        InfoButton.interactable = false;
        StoryButton.interactable = true;

    }

    public void OnRoleStoryClicked()
    {
        RoleInfoUI.OnStoryPageButtonClicked();
        InfoButton.interactable = true;
        StoryButton.interactable = false;

    }

    #region OnCallBack

    void OnItemAttribPanleEquipClicked()
    {
        // The attribute panel is hidden before the request, whether or not a slot is selected.
        CanvasControl.Instance.HidePanel<ItemAttribPanel>();

        if (_selectedSlot == null)
        {
            return;
        }

        var itemId = _selectedSlot.ItemId;
        var slot = _selectedSlot.SlotId;

        var itemManager = GameManager.GetFramework<Item.ItemManager>();
        itemManager.RoleEquipItem(RoleInfo, itemId, slot,
             (inResult, inItemEquipped) =>
             {
                 if (inResult)
                 {
                     // Records the new item on the role locally, then refreshes rank as well as
                     // equipment, since the equipped items feed into rank-up availability.
                     RoleInfo.SetEqippedAtSlot(_selectedSlot.SlotId, inItemEquipped);
                     RefreshEquipment();
                     RefreshRank();

                RoleUI.Refresh(RoleUIData);
                RoleInfoUI.Refresh(_roleInfo);

                     if (OnRoleUpdateCallback != null)
                     {
                         OnRoleUpdateCallback();
                     }
                 }
             });
    }

    private void OnItemAttribPanelCancelClicked()
    {
        CanvasControl.Instance.HidePanel<ItemAttribPanel>();
        // Refreshes the slots on cancel so they reflect the current state again.
        RefreshEquipment();
    }

    #endregion

    public void OnCloseButtonClicked()
    {
        ClosePanel();
        GameManager.Instance.SendMessage("EventTutorialRoleDetailPanelHide");
        UISound.ButtonBack();
        if (OnPanelCloseCb != null)
        {
            OnPanelCloseCb(RoleInfo);
        }
        // Cleared after the call so a later close does not call an earlier caller's handler.
        OnPanelCloseCb = null;
    }

}
