/*
 * Runs a timed PvP raid stage. GameStart pools the leader's stamina, fills dig stamina, sets a
 * 120-second clock and a fresh MatchResult, prepares the map and UI, and starts the intro
 * animation; the clock starts ticking only when that animation ends. PvP roles, containers and the
 * main castle register through OnPvpObjectSpawn. Hits on them update damage rates in MatchResult,
 * and their deaths mark them destroyed. Destroying the main castle wins; running out of time, the
 * leader dying or leaving the screen loses. Either result goes through GameOver, which stops
 * coroutines, reports MatchResult to the PvP match manager and shows the response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Game.Character;
using Role;
using Pvp;
using GameStage;
using Player;
using SyreVik.Framework;
using Drop;
using SyreVik.Util;
using SyreVik.UI;
using SyreVik.UUI;
using NewbieGuide;

public class PvpGameStage : BaseGameStage
{
	/// <summary>
	/// Counts down once per second in UpdateGameTick and can drop below zero; read it through
	/// GameLeftTime.
	/// </summary>
	private int _gameLeftSeconds = 0;

	/// <summary>
	/// Keeps the UpdateGameTick loop running; set when the start animation ends.
	/// </summary>
	public bool IsGameRunning = false;

	public PvpMainCastleControl MainCastleControl = null;

	public List<PvpRoleControl> PvpRoleControls = new List<PvpRoleControl>();
	public List<PvpContainerControl> PvpContainers = new List<PvpContainerControl>();

	private PlayerManager _playerManager;
	public PlayerManager PlayerManager
	{
		get { return _playerManager ?? (_playerManager = GameManager.GetFramework<PlayerManager>()); }
	}

	/// <summary>
	/// Recreated on every GameStart and filled by the hit, death and result handlers before
	/// ProcessEndGame sends it.
	/// </summary>
	public Pvp.PvpMatchResultData MatchResult;

	/// <summary>
	/// Repeats the stamina setup of the other stages, but does its own map, audio and UI start
	/// instead of calling base.GameStart.
	/// </summary>
	public override void GameStart()
	{
		LeaderRole.MaxStamina = 0;
		float staminaSum = 0.0f;

		foreach(var roleData in GameStageManager.Instance.RoleDataMap.Values) 
		{
			staminaSum += roleData.RoleInfo.CurrentAttrib.Stamina;
		}
		this.LeaderRole.MaxStamina = (int)staminaSum;
		this.LeaderRole.Stamina = this.LeaderRole.MaxStamina;
		this.LeaderRole.Sp = 0.0f; 	//Mana is 0 on Game Start

		this._gameLeftSeconds = 120;


		MatchResult = new Pvp.PvpMatchResultData ();

		Map.Instance.TutorialReset();
		Map.Instance.RegisterOutScreenEvent(this.OnOutScreen);

		// Dig stamina starts full at the leader's pooled stamina and uses the leader's StaminaReg
		// as its regeneration rate.
		this.TotalDigSta = LeaderRole.MaxStamina;
		this.DigStaRegPerSec = LeaderRole.StaminaReg;
		this.CurrentDigSta = TotalDigSta;

		this._oldCameraSize = this.GameCamera.orthographicSize;
		this._oldCameraPosition = this.GameCamera.transform.position;
		// Excludes the leader; this count bounds the icon loop in ProcessPlayerDead.
		this._partnerCount = GameStageManager.Instance.SelectRoleList.Count - 1;

		// Without stage data, the map, UI, start animation and attribute check never run, so the
		// clock never starts.
		if (GameStartData.StageTableData == null)
		{
			Debug.LogWarning("BaseGameStage.Start: But StageTableData is null.");
			return;
		}

		Map.Instance.StageTableDatas = GameStartData.StageTableData;

		Map.Instance.OnGameStart(GameStartData);

		Map.Instance.IsTutorialOutScreenPanelShow = false;

		UISound.FadeInBGM("pvp_game");

		UIControl.s_UIControl.ShowGameUI ();
		UIControl.s_UIControl.GameHUD.StartGame ();

		//Move Nodes
		SetNodePosition(Map.Instance.Generator.RealBlocksMap[0]);

		//Play StartAnimation
		StartCoroutine(ProcessStartAnimation());

		//Role Attribute auto increase related stuffs.
		PvpRoleAttribCheck();
	}

	/// <summary>
	/// For each PvP role, collects the RoleInfo of every PvP role whose block lies within one cell
	/// on both axes, the role itself included. For example, roles at (2,3) and (3,4) count for each
	/// other, while a role at (4,3) does not count for (2,3). Attributes are then rebuilt from that
	/// group, MaxHp is raised by MaxHpRate percent (200 with rate 25 becomes 250), and the
	/// control's Hp is refilled to the new maximum.
	/// </summary>
	private void PvpRoleAttribCheck()
	{
		List<Role.RoleInfo> checkInfos = new List<Role.RoleInfo>();

		foreach( var role in PvpRoleControls)
		{
			foreach(var checkRole in PvpRoleControls)
			{
				if (Mathf.Abs(role.OwnerBlock.Locate.x - checkRole.OwnerBlock.Locate.x) <= 1.0f && 
					Mathf.Abs(role.OwnerBlock.Locate.y - checkRole.OwnerBlock.Locate.y) <= 1.0f)
				{
					checkInfos.Add(checkRole.RoleData.RoleInfo);
				}
			}

			if (checkInfos.Count != 0)
			{
				
				role.RoleData.RoleInfo.ResetAttrib(true , checkInfos, true);
				role.RoleData.CurrentAttrib.MaxHp = role.RoleData.CurrentAttrib.MaxHp * (1.0f + role.RoleData.CurrentAttrib.MaxHpRate / 100.0f);
				role.Hp = (int)(role.RoleData.CurrentAttrib.MaxHp);
				if (role.RoleData.Hp > role.RoleData.CurrentAttrib.MaxHp)
				{
					role.RoleData.Hp = (int)role.RoleData.CurrentAttrib.MaxHp;
				}
			}
			
			role.SuccubusAuraCheck();

			// The list is reused, so it is emptied before the next role is checked.
			checkInfos.Clear();
		}
	}

	/// <summary>
	/// Unregisters before reporting the loss, so the handler is already detached when GameOver
	/// runs.
	/// </summary>
	private void OnOutScreen()
	{
		Map.Instance.UnRegisterOutScreenEvent();
		OnGameResult(false);
	}

	/// <summary>
	/// Null entries are skipped.
	/// </summary>
	protected void ResetAllPvpPlayerSkill()
	{
		foreach( var role in PvpRoleControls)
		{
			if (role == null)
			{
				continue;
			}
			role.StopAllCoroutines();
			role.SkillClear();
		}
	}

	public override void GameOver()
	{
		Debug.Log("PvpGameStage.GameOver");

		// Stops the tick loop and any dig or fight coroutines on this stage. The result display
		// started later by ProcessEndGame's callback is not affected.
		StopAllCoroutines();

		ResetAllRolesSkill();
		ResetAllPvpPlayerSkill();
	
		Map.Instance.State = Map.GameState.STOP;

		//Show StageResult and it handles OnGameOver
		ProcessEndGame(MatchResult);


		//Reset this game stage
		Reset();
	}

	/// <summary>
	/// The processor lives on a child of this stage, and the coroutine waits until its Begin
	/// finishes.
	/// </summary>
	protected IEnumerator ProcessReusltShow(ResponsePvpEndMatch inResponse)
	{
		GameObject obj = new GameObject("PvpGameStageResult");
		obj.transform.SetParent(gameObject.transform, false);
		var resultProcessor = obj.AddComponent<PvpGameResultProcessor>();
		resultProcessor.Init(inResponse);
		yield return resultProcessor.Begin();
	}

	protected void ProcessEndGame(PvpMatchResultData inResultData)
	{
		if (inResultData.AttackerWin)
		{
			UISound.Play(3, "rrd_boss_clear");
		}
		// The callback passed here starts the result display on this stage with the response it
		// receives.
		GameManager.GetFramework<PvpMatchManager>().RequestPvpEndMatch(inResultData, (bool inResult, ResponsePvpEndMatch inResponse) =>
			{
			StartCoroutine(ProcessReusltShow(inResponse));
			}
		);

	}

	public int GameLeftTime
	{
		get 
		{
			// Clamps the counter at zero, so a negative count is reported as 0.
			return Mathf.Clamp(_gameLeftSeconds, 0 ,int.MaxValue);
		}
	}

	/// <summary>
	/// Checks for a loss, waits one second, then decrements. Starting from 120, the check sees 0 on
	/// the 121st pass.
	/// </summary>
	private IEnumerator UpdateGameTick()
	{
		while (IsGameRunning)
		{
			OnGameTick();
			yield return new WaitForSeconds(1.0f);
			_gameLeftSeconds--;
		}
	}

	protected override void OnStartAnimationEnd()
	{
		IsGameRunning = true;
		StartCoroutine(UpdateGameTick());
	}

	public void OnGameTick()
	{
		if (IsGameLose())
		{
			OnGameResult(false);
		}
	}

	/// <summary>
	/// Records the outcome and the remaining seconds before GameOver sends MatchResult.
	/// </summary>
	private void OnGameResult(bool inWin)
	{
		MatchResult.AttackerWin = inWin;
		MatchResult.LeftTimeSeconds = GameLeftTime;
		GameOver();
	}

	private bool IsGameLose()
	{
		return GameLeftTime <= 0 || LeaderRole.IsDead;
	}

	/// <summary>
	/// A dead leader ignores clicks. While the leader is fighting or using a skill, the click also
	/// drops queued moves. Otherwise the queue is replaced with only this block and processed at
	/// once.
	/// </summary>
	public override void OnMapBlockClicked(Block inBlock)
	{	
		Debug.Log(inBlock.name + " clicked.");
		
		if (LeaderRole.IsDead)
		{
			Debug.Log("Player dead , return");
			return;
		}
		
		if (LeaderRole.IsFighting || LeaderRole.IsSkillUsing)
		{
			Debug.LogWarning("LeaderRole IsFighting is true.");
			_actionQueue.Clear();	//no need to move when skill
			return;
		}
		
		if (!LeaderRole.CanMove)
		{
			Debug.LogWarning("LeaderRole BuffControl.CanMove is false!");
			return;
		}
		
		_actionQueue.Clear();
		_actionQueue.Enqueue(inBlock);
		
		ProcessNextAction();
	}

	protected override void ProcessGetItem(Nugget inNugget)
	{
		Drop.DropManager dropManager = GameManager.GetFramework<Drop.DropManager>();
		dropManager.OnItemGet(inNugget);

		UIControl.s_UIControl.GameHUD.RefreshElementUI();
	}


	/// <summary>
	/// A block holding a live, unfrozen control is attacked instead of dug. A boss starts the
	/// tap-fight loop unless one is already running; other monsters take one hit if the leader can
	/// attack.
	/// </summary>
	public override void Dig()
	{
		TurnFace(_nowDigBlock.GridNode);

		if (_nowDigBlock.HoldControl != null && _nowDigBlock.IsFreeze == false)
		{	//if Block has create Monster, Attack the Monster
			if (_nowDigBlock.HoldControl.IsBoss)
			{
				if (LeaderRole.IsFighting == false)
				{
					_actionQueue.Clear();
					StartCoroutine(ProcessTapFighting(_nowDigBlock));
				}
			}
			else
			{
				if ( LeaderRole.CanAttackEnemy )
					StartCoroutine(ProcessTapMonster(_nowDigBlock));
			}
			return;
		}

		LeaderRole.IsDigging = true;

		// Required dig stamina is DigCostRate times the block's DigCost, so rate 1.5 and cost 10
		// need 15; heal, portal and stamina-free blocks are exempt. When stamina is short, a sound
		// and an effect play and IsDigging is set back to false.
		if (this.CurrentDigSta < (this.GameStartData.StageTableData.DigCostRate * _nowDigBlock.BlockTableData.DigCost) 
			&& !_nowDigBlock.BlockTableData.IsHeal && !_nowDigBlock.IsPortal && !_nowDigBlock.BlockTableData.StaminaFree)
		{
			LeaderRole.IsDigging = false;

			UISound.Play(30, "rrd_sta_not_enough");
			
			GameObject InjuryFxPrefab = ResourceHelper.LoadPrefab<GameObject>("fx/fx_undick");
			InjuryFxPrefab.transform.SetParent(_nowDigBlock.transform, false);
			InjuryFxPrefab.transform.localPosition = new Vector3(0,0,-1);

			return;
		}

		// A block with no life left that is neither undiggable nor frozen is not dug again.
		if (_nowDigBlock.Life <= 0 && !_nowDigBlock.CantDig && !_nowDigBlock.IsFreeze )
		{			
			return;
		}

		StartCoroutine(ProcessDig());
	}

	/// <summary>
	/// Portals are used with one BeDug call, with no animation and no stamina cost.
	/// </summary>
	override protected IEnumerator ProcessDig()
	{
		if (_nowDigBlock.IsPortal)
		{
			// just to use portal
			_nowDigBlock.BeDug(1);
			
			yield break;
		}
		
		LeaderRole.Play("dick");

		_nowDigBlock.BeDug(1);

		//display Stamina - Red Digit
		//Stamina cost when open the block
		if (_nowDigBlock != null && _nowDigBlock.BlockTableData != null && !_nowDigBlock.BlockTableData.StaminaFree && !_nowDigBlock.CantDig)
		{
			// Convert.ToInt32 rounds to the nearest integer with ties to even, so 10 × 1.25 = 12.5
			// costs 12, while the check in Dig compares against the unrounded 12.5.
			int digCost = System.Convert.ToInt32(_nowDigBlock.BlockTableData.DigCost * this.GameStartData.StageTableData.DigCostRate);
			GameStageManager.Instance.ShowTipNumber(-digCost, Color.yellow, GameStageManager.Instance.LeaderRole.transform);

			DigStaAdd(-digCost);
		}
		_nowDigBlock = null;
		
		while (LeaderRole.IsPlaying("dick") || LeaderRole.IsPlaying("dick01"))
		{
			yield return new WaitForEndOfFrame();
		}
		
		LeaderRole.IsDigging = false;
		
		LeaderRole.Play("idle");

		// The queue continues only while dig stamina is left after this dig's cost.
		if (CurrentDigSta > 0)
		{
			ProcessNextAction();
		}
	}

	/// <summary>
	/// Boss sequences are empty in this mode.
	/// </summary>
	override public IEnumerator ProcessBoss(BossRoleControl inBoss)
	{
		yield break;
	}

	public override IEnumerator ProcessMovePlayerToBoss(Block inBlock)
	{
		yield break;
	}

	/// <summary>
	/// Makes one hit per call and is skipped while either side is reviving; passive skills fire
	/// after the attack animation ends.
	/// </summary>
	override public IEnumerator ProcessTapMonster(Block _nowDigBlock)
	{
		if (_nowDigBlock.HoldControl.IsReviving || LeaderRole.IsReviving)
			yield break;
		
        UISound.Play(6, LeaderRole.RoleData.RoleLevelTableData.Sound);
		
		LeaderRole.Play("atk");
		
		_nowDigBlock.HoldControl.ProcessOnHit(new AttackData(LeaderRole, _nowDigBlock.HoldControl));
		while (LeaderRole.IsPlaying("atk"))
		{
			yield return new WaitForEndOfFrame();
		}

		LeaderRole.Play("idle");
		DoPartyAndSelfPassiveSkill(LeaderRole);
	}		

	/// <summary>
	/// Loops once per frame while the block still holds its control, attacking only on frames where
	/// IsClick is set and the leader may attack. IsClick is reset every frame, so each click gives
	/// at most one attack. When the control is gone, fighting ends and the enemy reference is
	/// cleared.
	/// </summary>
	override public IEnumerator ProcessTapFighting(Block _nowDigBlock)
	{
		if (LeaderRole.IsFighting) yield break;
		
		LeaderRole.IsFighting = true;

		ResetAction();
		
		LeaderRole.Play("idle");
		
		LeaderRole.EnemyRoleControl = _nowDigBlock.HoldControl;
		LeaderRole.PrcoessTrunFace(LeaderRole.EnemyRoleControl);
		
		while (_nowDigBlock.HoldControl != null)
		{
			Debug.Log("Player Attack");
			
			if (LeaderRole.CanAttackEnemy && LeaderRole.CanAttack && IsClick)
			{
				Debug.Log("Player Normal Attack");
				
                UISound.Play(6, LeaderRole.RoleData.RoleLevelTableData.Sound);
				
				LeaderRole.Play("atk");
				
				LeaderRole.EnemyRoleControl.ProcessOnHit(new AttackData(LeaderRole, LeaderRole.EnemyRoleControl));

				DoPartyAndSelfPassiveSkill(LeaderRole);
			}
			else
			{
				Debug.Log("LeaderRole Can't Attack Enemy");
			}
			
			IsClick = false;
			
			yield return new WaitForEndOfFrame();

			Debug.Log("Tap Fighting Click is true");
		}
		
		Debug.Log("MonsterDead RoleControl EnemyRoleControl Set to null");
		
		LeaderRole.EnemyRoleControl = null;
		
		LeaderRole.IsFighting = false;
	}

	/// <summary>
	/// Guarded against running twice at once. Sets the leader and every partner to zero Hp and
	/// plays their death, greys the partner icons, and waits for the leader's death animation plus
	/// one second. Ending the match is left to the tick, which checks LeaderRole.IsDead.
	/// </summary>
	override public IEnumerator ProcessPlayerDead()
	{
		
		if (IsProcessPlayerDeath)
		{
			Debug.LogWarning("Already in process player death");
			yield break;
		}
		
		if (LeaderRole == null)
			yield break;
		
		Debug.Log("ProcessPlayerDead");			
		
		IsProcessPlayerDeath = true;
		LeaderRole.Hp = 0;
		
		LeaderRole.Play("death");
		UISound.Play(5, LeaderRole.RoleData.RoleLevelTableData.DieSound);

		foreach (var partner in PartnerRoles)
		{
			partner.Hp = 0;
			partner.StopAllCoroutines();
			partner.Play("death");
			UISound.Play(9, partner.RoleData.RoleLevelTableData.DieSound);
		}
		
		RoleIconUI[] partnerRoleIcons = UIControl.s_UIControl.GameHUD.ListContainer.GetComponentsInChildren<RoleIconUI>();

		for (int i = 0; i < _partnerCount; i++)
		{
			// Icons beyond those found in the HUD are skipped.
			if (i >= partnerRoleIcons.Length) continue;
			
			partnerRoleIcons[i].BlackAndWhiteControl.Active = true;
			partnerRoleIcons[i].SpIconAnimator.gameObject.SetActive(false);
			partnerRoleIcons[i].SpFullAnimator.gameObject.SetActive(false);
		}
		
		yield return StartCoroutine(LeaderRole.ProcessPlayAndWait("death"));
		
		Map.Instance.SkillBackground.gameObject.SetActive(false);
		
		yield return new WaitForSeconds(1.0f);
		
		Debug.Log("ProcessPlayerDead.GameOver");
		
		IsProcessPlayerDeath = false;
	}

	override public IEnumerator PrcoessBossDead()
	{
		yield break;
	}

	/// <summary>
	/// Only sets the map state.
	/// </summary>
	public override void OnMapEndNotify()
	{
		Map.Instance.State = Map.GameState.MAP_END;
	}


	/// <summary>
	/// Roles and containers are marked destroyed and removed from their lists, and containers also
	/// record full damage. The main castle records full damage and is the one death that wins the
	/// match.
	/// </summary>
	public override void OnPvpObjectDead(BaseRoleControl inRoleControl)
	{
		switch(inRoleControl.ControlType)
		{
		case ECharacterControlType.PvpRole:
			PvpRoleControl role = inRoleControl as PvpRoleControl;
			if (role != null)
			{
				MatchResult.SetDestroyed(role.PvpObjectData);
				PvpRoleControls.Remove(role);
			}
			break;

		case ECharacterControlType.PvpContainer:
			PvpContainerControl container = inRoleControl as PvpContainerControl;
			if (container != null)
			{
				MatchResult.SetDestroyed(container.PvpObjectData);

				Pvp.PvpRobbedResult result = MatchResult.FindOrCreateContainerResult(container.PvpObjectData);
				result.DamgeRate = 1.0f;

				PvpContainers.Remove(container);

			}
			break;

		case ECharacterControlType.PvpMainCastle:
			PvpMainCastleControl mainCastle = inRoleControl as PvpMainCastleControl;
			if (mainCastle != null)
			{
				Pvp.PvpRobbedResult result = MatchResult.FindOrCreateContainerResult(mainCastle.PvpObjectData);
				result.DamgeRate = 1.0f;

				MatchResult.SetDestroyed(mainCastle.PvpObjectData);

				MainCastleControl = null;
				OnGameResult(true);
			}
			break;
		}
	}

	/// <summary>
	/// Registers each spawned PvP object by control type; a newly spawned main castle replaces any
	/// earlier one.
	/// </summary>
	public override void OnPvpObjectSpawn(BaseRoleControl inRoleControl)
	{
		switch(inRoleControl.ControlType)
		{
		case ECharacterControlType.PvpRole:
			PvpRoleControls.Add(inRoleControl as PvpRoleControl);
			break;
			
		case ECharacterControlType.PvpContainer:	
			PvpContainers.Add(inRoleControl as PvpContainerControl);
			break;
			
		case ECharacterControlType.PvpMainCastle:
			MainCastleControl = inRoleControl as PvpMainCastleControl;
			break;
		}
	}

	/// <summary>
	/// Damage rate is (MaxHp - Hp) / MaxHp clamped to 0..1, so MaxHp 500 and Hp 350 give 0.3. Hits
	/// on PvP roles record nothing.
	/// </summary>
	public override void OnPvpObjectHit(BaseRoleControl inRoleControl)
	{
		switch (inRoleControl.ControlType)
		{
		case ECharacterControlType.PvpRole:

			break;
			
		case ECharacterControlType.PvpMainCastle:
			MatchResult.MainCastleResult.DamgeRate = (float)(inRoleControl.MaxHp - inRoleControl.Hp) / (float)inRoleControl.MaxHp;
			MatchResult.MainCastleResult.DamgeRate = Mathf.Clamp(MatchResult.MainCastleResult.DamgeRate, 0.0f, 1.0f);
			break;
			
		case ECharacterControlType.PvpContainer:
			PvpObjectData data = (inRoleControl as PvpContainerControl).PvpObjectData;
			Pvp.PvpRobbedResult result = MatchResult.FindOrCreateContainerResult(data);
			result.DamgeRate = (float)(inRoleControl.MaxHp - inRoleControl.Hp) / (float)inRoleControl.MaxHp;

			result.DamgeRate = Mathf.Clamp(result.DamgeRate, 0.0f, 1.0f);
			break;
		}
	}
}
