/*
 * Pause menu opened by GameHUD.Pause after it sets timeScale to 0. Each way out sets timeScale
 * back to 1 before closing, and BackToMain also ends the stage as a death.
 */
using GameStage;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

public class PausePanel : BaseUiPanel
{
	public void Start()
	{
		this.UpdateToggle();
	}

	private void OnEnable()
	{
		// Checked again on every enable, so the exit button unlocks once the tutorial is finished.
		this.ExitButton.interactable = GameManager.GetFramework<TutorialManager>().IsTutorialFinished;
	}

	private void UpdateToggle()
	{
		bool isMusicMute = GameManager.GetFramework<AudioPlayer>().IsMusicMute;
		// The toggle shows music as on, which is the inverse of the mute flag.
		this.BgmToggle.isOn = !GameManager.GetFramework<AudioPlayer>().IsMusicMute;
	}

	public void ToggleMusic()
	{
		UISound.Button();
		GameManager.GetFramework<AudioPlayer>().IsMusicMute = !this.BgmToggle.isOn;
	}

	public void ReStart()
	{
		Time.timeScale = 1f;
		this.ClosePanel();
	}

	public void Continue()
	{
		UISound.Button();
		Time.timeScale = 1f;
		this.ClosePanel();
	}

	public void BackToMain()
	{
		UISound.Button();
		Time.timeScale = 1f;
		this.ClosePanel();
		GameStageManager.Instance.GameStage.GameOver(Game.EResultState.Dead);
	}

	public static string Name = "UIPrefabs/PausePanel";

	public Toggle BgmToggle;

	public Button ExitButton;
}
