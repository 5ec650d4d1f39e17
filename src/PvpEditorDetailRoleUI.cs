/*
 * Fills the detail view for a role placed on a map slot, using the role manager's RoleInfo for
 * Data.Id. It shows the role icon, the partner skill's image and localized name, and the max HP.
 * The remove button asks the editor panel to clear this view's slot.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik;
using SyreVik.Framework;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorDetailRoleUI : BasePvpEditorDetailUI
{
    public RoleIconUI RoleIcon;
    public Image SkillImage;
    public Text SkillNameText;
    public Text MaxHpText;

    //------------------------------------------------------------
    public override void Refresh()
    {
        // This override does not call base.Refresh. If the manager has no role with this id, an
        // error is logged and the view is returned unchanged.
        Role.RoleInfo ri = GameManager.GetFramework<Role.RoleManager>().GetRole(this.Data.Id);
        if (ri == null)
        {
            Debug.LogError("PvpEditorDetailRoleUI trye to Refresh Role:" + this.Data.Id + ",but RoleInfo not found.");
            return;
        }

        RoleUIData d = new RoleUIData();
        d.TableData = ri.RoleTableData;
        d.Role = ri;
        RoleIcon.Refresh(d);

        Skill.SkillInfo si = ri.PartnerSkill;
        SkillImage.sprite = Util.SpriteHelper.GetSkillSprite(si.SkillTableData.SpriteName);
        // Skill names are localized by the key SKILL_NAME_ followed by the skill ID.
        SkillNameText.text = SyreVik.Localization.WelviraLocalization.Localize("SKILL_NAME_" + si.ID);

        Attrib.AttribTableData data = ri.GetSingleRoleAttrib(true);

        // The view is activated only after the role was found.
        this.gameObject.SetActive(true);

        this.MaxHpText.text = Mathf.FloorToInt(data.MaxHp).ToString(); //數字無條件捨去顯示
    }

    //------------------------------------------------------------
    public void OnRemoveButtonClicked()
    {
        EditorPanel.MapSlotRemvoe(this.Slot, null);
    }
}
