/*
 * After SHIELDOPENTIME, gives the partner's role a ProtectShield. The first cast adds and
 * generates the shield. Later casts reset the count of a working shield or reopen an inactive one.
 * Disabling this skill disables the shield component.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillStrWood : BasePartnerSkill 
{
    /// <summary>
    /// 護盾開啟前的等待時間
    /// </summary>
    const float SHIELDOPENTIME = .5f;

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(SHIELDOPENTIME);

        AddShield(inSkillInfo);
    }

    private void AddShield(Skill.SkillInfo inSkillInfo)
    {
        var theComponent = this.RoleControl.GetComponent<ProtectShield>();

        // The first cast adds the component, then fetches it again to call GenerateShield.
        if (theComponent == null)
        {
            this.RoleControl.gameObject.AddComponent<ProtectShield>();
            var thenewComponent = this.RoleControl.GetComponent<ProtectShield>();
            thenewComponent.GenerateShield(RoleControl, inSkillInfo);
        }
        else
        { 
            // A working shield is refreshed by setting ProtectCount to 0. Otherwise ShieldOpen is
            // called with the skill's SkillInfo.
            if(theComponent.IsWork)
                theComponent.ProtectCount = 0;
            else
                theComponent.ShieldOpen(SkillInfo);
        }
    }

    void OnDisable()
    {
        var theProtectShield = this.RoleControl.GetComponent<ProtectShield>();

        if (theProtectShield != null)
        {
            // Only disables the component; it stays on the role and is reused by the next
            // AddShield.
            theProtectShield.enabled = false;
        }
    }
}
