/*
 * Level-up dialog that plays a sound and shows each stat before and after from two PlayerLevelData
 * snapshots, along with a localized unlock message for the new level. The close button plays a
 * back sound and closes the panel.
 */
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine.UI;

public class PlayerLevelUpPanel : BaseUiPanel
{
	public void Refresh(PlayerLevelData inOld, PlayerLevelData inNew)
	{
		UISound.Play("player_lv_up");
		this.LevelOldText.text = inOld.Level.ToString();
		this.EnergyOldText.text = inOld.Energy.ToString();
		this.MaxEnergyOldText.text = inOld.MaxEnergy.ToString();
		this.MaxRoleLevelOldText.text = inOld.MaxRoleLevel.ToString();
		this.LevelNewText.text = inNew.Level.ToString();
		this.EnergyNewText.text = inNew.Energy.ToString();
		this.MaxEnergyNewText.text = inNew.MaxEnergy.ToString();
		this.MaxRoleLevelNewText.text = inNew.MaxRoleLevel.ToString();
		// The key is built from the new level; for example, level 5 looks up
		// "PLAYER_LEVEL_UNLOCK_5".
		this.UnlockText.text = WelviraLocalization.Localize("PLAYER_LEVEL_UNLOCK_" + inNew.Level);
	}

	public void OnCloseButtonClicked()
	{
		UISound.ButtonBack();
		this.ClosePanel();
	}

	public const string Name = "UIPrefabs/PlayerLevelUpPanel";

	public Text LevelOldText;

	public Text LevelNewText;

	public Text EnergyOldText;

	public Text EnergyNewText;

	public Text MaxEnergyOldText;

	public Text MaxEnergyNewText;

	public Text MaxRoleLevelOldText;

	public Text MaxRoleLevelNewText;

	public Text UnlockText;
}
