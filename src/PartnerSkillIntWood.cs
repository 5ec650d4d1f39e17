/*
 * Overrides ExtraCastingProcess with an empty body. It also defines a loop that, every COOLDOWN
 * seconds, plays the passive animation and marks the skill in use whenever the role is not
 * digging.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillIntWood : BasePartnerSkill 
{
    private const float COOLDOWN = 3;
	private const string PASSIVESKILL = "skill04";
	private const string INITIATIVESKILL = "skill01";
	
	protected override void ExtraCastingProcess ()
	{
		
	}
	
	private IEnumerator IntWoodAttack()
	{
		while(true)
		{
			if(!RoleControl.IsDigging) 
			{
				RoleControl.Play(PASSIVESKILL);
				IsSkillUsing = true;
			}
			yield return new WaitForSeconds(COOLDOWN);
		}		
	}
}
