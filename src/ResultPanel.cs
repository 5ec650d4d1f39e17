/*
 * Shows the end-of-stage result and passes it on. Refresh takes the result data and state from a
 * processor. DisplayResult then clears old item entries, fills in the distance labels and starts
 * ProcessResult. Outside PVP, that coroutine applies the thief aura, animates currency, copies
 * currency, roles and pickups into the result data, and spawns item entries one at a time.
 * OnEndGameStage then reveals the leave buttons, and the leave methods report the chosen exit
 * through OnFinish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

using SyreVik;
using SyreVik.UUI;
using SyreVik.Framework;
using SyreVik.Util;
using SyreVik.Localization;

using Player;
using Item;
using Game;
using GameStage;
using Role;
using Drop;

public class ResultPanel : BaseUiPanel
{
	public const string Name = "UIPrefabs/ResultPanel";

	public Action<EResultLeave> OnFinish;

    public ItemUI ItemUIPrefab;
	public GameObject ItemContent;	/// for drop-items

	public Text ExpText;
	public Text NowLengthText;
	public Text BestLengthText;
	public Text Money;
	public Text SkillMoney;

	public ResultCurrencyUI CurrencyUI;

	public GameObject HomeButton;
	public GameObject RestartButton;
	public GameObject StageListButton;

	EResultState ResultState;
	GameResultData _gameResultData;

	void Start()
	{
		// The prefab's parent is the template entry that ProcessResult clones for each item. It
		// stays hidden so that only its clones are shown.
		ItemUIPrefab.transform.parent.gameObject.SetActive(false);
	}

	public void Refresh (BaseGameResultProcessor inProcessor)
	{
		UISound.SetMusicVolume(0.5f);

		// The buttons stay hidden until OnEndGameStage finishes, so the player cannot leave or
		// restart while results are still being processed.
		SetButtonMenuActive(false);

        _gameResultData = inProcessor.ResultData;
        ResultState = inProcessor.ResultState;

		SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialResultPanelShow");

        transform.SetAsLastSibling();

        DisplayResult();
    }

	void ProcessResultState()
	{
		DropManager dropManager = GameManager.GetFramework<DropManager>();
		// A dead result clears the pickups and zeroes the currency before ProcessResult reads
		// them. As a result, no items and no currency are shown.
		if (ResultState == EResultState.Dead)
		{
			dropManager.PickUpList.Clear();
			GameStageManager.Instance.Currency = Currency.Zero;
		}
	}

	void DisplayResult()
	{
		ProcessResultState();

		// destroy item ui
		for (int i = ItemContent.transform.childCount - 1; i >= 0; i--)
		{
			// The loop walks backwards so that removing a child keeps the lower indexes valid, and
			// it skips the hidden template. Detaching the child before Destroy, which Unity defers
			// to the end of the frame, removes it from the hierarchy at once.
			Transform child = ItemContent.transform.GetChild(i);
			if (ItemUIPrefab.transform.parent == child)
				continue;

			child.SetParent(null);
			GameObject.Destroy(child.gameObject);
		}

		UICommon.SetLabel(NowLengthText, GameStageManager.Instance.Distance.ToString());

		// Best shows the larger of the stored score and this run's distance. For example, score
		// 120 and distance 90 show 120, while distance 150 shows 150.
		if (GameManager.GetFramework<PlayerManager>().Score > GameStageManager.Instance.Distance)
			UICommon.SetLabel(BestLengthText, GameManager.GetFramework<PlayerManager>().Score.ToString());
		else
			UICommon.SetLabel(BestLengthText, GameStageManager.Instance.Distance.ToString());

		UICommon.SetLabel(Money, "0");
        CurrencyUI.Reset();

		StartCoroutine(ProcessResult());

		UICommon.SetActive(SkillMoney, false);
	}

	IEnumerator ProcessResult()
	{
		// PVP skips the whole reward sequence and goes straight to OnEndGameStage.
		if (Map.Instance.GameStartDatas.StartType != EGameStartType.PVP)
		{
			yield return new WaitForSeconds(0.5f);

			// The aura runs before the currency is read, so the animated total already includes
			// its bonus.
			CheckThiefAura();
			Currency showMoney = GameStageManager.Instance.Currency;

			yield return CurrencyUI.ShowResultProcess(showMoney);

			_gameResultData.Currency = showMoney;
            _gameResultData.StartType = Map.Instance.GameStartDatas.StartType;
			UICommon.SetLabel(ExpText, _gameResultData.Exp.ToString());
			GameStageManager.Instance.Exp = 0;

			DropManager dropManager = GameManager.GetFramework<DropManager>();

			//Add Skill Role
			foreach (RoleInfo role in GameStageManager.Instance.SelectRoleList)
			{
				var roleType = role.Type;
				_gameResultData.TeamRoleList.Add(roleType);
			}

			foreach (ItemData item in dropManager.PickUpList)
			{
				_gameResultData.Items.Add(item);
				// Every pickup is added to the result data, but only items whose table data has
				// IsItemCount get an entry on screen.
				if (!item.ItemTableData.IsItemCount)
					continue;

				GameObject theItemObject = GameObject.Instantiate(ItemUIPrefab.transform.parent.gameObject) as GameObject;

				theItemObject.SetActive(true);
				UISound.Play("result_item");
				ItemUI theItemUI = (ItemUI)theItemObject.GetComponentInChildren<ItemUI>();
				// Each clone goes under the template's own parent. Passing false keeps the clone's
				// local position and scale.
				theItemObject.transform.SetParent(ItemUIPrefab.transform.parent.parent, false);
				theItemUI.Data = item;
				theItemUI.Refresh(4);

				yield return new WaitForSeconds(0.3f);
			}
		}

		OnEndGameStage(_gameResultData);
	}

    void OnEndGameStage(GameResultData inResultData)
    {
        PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();

		if (Map.Instance.GameStartDatas.StartType != EGameStartType.PVP)
		{

	        // A null response shows an error and reveals only the home button, so restart and
	        // stage list stay hidden.
	        playerManager.RequestEndGameStage(inResultData, (inResponse) => {
			    if (inResponse != null)
				{
					SetButtonMenuActive(true);
				}
				else
				{
	                MessageBox.ShowMessage("Error", "SaveDataToServer Failed.Energy not enough", null);
					if(HomeButton != null)	HomeButton.SetActive(true);
				}

				SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialSaveDataToServer");
	        });
		}
		else
		{
			SetButtonMenuActive(true);
		}
    }

	void SetButtonMenuActive(bool active)
	{
		UICommon.SetActive(HomeButton, active);
		// Stage list and restart also need the tutorial to be finished, while home follows active
		// alone.
		UICommon.SetActive(StageListButton, active && GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
		UICommon.SetActive(RestartButton, active && GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
	}
	
    public void Restart()
    {
        GameStageManager gameStageManager = GameManager.GetFramework<GameStageManager>();
        GameStartData gameStartData = gameStageManager.GameStartData;

        if (gameStartData.StartType == EGameStartType.PVP)
        {
            return;
        }

        UISound.Button();

        // The player needs at least the stage's energy cost. With less, a message is shown and the
        // panel stays open.
        if (GameManager.GetFramework<PlayerManager>().AccountData.Player.Energy < gameStartData.StageTableData.Energy)
        {
            MessageBox.ShowMessage(string.Empty, WelviraLocalization.instance.Get("NO_ENERGY"), () => { });
            return;
        }

		// The panel closes before the request. If the start is refused, BackToMain leaves normally
		// and reports BackToMain.
		ClosePanel();

        GameManager.GetFramework<PlayerManager>().RequestStartGameStage(gameStartData, (isOK) =>
		{
            if (isOK)
			{
            	Map.Instance.OnGameOver();

				gameStageManager.RestartGame(gameStartData);
				SendFinishEvent(EResultLeave.Restart);
			}
			else
			{
				BackToMain();
			}
        });

		return;
    }

    public void BackToStageList()
	{
        UISound.Button();
		Leave();
		SendFinishEvent(EResultLeave.BackToStage);
	}

    public void BackToMain()
	{
        UISound.Button();
		Leave();
		
		SendFinishEvent(EResultLeave.BackToMain);
    }

    void Leave()
    {
		MapAnimPanel.Close();
        ClosePanel();
        UISound.SetMusicVolume(1f);
    }

	void SendFinishEvent(EResultLeave inLeave)
	{
		if(OnFinish!=null)
			OnFinish(inLeave);
	}

	// check thief aura skill
	void CheckThiefAura()
	{
		// The role is matched by this type string. If there is no such role, or its aura does not
		// trigger, the currency is left unchanged.
		BaseRoleControl thiefRole = GameStageManager.Instance.GameStage.PartyRoles.Find(x => x.RoleData.RoleInfo.Type == "2");
		if (thiefRole != null)
		{
			if (thiefRole.RoleSkill.CheckAuraTrigger())
			{
				// Each currency is scaled by 1 + Value/100 and truncated to an int. For example,
				// Value 20 turns Water 7 into (int)8.4 = 8.
				GameStageManager.Instance.Currency.Water = (int)(GameStageManager.Instance.Currency.Water*(1 + (thiefRole.RoleSkill.AuraSkill.Value / 100f)));
				GameStageManager.Instance.Currency.Wood = (int)(GameStageManager.Instance.Currency.Wood*(1 + (thiefRole.RoleSkill.AuraSkill.Value / 100f)));
				GameStageManager.Instance.Currency.Fire = (int)(GameStageManager.Instance.Currency.Fire*(1 + (thiefRole.RoleSkill.AuraSkill.Value / 100f)));
				GameStageManager.Instance.Currency.Light = (int)(GameStageManager.Instance.Currency.Light*(1 + (thiefRole.RoleSkill.AuraSkill.Value / 100f)));
				GameStageManager.Instance.Currency.Dark = (int)(GameStageManager.Instance.Currency.Dark*(1 + (thiefRole.RoleSkill.AuraSkill.Value / 100f)));

				DropManager dropManager = GameManager.GetFramework<DropManager>();
				// By this point the currency has already been raised; only the pickup sync is
				// skipped when there is no drop manager.
				if (dropManager == null)
					return;

				dropManager.PickUpCurrencyReset(GameStageManager.Instance.Currency);
			}
		}
	}
}
