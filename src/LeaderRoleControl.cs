/*
 * Controls the player's leader character in combat. Assigning RoleData sums stamina and stamina
 * regen across the team, fills stamina, and adds the leader's role and partner skills. Hp and Sp
 * read and write that role data, and writing Hp also refreshes the HP bar. Incoming hits pass
 * through several checks that absorb them for zero damage before Hp is reduced. On death, either a
 * death-triggered passive runs, or the stage's player-dead coroutine and AliveCheck start. Reset
 * clears fight state and coroutines, and the animation helpers choose between two variants of the
 * attack and run clips.
 */
using UnityEngine;
using System.Collections.Generic;
using SyreVik.Util;
using Role;
using Attrib;
using Skill;
using SmoothMoves;
using Game.Character;
using GameStage;
using SyreVik.Framework;
using UI;

public class LeaderRoleControl : BaseRoleControl
{
	public bool IsBossDead = false; //for game stage use
	public List< CharacterRoleData > PartnerDatas = new List< CharacterRoleData >();
	public List< PartnerRoleControl > Partners = new List< PartnerRoleControl >();
	
	private int _stamina = 0;
	private int _maxStaina = 0;
	private float _staminaReg = 0;
	private float _moveSpeed = 0;

	#region Properties

	public float MoveSpeed 
	{
		get
		{
			// The result is a duration: the base duration reduced by MoveSpeedRate percent. For
			// example, a base of 0.5 with a rate of 20 gives 0.5 - 0.1 = 0.4.
			_moveSpeed = MiscSetting.Instance.BaseMoveDuration - (MiscSetting.Instance.BaseMoveDuration * (float)Buffs.MoveSpeedRate / 100f);
			return _moveSpeed;
		}
	}
	
	public override bool IsLeader
	{
		get
		{
			return true;
		}
	}
	
	public override CharacterRoleData RoleData 
	{
		get
		{
			return _roleData;
		}
		set
		{
			Debug.Log("LeaderRole. Set RoleData");
			_roleData = value;
			// RefreshData must run before stamina is filled, so that _maxStaina already holds the
			// newly summed team value.
			RefreshData();
			_stamina = _maxStaina;
			
			AddRoleSkill(_roleData.RoleLevelTableData.Type, false);
			AddPartnerSkill(_roleData.HeroType, _roleData.ElementType, false);
		}
	}
	
	public override Block OwnerBlock
	{
		get
		{
			return GetNowNodeBlock();
		}
	}
	
	#endregion
	
	/// <summary>
	/// Regen is the sum of each member's DigStaRegPerSec, and max stamina is the floor of the
	/// summed member Stamina. For example, 12.5 + 7.8 gives 20. With an empty team, both are 0.
	/// Current stamina is clamped so it never exceeds the new maximum.
	/// </summary>
	void RefreshData()
	{
		// 計算體力回復
		_staminaReg = 0;
		float rStamina = 0;
		foreach(RoleInfo member in _roleData.TeamRoleInfos)
		{
			_staminaReg += member.RoleTableData.DigStaRegPerSec;
			rStamina += member.CurrentAttrib.Stamina;
		}
		
		_maxStaina = Mathf.FloorToInt(rStamina);
		_stamina = Mathf.Clamp(_stamina, 0, _maxStaina);
	}

	protected void OnEnable()
	{
		Debug.Log("LeaderRoleControl OnEnable!!!");
	}
	
	protected void OnDisable()
	{
		Debug.Log("LeaderRoleControl OnDisable!!!!");
	}
	
	#region Interface BaseRoleControl
	
	public override int MaxHp { get { return RoleData.MaxHp; } }
	
	public override int Hp 
	{ 
		get 
		{
			return RoleData.Hp; 
		} 
		
		set 
		{
			this.RoleData.Hp = value;
			this.HpUi.RefreshHp(this.RoleData.Hp, this.RoleData.MaxHp, true, 2f);
		}
	}
	
	public override float Sp 
	{ 
		get 
		{
			return RoleData.Sp; 
		} 
		
		set 
		{
			this.RoleData.Sp = value; 
		}
	}
	
