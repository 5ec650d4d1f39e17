/*
 * Light partner that keeps the base cooldown loop unchanged, so each cast plays only sound and
 * animation. AgiLightAttack, when run, plays the passive clip every three seconds while the role
 * is not digging.
 */
using UnityEngine;
using System.Collections;

//寧靜守護（自動）
public class PartnerSkillAgiLight : BasePartnerSkill
{
    private const float COOLDOWN = 3f;
    const string PASSIVESKILL = "skill04"; //被動技能 
    const string INITIATIVESKILL = "skill01"; //主動技能 

    public PartnerSkillAgiLight()
    {
    }

    protected override void ExtraCastingProcess()
    {
    }

    IEnumerator AgiLightAttack()
    {
        while (true)
        {
            if (!RoleControl.IsDigging)
            {
                RoleControl.Play(PASSIVESKILL);
                IsSkillUsing = true;
            }
            yield return new WaitForSeconds(COOLDOWN);
        }
    }
}
