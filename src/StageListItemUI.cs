/*
 * One row of the stage list. Assigning StageTableData shows the name, energy cost, scrolling
 * marker and up to EnemyIconList.Count boss icons, then CheckUnlcok sets the button states,
 * black-and-white look and clear mark. RefreshEndlessInfo, for endless stages, shows a challenge
 * count. While no challenge is allowed, it instead runs a countdown that updates ChallengeNumText
 * once per second.
 */
using SyreVik;
using SyreVik.Framework;
using Player;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UUI;

public class StageListItemUI : MonoBehaviour
{
	public Text StageName;
	public Text Energy;
	public List<Image> EnemyIconList;
	public Image ClearImage;
	public Image ScrollingImage;
	public ImageMaterialSwapRecursive BWControl;
	public Button DetailButton;
	public Button EnterButton;
	public Text ChallengeNumText;

	private PlayerManager _playerManager;
	private Stage.StageTableData _stageTableData;

	public PlayerManager PlayerManager
	{
		get
		{
			if (_playerManager == null)
			{
				_playerManager = GameManager.GetFramework<PlayerManager>();
			}
			return _playerManager;
		}
	}

	public Stage.StageTableData StageTableData
	{
		get
		{
			return _stageTableData;
		}
		set
		{
			_stageTableData = value;
			StageName.text = _stageTableData.StageName;
			Energy.text = _stageTableData.Energy.ToString();

			if (ScrollingImage != null)
			{
				ScrollingImage.gameObject.SetActive(_stageTableData.Scrolling);
			}

			List<Game.Monster.MonsterTableData> monsterList = Stage.StageInfoHelper.GetStageMonsterList(System.Convert.ToString(_stageTableData.ID));
			// Extra icons are hidden, and extra monsters go unshown. For example, 3 icons and 2
			// monsters leave the third icon hidden.
			for (int i = 0; i < EnemyIconList.Count; i++)
			{
				if (i < monsterList.Count)
				{
					EnemyIconList[i].gameObject.SetActive(true);
					EnemyIconList[i].sprite = Util.SpriteHelper.GetRoleSprite(monsterList[i].IconName);
				}
				else
				{
					EnemyIconList[i].gameObject.SetActive(false);
				}
			}

			CheckUnlcok();
		}
	}

	private void RefreshEndlessInfo()
	{
		if (!StageTableData.IsEndless)
		{
			return;
		}

		EndlessProfile profile = PlayerManager.AccountData.EndlessProfileData;
		EndlessAllow allowData = profile.GetAllowData(StageTableData.ChapterID);
		bool allowChallenge = allowData.AllowChallenge();
		EnterButton.interactable = allowChallenge;
		if (allowChallenge)
		{
			RefreshChallengeNum(allowData);
		}
		else
		{
			// The coroutine keeps running until a challenge becomes allowed or the object is
			// disabled.
			StartCoroutine(ProcessCountdown());
		}
	}

	/// <summary>
	/// 处理冷却时间倒计时
	/// </summary>
	/// <returns></returns>
	IEnumerator ProcessCountdown()
	{
		EndlessProfile profile = PlayerManager.AccountData.EndlessProfileData;
		EndlessAllow allowData = profile.GetAllowData(StageTableData.ChapterID);

		// Each tick checks for a recharge first. If that makes a challenge allowed within the
		// tick, the span is clamped to zero rather than showing a negative time.
		while (!allowData.AllowChallenge())
		{
			allowData.CheckRecharge();
			System.DateTime now = DateTimeHelper.GetLocalTime();
			// NextRefreshTime is parsed from a string every tick; DateTime.Parse throws on an
			// unreadable format.
			System.DateTime nextRechargeTime = System.DateTime.Parse(allowData.NextRefreshTime);
			System.TimeSpan span = nextRechargeTime - now;
			if (allowData.AllowChallenge())
			{
				span = System.TimeSpan.Zero;
			}

			ChallengeNumText.text = DateTimeHelper.SecondsToTimeString((int)span.TotalSeconds);

			yield return new WaitForSeconds(1f);
		}

		// After the wait ends, recharge is checked once more so the count shown is current.
		allowData.CheckRecharge();
		RefreshChallengeNum(allowData);
	}

	private void RefreshChallengeNum(EndlessAllow inAllowData)
	{
		// Shown as allowed count over the daily limit, for example 2/5.
		ChallengeNumText.text = inAllowData.AllowChallengeNum + "/" + GlobalSetting.Setting.EndlessStageDaliyNum;
	}

	private void OnEnable()
	{
		GameManager.Instance.SendMessage("EventTutorialStageListItemShow");
	}

	public void CheckUnlcok()
	{
		Player.PlayerManager playerSystem = GameManager.GetFramework<Player.PlayerManager>();
		// Tutorial stages count as unlocked; other stages ask the player manager by stage and
		// chapter ID.
		bool unlocked = _stageTableData.Tutorial ? true : playerSystem.IsStageUnlocked(_stageTableData.ID, _stageTableData.ChapterID);

		DetailButton.interactable = unlocked;
		EnterButton.interactable = unlocked;
		BWControl.Active = !unlocked;

		// The clear mark shows when the stage ID is at or below the highest passed adventure stage
		// ID. For example, passed ID 5 marks stages 4 and 5 but not 6.
		this.ClearImage.gameObject.SetActive(PlayerManager.AccountData.Player.PassedAdventureStageId >= _stageTableData.ID);

		// The row's own Button, if it has one, follows the same lock state.
		Button btn = GetComponent<Button>();
		if (btn != null)
		{
			btn.interactable = unlocked;
		}

		Debug.Log("Stage_" + _stageTableData.ID + " check unlock " + unlocked);
	}
}