	public override int Stamina
	{
		get{return _stamina;}
		// Writes are clamped to 0..MaxStamina. Lowering MaxStamina does not re-clamp the stored
		// value.
		set{_stamina = Mathf.Clamp(value, 0, MaxStamina);}
	}
	
	public override int MaxStamina
	{
		get{return _maxStaina;}
		set{_maxStaina = value;}
	}

	public override int Level { get { return RoleData.RoleInfo.Level; } }

	// leader 的 StaminaReg 要即時計算
	public override float StaminaReg { get { return _staminaReg; } set { this._staminaReg = value; } }
	public override Role.EElementType ElementType { get { return RoleData.ElementType; } }
	
	// bufs and base attribute
	public override AttribTableData CurrentAttrib 
	{ 
		get 
		{
			// Buff attributes are added to the base attributes on every read, so callers always
			// see buffed values.
			return RoleData.CurrentAttrib + Buffs.BuffAttribWeighted;
		}
	}
	
	public override bool CanAttackEnemy
	{
		get
		{
			if (GhostMode) //Ghost mode can't attack
				return false;
			
			if (GameStageManager.Instance.GameStage.TutorialAttackDeny)
				return false;
			
			if (!Map.Instance.StateAllowAttack)
				return false;
			
			if (IsSkillUsing) 
			{
				Debug.LogWarning("RoleControl IsSkillUsing is true, can't attack enemy");
				return false;
			}
			
			if (IsDead)
			{
				Debug.Log("RoleControl Hp is 0 , can't attack enemy");
				return false;
			}
			
			BossRoleControl bossRole = GameStageManager.Instance.GameStage.BossRole;
			// The boss checks apply only when the current enemy is the stage boss. Other enemies
			// only need the general checks above.
			if (bossRole != null && bossRole == this.EnemyRoleControl)
			{
				if (bossRole.IsDead) return false;
				
				BaseGameStage gameStage = GameStageManager.Instance.GameStage;
				if (!gameStage.BossReachPosition) return false;
				// The boss window has closed once EndBossTime <= now - BossTimeOffset. For
				// example, with EndBossTime 60 and an offset of 10, attacks stop from time 70.
				if (gameStage.EndBossTime <= Time.time - gameStage.BossTimeOffset) return false;   
				if (BossHUD.GetNowEnemy() != bossRole) return false;
			}
			
			return true;
		}
	}
	
	//用於遊戲中無敵
	public override bool AllowAttack
	{
		get
		{
			return !IsDead && !GhostMode;
		}
	}
	
	#endregion
	
	/// <summary>
	/// Returns the damage applied, or 0 when the hit is absorbed. The checks run in order, so an
	/// earlier check can consume state even when a later one would also have blocked the hit.
	/// </summary>
	public override int ProcessOnHit(AttackData inAttackData)
	{ 	
		if (inAttackData.AttackType == Skill.EAttackType.Physic || inAttackData.AttackType == Skill.EAttackType.Normal)
		{
			// Each physical or normal hit uses up one ResistPhysic charge and is fully absorbed.
			// This happens before the ghost and revive checks.
			if (ResistPhysic > 0)
			{
				ResistPhysic--;
				return 0;
			}
		}
		
		if (GhostMode || IsReviving || GameStageManager.Instance.GameStage.CheckPartySkillUse())
			return 0;

		#region 關王
		if(GameStageManager.Instance.GameStage.IsBossPreparing)
		{
			return 0;
		}
		#endregion

		#region 怪物已經死亡
		if(EnemyRoleControl != null && EnemyRoleControl.IsDead || IsDead)
		{
			Debug.Log("FightControl.ProcessCharacterHit, But NowMonster or Character is dead, so pass it.");
			return 0;
		}
		#endregion
		
		//Check passive trigger
		List< BaseRoleControl > list = GameStageManager.Instance.GameStage.CheckPartyPassiveSkill(ESkillTriggerType.LeaderOnAttack);
		// If any party passive fires on this trigger, those passives run instead and the hit deals
		// nothing.
		if (list.Count > 0)
		{
			foreach(BaseRoleControl control in list)
			{
				control.RoleSkill.RunPassiveSkill();
			}
			return 0;
		}
		
		// Until the tutorial is finished, the floor is 1, so the leader cannot die in the
		// tutorial.
		Hp = Mathf.Clamp(Hp - inAttackData.FinalDamage, 
		                 GameManager.GetFramework<TutorialManager>().IsTutorialFinished ? (0) : (1), 
		                 MaxHp);
		
		BeAttackedCheck(inAttackData);
		
		if (IsDead)
		{
			if (this.RoleSkill.CheckPassiveTrigger(ESkillTriggerType.Death))
			{
				this.RoleSkill.RunPassiveSkill();
				return 0;
			}
			
			// Against a boss enemy, the stage's player-dead coroutine is not started here. This
			// branch matches DeathProcess, which handles deaths from other paths.
			if (EnemyRoleControl == null || (EnemyRoleControl != null && !EnemyRoleControl.IsBoss))
			{
		    	GameStageManager.Instance.GameStage.StartCoroutine(GameStageManager.Instance.GameStage.ProcessPlayerDead());
			}
			this.AllAttribReset();
			StartCoroutine(this.AliveCheck());
		}
		else
		{
			// The hurt animation is skipped while any skill is in use. The queued return to idle
			// happens only when the buffs allow attacking.
			if (!IsActiveSkillUsing && !IsSkillUsing)
			{
				Stop();
				Play("hurt");
				if (Buffs.CanAttack)
					this.CrossFadeQueued("idle");
			}			
		}
		// The full FinalDamage is returned, even if the Hp clamp absorbed part of it.
		return inAttackData.FinalDamage;
	}
	
