/*
 * Shows one skill of a role: its name, icon, description, level and level-up cost, and whether it
 * can be levelled up. Refresh stores the role and skill, fills the text and icon, then calls
 * RefreshLevel and RefreshLevelUpButton. Those two read the stored fields, so they do nothing
 * until Refresh has run with non-null input. NameText, LevelText, DescriptionText, Icon and
 * CostCurrencyUi are optional and skipped when unassigned, while LevelupButton and SkillBWControl
 * are used without a check.
 */
using UnityEngine;
using UnityEngine.UI;
using UUI;

public class SkillUI : MonoBehaviour
{
	public Text NameText;
	public Text LevelText;
	public Text DescriptionText;
	public Image Icon;
	public CurrencyUI CostCurrencyUi;
	public Role.RoleInfo RoleInfo;
	public Button LevelupButton;
	public ImageMaterialSwapRecursive SkillBWControl;
	public Skill.SkillInfo SkillInfo;

	public void Refresh(Role.RoleInfo inRoleInfo, Skill.SkillInfo inSkillInfo)
	{
		// On null input the previously stored role and skill stay in place, so the view keeps its
		// old content.
		if (inRoleInfo == null || inSkillInfo == null)
		{
			Debug.LogError("Refresh SkillUI ,RoleInfo or SkillInfo is null");
			return;
		}

		RoleInfo = inRoleInfo;
		SkillInfo = inSkillInfo;

		if (NameText != null)
		{
			NameText.text = SyreVik.Localization.MilloLocalization.instance.Get(SkillInfo.SkillNameKey);
		}

		// Separate watches time the sprite lookup and the sprite assignment, so each cost is
		// measured on its own.
		DiagnosticsHelper.WatchStart("Skill UI first load");
		Sprite sp = Util.SpriteHelper.GetSkillSprite(SkillInfo.SkillLevelTableData.SpriteName);
		DiagnosticsHelper.WatchStop();

		DiagnosticsHelper.WatchStart("Skill UI set sprite");
		// A missing sprite leaves whatever icon was shown before.
		if (Icon != null && sp != null)
		{
			Icon.sprite = sp;
		}
		DiagnosticsHelper.WatchStop();

		if (DescriptionText != null)
		{
			// The key is built from the skill ID; for example, ID 12 gives SKILL_DESCRIPTION_12_1.
			DescriptionText.text = SyreVik.Localization.MilloLocalization.instance.Get("SKILL_DESCRIPTION_" + SkillInfo.ID + "_1");
		}

		RefreshLevel();
		RefreshLevelUpButton();
	}

	public void RefreshLevel()
	{

		if (SkillInfo == null)
		{
			return;
		}

		if (LevelText != null)
		{
			LevelText.text = string.Format("LV:{0}", SkillInfo.Level);
		}

		if (CostCurrencyUi != null)
		{
			CostCurrencyUi.Refresh(SkillInfo.SkillLevelTableData.LevelUpCost);
		}
	}

	/// <summary>
	/// 判断能否进行升级操作
	/// </summary>
	public void RefreshLevelUpButton()
	{
		if (RoleInfo == null || SkillInfo == null)
		{
			return;
		}

		Player.PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<Player.PlayerManager>();
		Currency currentCurrency = playerManager.PlayerInfo.Currency;
		Skill.SkillLevelTableData nextLevelSkill = SkillInfo.SkillLevelTableData.GetNextLevelSkill();
		bool canLevelUp = SkillInfo.IsRankAllow(RoleInfo);

		if (SkillInfo.IsReachMaxLevel(RoleInfo) || nextLevelSkill == null || currentCurrency < SkillInfo.SkillLevelTableData.LevelUpCost || !canLevelUp)
		{
			LevelupButton.interactable = false;
		}
		else
		{
			LevelupButton.interactable = true;
		}

		// Rank permission alone decides visibility. Without it the skill is drawn in black and
		// white and the button is hidden. With it the button is shown but can still be disabled by
		// max level, a missing next level or too little currency.
		SkillBWControl.Active = !canLevelUp;
		LevelupButton.gameObject.SetActive(canLevelUp);
	}
}
