/*
 * Fills and shows the active-skill banner with the role's large portrait and the skill name,
 * playing a cast sound and the role's own cast sound; an animation event hides it again.
 */
using SyreVik.Localization;
using Role;
using Skill;
using Util;
using UnityEngine;
using UnityEngine.UI;

public class PlayerActiveSkillBoardUI : MonoBehaviour
{
	public void Refresh(RoleInfo inRole, SkillInfo inSkillInfo)
	{
		UISound.Play(5, "rrd_cast_skill");
		if (inRole != null)
		{
			UISound.Play(4, inRole.RoleLevelTableData.CastSkillSound);
		}
		if (inRole != null)
		{
			this.RoleImage.sprite = SpriteHelper.GetBigRoleSprite(inRole.BigRoleSpriteName);
		}
		if (inSkillInfo != null)
		{
			this.SkillNameText.text = WelviraLocalization.Localize(inSkillInfo.SkillNameKey);
		}
		base.gameObject.SetActive(true);
	}

	// 看板動畫結束(動畫事件)
	public void OnAnimationEnd()
	{
		base.gameObject.SetActive(false);
	}

	public Image RoleImage;

	public Text SkillNameText;
}