	public override void DeathProcess()
	{
		if (this.RoleSkill.CheckPassiveTrigger(ESkillTriggerType.Death))
		{
			this.RoleSkill.RunPassiveSkill();
			return;
		}

		if (EnemyRoleControl == null || (EnemyRoleControl != null && !EnemyRoleControl.IsBoss))
		{
	    	GameStageManager.Instance.GameStage.StartCoroutine(GameStageManager.Instance.GameStage.ProcessPlayerDead());
		}
		this.AllAttribReset();
		StartCoroutine(this.AliveCheck());
	}
		
	protected override void OnRoleControlAwake ()
	{
		ControlType = ECharacterControlType.Role;
	}

	protected override void OnRoleControlStart ()
	{
	}

	public override void Reset ()
	{
		Debug.Log("RoleControl Reset , EnemyRoleControl set to null");
		IsFighting = false;
		IsSkillUsing = false;
		IsBossDead = false;
		IsAnimationWaiting = false;
		IsActiveSkillUsing = false;
		EnemyRoleControl = null;
		UnbindHpUi();
		GhostMode = false;
		// This also stops any running AliveCheck started on death.
		StopAllCoroutines();
	}
	
	private void OnDestroy()
	{
		GameManager.Instance.UnRegisterEvent("EventRoleMoveDone", this);
	}
	
	#region Get Block Information
	/// <summary>
	/// Returns null when there is no stage or no current node, so OwnerBlock can be null.
	/// </summary>
	private Block GetNowNodeBlock()
	{
		if (GameStageManager.Instance.GameStage == null)
		{
			return null;
		}
		
		if (GameStageManager.Instance.GameStage.NowNode == null)
		{
			return null;
		}
		
		return GameStageManager.Instance.GameStage.NowNode.Block;
	}
	#endregion
	
	#region Animation
	public void PlayAttack()
	{
		if (this.IsChangeAtkAnimation)
		{
			this.Play("atk02");
		}
		else
		{
			this.Play("atk");
		}
	}
	
	/// <summary>
	/// Either variant counts, so callers don't need to know which one PlayAttack chose.
	/// </summary>
	public bool IsPlayingAttack()
	{
		if (IsPlaying("atk") || IsPlaying("atk02"))
		{
			return true;
		}
		return false;
	}
	
	public void PlayRun()
	{
		if (this.IsChangeRunAnimation)
		{
			this.Play("run02");
		}
		else
		{
			this.Play("run");
		}
	}
	
	public bool IsPlayingRun()
	{
		if (IsPlaying("run") || IsPlaying("run02"))
		{
			return true;
		}
		return false;
	}
	#endregion
}
