/*
 * Keeps the leader's HP bar and the stage stamina bar in step with the game stage each frame, and
 * hides the stamina bar during the start-of-game show. HP is set at once. Stamina changes are
 * animated by a coroutine in 0.01 steps every 0.02 seconds, and _isBarChaning keeps to one
 * animation at a time. Reset returns the stamina bar to full before a stage.
 */
using System.Collections;
using GameStage;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

public class GamePlayerInfoUI : MonoBehaviour
{
	public void Reset()
	{
		this.StaSlider.value = 1f;
		UICommon.SetLabel(this.StaText, string.Empty);
		this.StaSliderBarImage.color = this.FullColor;
	}

	private void Update()
	{
		this.UpdateInfo();
	}

	private void UpdateInfo()
	{
		if (GameStageManager.Instance != null && GameStageManager.Instance.GameStage != null && GameStageManager.Instance.GameStage.StartGameShow)
		{
			this.StaSlider.gameObject.SetActive(false);
			this.StaSlider.enabled = false;
			this.StaText.enabled = false;
			return;
		}
		this.StaSlider.gameObject.SetActive(true);
		this.StaSlider.enabled = true;
		this.StaText.enabled = true;
		GameStageManager instance = GameStageManager.Instance;
		if (instance == null)
		{
			return;
		}
		BaseGameStage gameStage = instance.GameStage;
		if (gameStage == null)
		{
			return;
		}
		LeaderRoleControl leaderRole = gameStage.LeaderRole;
		if (leaderRole == null)
		{
			return;
		}
		this.HpSlider.value = (float)leaderRole.Hp / (float)leaderRole.MaxHp;
		this.HpText.text = leaderRole.Hp.ToString();
		// Capped at 1, so stamina above the total still draws a full bar.
		float num = (float)gameStage.CurrentDigSta / (float)gameStage.TotalDigSta;
		if (num > 1f)
		{
			num = 1f;
		}
		int num2 = Mathf.FloorToInt((float)gameStage.CurrentDigSta);
		if (this.StaSlider.value != num)
		{
			if (!this._isBarChaning)
			{
				// StartCoroutine runs to the first yield at once, so _isBarChaning is already set
				// when the next frame checks it. A change that arrives mid-animation is picked up
				// after this one ends.
				base.StartCoroutine(this.ProcessChangeTo(this.StaSlider, num, (float)num2));
			}
		}
		else
		{
			this.StaSlider.value = num;
			UICommon.SetLabel(this.StaText, num2.ToString());
		}
	}

	private IEnumerator ProcessChangeTo(Slider inSlider, float inTargetValueRate, float inTargetValue)
	{
		this.StaText.text = Mathf.FloorToInt(inTargetValue).ToString();
		// The downward loop can end up to one step below the target; for example, 0.505 heading to
		// 0.5 stops at 0.495, and the upward loop then clamps back to exactly 0.5.
		while (inSlider.value > inTargetValueRate)
		{
			this._isBarChaning = true;
			if (inSlider.value - GamePlayerInfoUI.BAR_OFFSET < 0f)
			{
				inSlider.value = 0f;
			}
			else
			{
				inSlider.value -= GamePlayerInfoUI.BAR_OFFSET;
			}
			// The bar turns red below a quarter full.
			if (inSlider.value < 0.25f)
			{
				this.StaSliderBarImage.color = Color.red;
			}
			else
			{
				this.StaSliderBarImage.color = this.FullColor;
			}
			yield return new WaitForSeconds(0.02f);
		}
		while (inSlider.value < inTargetValueRate)
		{
			this._isBarChaning = true;
			if (inSlider.value + GamePlayerInfoUI.BAR_OFFSET > inTargetValueRate)
			{
				inSlider.value = inTargetValueRate;
			}
			else
			{
				inSlider.value += GamePlayerInfoUI.BAR_OFFSET;
			}
			if (inSlider.value < 0.25f)
			{
				this.StaSliderBarImage.color = Color.red;
			}
			else
			{
				this.StaSliderBarImage.color = this.FullColor;
			}
			yield return new WaitForSeconds(0.02f);
		}
		this._isBarChaning = false;
		yield break;
	}

	private Color FullColor = new Color(0.92f, 0.81f, 0.27f);

	private const float BAR_OFFSET = 0.01f;

	public Slider HpSlider;

	public Slider StaSlider;

	public Text HpText;

	public Text StaText;

	public Image StaSliderBarImage;

	private bool _isBarChaning;
}
