/*
 * Shows a passive skill's localized name with a cast sound and activates itself; a null skill only
 * clears the name.
 */
using SyreVik.Localization;
using Skill;
using UnityEngine;
using UnityEngine.UI;

public class PassiveSkillUI : MonoBehaviour
{
	public void Refresh(SkillInfo inSkillInfo)
	{
		if (inSkillInfo == null)
		{
			this.SkillNameText.text = string.Empty;
			return;
		}
		UISound.Play(5, "rrd_cast_skill");
		this.SkillNameText.text = WelviraLocalization.Localize(inSkillInfo.SkillNameKey);
		base.gameObject.SetActive(true);
	}

	public Text SkillNameText;
}
