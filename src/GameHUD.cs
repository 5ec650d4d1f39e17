/*
 * Drives the in-stage heads-up display. Each frame it updates the distance label, toggles the
 * low-stamina warning, hides the pause button once a non-PvP boss dies, and ticks the PvP clock.
 * StartGame must run when a stage begins: it binds role icons, counters, element panels and the
 * stage or PvP header, and caches the start data that Update and UpdatePvpLeftTime use to tell PvP
 * apart. A game-over event sets a flag that blocks skill and pause input until the next StartGame.
 * Other components call its refresh and skill-board methods to push changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Buff;
using Drop;
using GameStage;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class GameHUD : BaseUiPanel
{
	/// <summary>
	/// True while the active skill board is visible; the board hides itself through its
	/// animation-end event.
	/// </summary>
	public bool IsActiveSkillBoardShow
	{
		get
		{
			return this.ActiveSkillBoardUi.gameObject.activeSelf;
		}
	}

	private void Awake()
	{
		// Counters read zero until OnItemUpdate fills them, and the QTE control starts hidden.
		this.ChestCountText.text = "0";
		this.KeyCountText.text = "0";
		this.QTEControl.gameObject.SetActive(false);
	}

	private void Start()
	{
	}

	private void Update()
	{
		// The label is rewritten only when the text differs, so an unchanged Text is not set again
		// every frame.
		string text = GameStageManager.Instance.Distance.ToString();
		if (this.LengthText != null && this.LengthText.text != text)
		{
			this.LengthText.text = text;
		}
		// Stamina ratio against the leader's maximum. For example, 20 of 100 gives 0.2, which is
		// below 0.25, so the warning plays unless the map is stopped or ended or a boss fight has
		// begun.
		float num = (float)GameStageManager.Instance.GameStage.CurrentDigSta / (float)GameStageManager.Instance.LeaderRole.MaxStamina;
		if (num < 0.25f && Map.Instance.State != Map.GameState.STOP && Map.Instance.State != Map.GameState.MAP_END && !GameStageManager.Instance.GameStage.IsBossFightStart)
		{
			MapAnimPanel.PlayAnim(MapAnimPanel.MapAnimEnum.STAMINA_WARNING);
		}
		else
		{
			MapAnimPanel.HideAnim(MapAnimPanel.MapAnimEnum.STAMINA_WARNING);
		}
		// Before StartGame caches the start data it is null, which counts as non-PvP here.
		if ((this._gameStartData == null || this._gameStartData.StartType != EGameStartType.PVP) && GameStageManager.Instance.GameStage.BossRole.IsDead)
		{
			this.PauseButton.SetActive(false);
		}
		this.UpdatePvpLeftTime();
	}

	private void OnEnable()
	{
		// Subscribing only while enabled pairs with OnDisable, so a disabled HUD gets no game-over
		// callback.
		GameManager.Instance.RegisterEvent("EventStageGameOver", this, new GameManager.EventCallback(this.OnGameOver));
	}

	private void OnDisable()
	{
		GameManager.Instance.UnRegisterEvent("EventStageGameOver", this);
	}

	public void RefreshElementUI()
	{
		this.ElementUI.OnRefresh();
		this.FightElementUI.OnRefresh();
	}

	public void RefershRoleIconUI()
	{
		this.LeaderRoleIconUI.RefreshBar();
		// Partner icons are matched in child order to the SelectRoleList entries after the first.
		// The leader's icon is refreshed above, and the loop stops early if there are fewer icons
		// than partners.
		RoleIconUI[] componentsInChildren = this.ListContainer.GetComponentsInChildren<RoleIconUI>();
		int count = GameStageManager.Instance.SelectRoleList.Count;
		for (int i = 0; i < count - 1; i++)
		{
			if (i >= componentsInChildren.Length)
			{
				break;
			}
			componentsInChildren[i].RefreshBar();
		}
	}

	public void ShowSKillBoard(GameObject inSkillBoard, Transform inPosition, string inSkillKey)
	{
		// Turning the board off and back on reruns its enable-time behaviour, so a board that is
		// already showing is triggered again.
		inSkillBoard.gameObject.SetActive(false);
		inSkillBoard.gameObject.SetActive(true);
		Text text;
		// The Text is cached per board, so GetComponentInChildren runs only on a board's first
		// use.
		if (!this._skillBoardMap.TryGetValue(inSkillBoard, out text))
		{
			text = inSkillBoard.GetComponentInChildren<Text>();
			this._skillBoardMap[inSkillBoard] = text;
		}
		text.text = WelviraLocalization.instance.Get(inSkillKey);
	}

	public void OnItemUpdate()
	{
		DropManager framework = GameManager.GetFramework<DropManager>();
		int num = 0;
		// Chests of all three kinds are shown as one total.
		num = framework.BronzeBoxCount + framework.SliverBoxCount + framework.GoldBoxCount;
		string text = num.ToString();
		if (text != this.ChestCountText.text)
		{
			this.ChestCountText.text = text;
			// Only on a change, the label is deactivated and reactivated so its enable-time
			// behaviour runs again as a change cue.
			this.ChestCountText.gameObject.SetActive(false);
			this.ChestCountText.gameObject.SetActive(true);
		}
		int num2 = 0;
		num2 = framework.KeyCount;
		string text2 = num2.ToString();
		if (text2 != this.KeyCountText.text)
		{
			this.KeyCountText.text = text2;
			this.KeyCountText.gameObject.SetActive(false);
			this.KeyCountText.gameObject.SetActive(true);
		}
	}

	public void StartGame()
	{
		// Clears the game-over lock left from a previous stage.
		this._isDisable = false;
		this.UpdateTeamMemberIcon();
		this.OnItemUpdate();
		// The header reads stage name, level and pattern; for example, "Cave", 3 and "B" give
		// "Cave 3-B".
		this.StageText.text = string.Concat(new object[]
		{
			Map.Instance.StageTableDatas.StageName,
			" ",
			Map.Instance.Level,
			"-",
			Map.Instance.PatternName
		});
		this.RefreshElementUI();
		this.RefershRoleIconUI();
		this.PlayerInfoUI.Reset();
		PvpMatchManager framework = GameManager.GetFramework<PvpMatchManager>();
		// Must be assigned before the PvP branch below; Update and UpdatePvpLeftTime read it every
		// frame from here on.
		this._gameStartData = GameStageManager.Instance.GameStartData;
		if (this._gameStartData == null || this._gameStartData.StartType != EGameStartType.PVP)
		{
			this.StageInfoRoot.SetActive(true);
			this.PauseButton.SetActive(true);
			this.PvpInfoRoot.SetActive(false);
			return;
		}
		this.StageInfoRoot.SetActive(false);
		this.PauseButton.SetActive(false);
		this.PvpInfoRoot.SetActive(true);
		// In PvP the header shows the defender's name from the match data.
		this.PvpEnemyNameText.text = framework.MatchData.DefenderInfo.Name;
	}

	public void UseSkill(RoleIconUI inRoleIcon)
	{
		// After game over, skill input is ignored until StartGame clears the flag.
		if (this._isDisable)
		{
			return;
		}
		UISound.Button();
		GameStageManager.Instance.GameStage.UseSkill(inRoleIcon);
	}

	public void Pause()
	{
		if (this._isDisable)
		{
			return;
		}
		UISound.Button();
		// Game time freezes here; PausePanel sets timeScale back to 1 on each way out.
		Time.timeScale = 0f;
		CanvasControl.Instance.ShowPanel<PausePanel>(PausePanel.Name);
	}

	public void ChangeRole(RoleIconUI inRoleUI)
	{
		// The sprite name is built from the role type; for example, type "3" gives "skill30".
		this.SkillIcon.sprite = SpriteHelper.GetSkillSprite("skill" + inRoleUI.Role.Type + "0");
	}

	public void ShowActiveSkillBoard(Role.RoleInfo inRoleInfo, Skill.SkillInfo inSkillInfo)
	{
		this.ActiveSkillBoardUi.Refresh(inRoleInfo, inSkillInfo);
	}

	public void ShowPassiveSkillBoard(Role.RoleInfo inRoleInfo, Skill.SkillInfo inSkillInfo)
	{
		PassiveSkillUI passiveSkillUI;
		// Only roles registered by UpdateTeamMemberIcon with a non-null passive UI show anything;
		// other roles are ignored.
		if (this.PassiveSkillUIs.TryGetValue(inRoleInfo.Type, out passiveSkillUI) && passiveSkillUI != null)
		{
			passiveSkillUI.Refresh(inSkillInfo);
			passiveSkillUI.gameObject.SetActive(true);
		}
	}

	private void OnGameOver(object inObject)
	{
		// Called through the EventStageGameOver subscription; StartGame clears the flag again.
		this._isDisable = true;
	}

	private IEnumerator ProcessShowBuffInfo()
	{
		for (;;)
		{
			// Polls once a second and never leaves the loop by itself, so it runs until its owner
			// stops it.
			yield return new WaitForSeconds(1f);
			if (GameStageManager.Instance.LeaderRole.RoleData != null)
			{
				if (GameStageManager.Instance.LeaderRole.Buffs.BuffControls.Count > 0)
				{
					this.MainPlayerBuffInfo.gameObject.SetActive(true);
					// Each Text component is looked up once and then kept in its field.
					if (this.MainPlayerBuffInfoText == null)
					{
						this.MainPlayerBuffInfoText = this.MainPlayerBuffInfo.GetComponentInChildren<Text>();
					}
					this.SetBuffInfo(this.MainPlayerBuffInfoText, GameStageManager.Instance.LeaderRole.Buffs);
				}
				else
				{
					this.MainPlayerBuffInfo.gameObject.SetActive(false);
				}
				// The partner is optional; without one, its buff panel stays hidden.
				if (GameStageManager.Instance.PartnerRole != null && GameStageManager.Instance.PartnerRole.Buffs.BuffControls.Count > 0)
				{
					this.PartnerBuffInfo.gameObject.SetActive(true);
					if (this.PartnerBuffInfoText == null)
					{
						this.PartnerBuffInfoText = this.PartnerBuffInfo.GetComponentInChildren<Text>();
					}
					this.SetBuffInfo(this.PartnerBuffInfoText, GameStageManager.Instance.PartnerRole.Buffs);
				}
				else
				{
					this.PartnerBuffInfo.gameObject.SetActive(false);
				}
			}
		}
	}

	private void SetBuffInfo(Text inText, BuffManager inBuffs)
	{
		// One line per buff in list order. A buff with neither skill info nor monster data leaves
		// a null slot, which string.Join writes as an empty line.
		string[] array = new string[inBuffs.BuffControls.Count];
		for (int i = 0; i < inBuffs.BuffControls.Count; i++)
		{
			BuffControl buffControl = inBuffs.BuffControls[i];
			if (buffControl.SkillInfo != null)
			{
				// The remaining time is truncated and then raised by one, so 2.3 seconds shows as
				// 3 and 0.4 shows as 1.
				array[i] = WelviraLocalization.instance.Get(buffControl.SkillInfo.SkillNameKey) + ":" + ((int)buffControl.LeftTime + 1).ToString();
			}
			else if (buffControl.MonsterTableData != null)
			{
				array[i] = WelviraLocalization.instance.Get(buffControl.MonsterTableData.SkillNameKey) + ":" + ((int)buffControl.LeftTime + 1).ToString();
			}
		}
		inText.text = string.Join("\n", array);
	}

	private void UpdatePvpLeftTime()
	{
		if (this._gameStartData == null || this._gameStartData.StartType != EGameStartType.PVP)
		{
			return;
		}
		PvpGameStage pvpGameStage = GameStageManager.Instance.GameStage as PvpGameStage;
		if (pvpGameStage == null)
		{
			return;
		}
		// Seconds are split into minutes and seconds with two digits each; for example, 125 gives
		// 02:05.
		string text = string.Format("{0:00}:{1:00}", pvpGameStage.GameLeftTime / 60, pvpGameStage.GameLeftTime % 60);
		this.PvpLeftTimeText.text = text;
	}

	private void UpdateTeamMemberIcon()
	{
		// Add below throws on a duplicate key, so the map is rebuilt from empty and every team
		// member's type must be distinct.
		this.PassiveSkillUIs.Clear();
		if (this.LeaderRoleIconUI != null)
		{
			this.LeaderRoleIconUI.Role = GameStageManager.Instance.LeaderRoleInfo;
			this.LeaderRoleIconUI.gameObject.SetActive(true);
			this.LeaderRoleIconUI.CharacterRoleData = GameStageManager.Instance.RoleDataMap[this.LeaderRoleIconUI.Role.Type];
			this.ChangeRole(this.LeaderRoleIconUI);
			this.PassiveSkillUIs.Add(this.LeaderRoleIconUI.Role.Type, this.LeaderRoleIconUI.PassiveSkillUI);
		}
		if (this.ListContainer != null && this.PartnerRoleIconPrefab != null)
		{
			// The partner count leaves out the leader, so a three-role team gives two icons, bound
			// to SelectRoleList[1] and [2].
			int num = GameStageManager.Instance.SelectRoleList.Count - 1;
			List<RoleIconUI> componentsInChildren = GameObjectExtensions.GetComponentsInChildren<RoleIconUI>(this.ListContainer.gameObject, this.PartnerRoleIconPrefab, num);
			for (int i = 0; i < num; i++)
			{
				// The returned list may hold fewer than num icons; the loop stops when they run
				// out.
				if (i >= componentsInChildren.Count)
				{
					break;
				}
				RoleIconUI roleIconUI = componentsInChildren[i];
				roleIconUI.Role = GameStageManager.Instance.SelectRoleList[i + 1];
				roleIconUI.CharacterRoleData = GameStageManager.Instance.RoleDataMap[roleIconUI.Role.Type];
				this.PassiveSkillUIs.Add(roleIconUI.Role.Type, roleIconUI.PassiveSkillUI);
			}
		}
	}

	/// <summary>
	/// Passed as the panel name, the same way PausePanel.Name is passed to ShowPanel.
	/// </summary>
	public const string Name = "UIPrefabs/HUD";

	public GameObject ItemSpritePrefab;

	public RoleIconUI LeaderRoleIconUI;

	public RoleIconUI PartnerRoleIconPrefab;

	public LayoutGroup ListContainer;

	public Text ChestCountText;

	public Text KeyCountText;

	public Text LengthText;

	public Text StageText;

	public Image SkillIcon;

	public EnemyHpBarControl EnemyHpBarControl;

	public List<DoorTips> DoorTipsList;

	public GameObject PlayerSkillBoard;

	public GameObject EnemySkillBoard;

	public GameObject PartnerSkillBoard;

	public GameObject StageInfoRoot;

	public GameObject PvpInfoRoot;

	public GameObject PauseButton;

	public Text PvpEnemyNameText;

	public Text PvpLeftTimeText;

	/// <summary>
	/// Maps a role type to that role's passive skill board; UpdateTeamMemberIcon rebuilds it.
	/// </summary>
	public Dictionary<string, PassiveSkillUI> PassiveSkillUIs = new Dictionary<string, PassiveSkillUI>();

	public PlayerActiveSkillBoardUI ActiveSkillBoardUi;

	public GameObject MainPlayerBuffInfo;

	public GameObject PartnerBuffInfo;

	public GamePlayerInfoUI PlayerInfoUI;

	public QTEControl QTEControl;

	public ElementUI ElementUI;

	public ElementUI FightElementUI;

	public CharacterHpUiManager HpUiManaager;

	/// <summary>
	/// Null until StartGame; null is treated as a non-PvP stage.
	/// </summary>
	private GameStartData _gameStartData;

	private Text MainPlayerBuffInfoText;

	private Text PartnerBuffInfoText;

	private Dictionary<GameObject, Text> _skillBoardMap = new Dictionary<GameObject, Text>();

	/// <summary>
	/// True from game over until the next StartGame.
	/// </summary>
	private bool _isDisable;
}
