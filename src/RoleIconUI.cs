/*
 * Drives one role icon card: assigning Role, directly or through Refresh(RoleUIData), runs
 * DisplayData, which calls per-widget refreshers. Each refresher skips an unassigned widget and
 * hides it when Role is null. Battle values come from CharacterRoleData and are re-read every
 * frame in Update, which also greys out the card at zero HP. Equipment slot widgets are created
 * lazily from a recycle cache on first access to EquipSlotUiList, and RefreshEquipment fills them
 * from the role's equip table. Clicks are forwarded to OnRoleIconUISelect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Character;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.Util;
using UUI;

public class RoleIconUI : MonoBehaviour {
    public const string Name = "UIPrefabs/RoleIcon";
    public int Index { get; set; }

    // Properties

    public bool Selected {
        get {
            // Selection state lives in SelectObject's active flag; without a SelectObject the
            // getter reports false and the setter does nothing.
            if (SelectObject == null) return false;
            return SelectObject.gameObject.activeSelf;
        }
        set {
            if (SelectObject == null) return;
            SelectObject.gameObject.SetActive(value);
        }
    }
    public RecycleableCache<EquipSlotUI> SlotCache {
        get {
            // The cache is fetched from RecycleableManager once and kept for later calls.
            return _slotCache ?? (_slotCache = GameManager.GetFramework<RecycleableManager>().GetCache<EquipSlotUI>(EquipSlotUIPrefab));
        }
    }
    public List<EquipSlotUI> EquipSlotUiList {
        get {
            // Slots are built only while the list is empty, so later calls reuse the first set.
            if (_equipSlotUiList.Count != 0) {
                return _equipSlotUiList;
            }
            for (int i = 0; i < global::Role.RoleInfo.MaxRoleEquipItmes; ++i) {
                EquipSlotUI slotUi = SlotCache.Generator();
                // A failed generation is logged and skipped, leaving that SlotId without a widget
                // and the list shorter than MaxRoleEquipItmes.
                if(slotUi == null) {
                    Debug.LogError("Instantiate EquipSlotUI failed.");
                    continue;
                }
                slotUi.SlotId = i;
                _equipSlotUiList.Add(slotUi);
                // Passing false keeps the prefab's local layout values instead of its world
                // position.
                slotUi.transform.SetParent(EquipmentRoot.transform, false);
            }
            return _equipSlotUiList;
        }
    }

    public RoleUIData RoleUIData {
        get { return _roleUiData; }
        set { _roleUiData = value; }
    }

    public Role.RoleInfo Role {
        get { return _role; }
        // Every assignment redraws the whole card, even when the same role is set again.
        set {
            _role = value;
            DisplayData();
        }
    }

    // UI components
    public UnityEngine.Object EquipSlotUIPrefab;
    public GameObject EquipmentRoot;
    public Text LVText;
    public Text DigStaText;
    public Text NameText;
    public Slider SpSlider;
    public Slider HpSlider;
    public Slider StaminaSlider;
    public Text StaminaText;
    public Animator StaminaAnimator;
    public Animator SpFullAnimator;
    public Animator SpIconAnimator;
    public Animator SpRecoveryFx;
    public Animator HpRecoveryFx;
    public Image LeaderImage;
    public Image Image;
    public GameObject LevelUpButton;
    public Toggle Toggle;
    public GameObject SelectObject;
    public Transform ExpBar;
    public Text NowHP;
    public Text MaxHP;
    public Image RankFrame;
    public StarUI Stars;
    public RoleHeroTypeUI HeroTypeUI;
    public RoleElementTypeUI ElementTypeUI;
    public PassiveSkillUI PassiveSkillUI;
    public ImageMaterialSwapRecursive BlackAndWhiteControl;
    private RecycleableCache<EquipSlotUI> _slotCache;
    public Prompt.PromptUI PromptUI;

    private bool _selected;
    public Action<RoleIconUI> OnRoleIconUISelect;
    private List<EquipSlotUI> _equipSlotUiList = new List<EquipSlotUI>();

    public CharacterRoleData CharacterRoleData;

    private RoleUIData _roleUiData;
    private Role.RoleInfo _role;
    
    public void Refresh(RoleUIData inData) {
        // Assigned before Role so that RefreshIcon and RefreshPrompt, called during the redraw,
        // already see the new data.
        _roleUiData = inData;
        Role = _roleUiData.Role;
        Selected = false;
    }

    /// <summary>
    /// The shared refreshers run even with no role, because each handles null by hiding its widget;
    /// the role-specific section below is skipped in that case.
    /// </summary>
    private void DisplayData() {
        
        // rarity
        RefreshRarity();

        // hero type
        RefreshHero();

        // element type
        RefreshElement();

        // level
        RefreshLevel();

        // rank
        RefreshRank();

        //pic
        RefreshIcon();

        // bar
        RefreshBar();

        // prompt
        RefreshPrompt(null);
        
        if (Role == null) return;
        
        if (LeaderImage != null) {
            LeaderImage.gameObject.SetActive(false);
        }
        if (LevelUpButton != null) {
            // The level-up button appears once Exp reaches the cached row's ExpToNextLevel.
            if (_role.Exp >= _role.RoleLevelTableData.ExpToNextLevel) {
                LevelUpButton.SetActive(true);
            } else {
                LevelUpButton.SetActive(false);
            }
            
        }
        if (NameText != null) {
            NameText.text = WelviraLocalization.instance.Get(_role.RoleNameLocalizeKey);
        }
        if (ExpBar != null) {
            Vector3 vec = ExpBar.localScale;
            // Example: 150 Exp of 600 needed scales the bar to 0.25 of its width.
            vec.x = (float)_role.Exp / (float)_role.RoleLevelTableData.ExpToNextLevel;
            ExpBar.localScale = vec;
        }
        if (DigStaText != null) {
            // Read from CurrentAttrib, so this shows whatever the last ResetAttrib stored.
            DigStaText.text = _role.Stamina.ToString();
        }

        DisplayRoleData();
        
    }

    

    void OnDestory() {
        // Returns each slot widget to the shared cache and then drops the list reference.
        for(int i=0;i<EquipSlotUiList.Count;++i) {
            SlotCache.Recycle(EquipSlotUiList[i]);
        }
        _equipSlotUiList = null;
        
    }

    void OnEnable() {
        // Redraws whenever the card becomes active, so an icon switched back on shows the current
        // role data.
        DisplayData();
    }

    private void DisplayRoleData() {
        // Cards without battle data skip the SP and HP display.
        if(CharacterRoleData == null) {
            return;
        }
        if (SpSlider != null) {
            SpSlider.value = CharacterRoleData.Sp / MiscSetting.Instance.MaxSP;
            // SP effects show only when SP is at or above MaxSP and the card is not greyed out.
            if(SpIconAnimator != null && CharacterRoleData.Sp >= MiscSetting.Instance.MaxSP && (BlackAndWhiteControl == null || BlackAndWhiteControl.Active == false)) {
                SpIconAnimator.gameObject.SetActive(true);
                if (SpFullAnimator != null) SpFullAnimator.gameObject.SetActive(true);
            } else {
                if (SpIconAnimator != null) SpIconAnimator.gameObject.SetActive(false);
                if (SpFullAnimator != null) SpFullAnimator.gameObject.SetActive(false);
            }
        }
        if (HpSlider != null) {
            // MaxHp is cast to float, so for example 30 of 120 gives 0.25.
            HpSlider.value = CharacterRoleData.Hp / (float)CharacterRoleData.MaxHp;
        }
        if (NowHP != null) {
            NowHP.text = CharacterRoleData.Hp.ToString();
        }
        if (MaxHP != null) {
            MaxHP.text = CharacterRoleData.MaxHp.ToString();
        }
    }

    void Update() {
        // Runs every frame: the bars are refreshed, then a zero HP slider greys the card and hides
        // the SP effects, and any other value clears the grey-out.
        DisplayRoleData();
        if(HpSlider != null) {
            if(HpSlider.value == 0) {
                if (BlackAndWhiteControl != null) BlackAndWhiteControl.Active = true;
                if (SpFullAnimator != null) SpFullAnimator.gameObject.SetActive(false);
                if (SpIconAnimator != null) SpIconAnimator.gameObject.SetActive(false);
            } else if (BlackAndWhiteControl != null) {
                BlackAndWhiteControl.Active = false;
            }
        }
    }

    public void RefreshEquipment() {
        if (Role == null) {
            return;
        }

        // Looks up the equipment expected for this Type and Rank; a missing row, or fewer EquipIds
        // than slots, is logged and leaves the slots untouched.
        var tableData = global::Role.RoleEquipTableData.GetTableData(Role.Type, Role.Rank);
        if (tableData == null) {
            Debug.LogError("RoleEquipTableData is null on Role:" + Role.Type + ",Rank:" + Role.Rank);
            return;
        }
        
        if (tableData.EquipIds.Count < global::Role.RoleInfo.MaxRoleEquipItmes) {
            Debug.LogError("RoleEquipTableData EquipIds count(" + tableData.EquipIds + ") != " 
                           + global::Role.RoleInfo.MaxRoleEquipItmes + " on Role:" + Role.Type + ",Rank:" + Role.Rank);
            return;
        }
        
        // display exist equipments
        for (int i = 0; i < global::Role.RoleInfo.MaxRoleEquipItmes; ++i) {
            string equipId = tableData.EquipIds[i];
            Item.ItemEquipped itemEquipped = Role.GetEquippedAtSlot(i);
            // Each slot receives the expected equip ID and the equipped item, which is null for an
            // empty slot.
            EquipSlotUiList[i].Refresh(EquipSlotUI.EMode.Small, Role, equipId, itemEquipped);
        }

    }

    /// <summary>
    /// This refresher and the ones that follow share one pattern: no widget does nothing, no role
    /// hides the widget, otherwise show it and fill it.
    /// </summary>
    public void RefreshRarity() {
        if (Stars == null) {
            return;
        }

        if (Role == null) {
            Stars.gameObject.SetActive(false);
            return;
        }

        Stars.gameObject.SetActive(true);
        Stars.Refresh(Role.Rarity);
    }

    public void RefreshHero() {
        if (HeroTypeUI == null) {
            return;
        }

        if (Role == null) {
            HeroTypeUI.gameObject.SetActive(false);
            return;
        }

        HeroTypeUI.gameObject.SetActive(true);
        HeroTypeUI.Refresh(Role.RoleLevelTableData.HeroType);
    }
    
    public void RefreshElement() {
        if (ElementTypeUI == null) {
            return;
        }

        if (Role == null) {
            ElementTypeUI.gameObject.SetActive(false);
            return;
        }

        ElementTypeUI.gameObject.SetActive(true);
        ElementTypeUI.Refresh(Role.RoleLevelTableData.ElementType);
    }

    public void RefreshLevel() {
        if (LVText == null) {
            return;
        }

        if (Role == null) {
            LVText.gameObject.SetActive(false);
            return;
        }

        LVText.gameObject.SetActive(true);
        LVText.text = Role.Level.ToString();

    }

    public void RefreshIcon() {
        if (Image == null) {
            return;
        }

        if (RoleUIData != null) {
            // RoleUIData takes precedence over Role; a role neither summoned nor summonable shows
            // "icon_unknow". With neither set, the image keeps its previous sprite.
            string picSpriteName = (!RoleUIData.Summoned && !RoleUIData.IsSummonable) ? "icon_unknow" : RoleUIData.TableData.IconSpriteName;
            Image.sprite = Util.SpriteHelper.GetRoleSprite(picSpriteName);
        }
        else if (Role != null) {
            Image.sprite = Util.SpriteHelper.GetRoleSprite(Role.IconSpriteName);
        }

        
    }
    
    public void RefreshRank() {
        if(RankFrame == null) {
            return;
        }

        if(Role == null) {
            RankFrame.gameObject.SetActive(false);
        } else {
            RankFrame.gameObject.SetActive(true);
            // The rank frame sprite is loaded through the item sprite helper, not the role one.
            RankFrame.sprite = Util.SpriteHelper.GetItemSprite(_role.RankFrameSpriteName);
        }
    }

    /// <summary>
    /// Clears every effect and the grey-out; DisplayRoleData and Update turn them back on from live
    /// values.
    /// </summary>
    public void RefreshBar() {
        if(SpFullAnimator != null) {
            SpFullAnimator.gameObject.SetActive(false);
        }
        if(SpIconAnimator != null) {
            SpIconAnimator.gameObject.SetActive(false);
        }
        if(SpRecoveryFx != null) {
            SpRecoveryFx.gameObject.SetActive(false);
        }
        if(HpRecoveryFx != null) {
            HpRecoveryFx.gameObject.SetActive(false);
        }
        if(BlackAndWhiteControl != null) {
            BlackAndWhiteControl.Active = false;
        }
    }

    public void OnButtonClicked() {
        if (OnRoleIconUISelect != null) {
            OnRoleIconUISelect(this);
        }
    }


    public bool IsRoleSummonable() {
        if (RoleUIData == null) {
            return false;
        }
        if (RoleUIData.Summoned) {
            return false;
        }
        // Example: 40 fragments against a requirement of 40 makes an unsummoned role summonable.
        if (RoleUIData.GetFragmentCount >= RoleUIData.GetFragmentSummonRequire) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the badge to 1 or 0: summon availability when there is no role, otherwise whether an
    /// empty slot can be equipped. inData is not read.
    /// </summary>
    public void RefreshPrompt(object inData) {
        if (PromptUI != null) {
            if (Role == null) {
                PromptUI.Refresh(IsRoleSummonable() ? 1 : 0);
            } else {
                PromptUI.Refresh(Role.IsEquipable() ? 1 : 0);
            }
        }
    }
}
