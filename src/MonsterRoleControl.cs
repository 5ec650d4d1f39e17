/*
 * Controls one monster that sits on a map Block. Init links the monster and block and loads HP
 * from its table data. When the block's mist clears, an AI fight behavior is attached, chosen by
 * the monster's fight type and element. StartAttack runs a coroutine that strikes the enemy every
 * AttackInterval until fighting stops or either side dies. Incoming hits are resisted, decorated
 * with effects and subtracted from HP. The first death of an AddBlood monster becomes a revive.
 * Any other death runs ProcessDeath, which awards exp, notifies listeners, releases and unmists
 * the block, drops a nugget, and destroys the object after the death animation. Bosses also blend
 * their material saturation, brightness and alpha in LateUpdate.
 */
using UnityEngine;
using System.Collections;
using SyreVik.Util;
using Role;
using Skill;
using SmoothMoves;
using GameStage;
using Game.Monster;
using SyreVik.Framework;

public class MonsterRoleControl : BaseRoleControl
{
    /// <summary>
    /// Counts revives already used. The AddBlood checks allow a revive only while this is 0, so at
    /// most one revive happens.
    /// </summary>
    private int _reviveCount = 0;
    /// <summary>
    /// Holds the exact routine started by StartAttack, so that StopAttack stops that instance.
    /// </summary>
    private System.Collections.IEnumerator _attackRoutine;
	
	protected int _hp = 0;

    public override int Hp
    {
        get
        {
            return _hp;
        }
        // The setter does not clamp; callers clamp before writing.
        set
        {
            _hp = value;
            HpUi.RefreshHp(_hp, this.MaxHp, false, 0f);
        }
    }

	public override int MaxHp { get { return this.MonsterTableData.HP; } }
	public override int Level { get { return this.MonsterTableData.Lv; } }
	public override Role.EElementType ElementType { get { return this.MonsterTableData.ElementType; } }
	public override Attrib.AttribTableData CurrentAttrib { get { return this.MonsterTableData.AttribTableData; } }
	
	protected Renderer _renderer;

	/// <summary>
	/// Fetched from RoleBoneAnimation on the first read and cached after that.
	/// </summary>
	public Renderer Renderer
	{
		get
		{
			if (_renderer != null)
				return _renderer;
			
			_renderer = RoleBoneAnimation.GetComponent<Renderer>();
			return _renderer;
		}
	}

    #region 怪物相關

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.Monster;
    }

	protected override void OnRoleControlStart()
    {
        if (RoleBoneAnimation == null)
        {
            RoleBoneAnimation = gameObject.GetComponent<BoneAnimation>();
        }

		if (RoleBoneAnimation!= null)
		{
			// The bone animation is turned 180 degrees around Y.
			RoleBoneAnimation.transform.localEulerAngles = new Vector3(0,180,0);
		}
    }
	
	public override void Init (Block inBlock, MonsterTableData inMonsterTableData)
	{
		// Clearing the notify callback drops any listener from a previous use of this object. The
		// block's HoldControl then points back to this monster.
		OnDeadNotify = null;
		OwnerBlock = inBlock;
		OwnerBlock.HoldControl = this;
		MonsterTableData = inMonsterTableData;
		
		_hp = MonsterTableData.HP;
		OwnerBlock.OnMistTurnOffNotify = OnOwnerBlockMistOff;
	}
	
	protected void OnOwnerBlockMistOff()
	{
		if (OwnerBlock != null)
			Debug.Log(name + "," + OwnerBlock.name + " mist turn off");
		
		//Start ai behavior
		System.Type behaviorType = BaseFightBehavior.GetFightBehaviorType(this.MonsterTableData.FightType, this.MonsterTableData.ElementType);
		// If no behavior type matches, the monster gets no AI, and any existing behavior is kept.
		if (behaviorType == null)
			return;
		
		// An existing behavior is destroyed first, so only one fight behavior stays attached.
		if (FightBehavior != null)
			Destroy(FightBehavior);
		
		FightBehavior = null;
		
		FightBehavior = gameObject.AddComponent(behaviorType) as BaseFightBehavior;
		Debug.Log("Add component [" + 
		          behaviorType.Name +  
		          "] by (" + 
		          this.MonsterTableData.FightType + 
		          "," + 
		          this.MonsterTableData.ElementType +
		          ")");
	}
	
	private float SkillPeriod { get { return this.MonsterTableData.SkillPeriod; } }
		
	#endregion

	#region Implementation abstract function
	public override bool CanAttackEnemy
	{
		get
		{
			if (!Buffs.CanAttack)
				return false;
			
			if (GameStageManager.Instance.GameStage.TutorialAttackDeny)
				return false;
			
			if (IsDead)
				return false;
			
			return true;
		}
	}
	
	#endregion


	#region 技能施展
    public override System.Collections.IEnumerator ProcessSkill()
	{
		// A monster with no skill, or a period of 0, never enters the loop.
		if (MonsterTableData.Skill <= 0 || MonsterTableData.SkillPeriod == 0)
			yield break;
		
		// Each cycle waits SkillPeriod, then waits frame by frame until CanAttackEnemy holds, then
		// waits BuffTime. The loop ends once the monster dies or the leader targets something
		// else.
		while(!IsDead && GameStageManager.Instance.GameStage.LeaderRole.EnemyRoleControl == this)
		{
			yield return new WaitForSeconds(SkillPeriod);
			while (!CanAttackEnemy)
			{
				yield return new WaitForEndOfFrame();
			}
			
			string theAnimation = MonsterTableData.GetPlayerSkillAnimation();
			
			yield return new WaitForSeconds(MonsterTableData.BuffTime);
		}
	}
	#endregion
	
	#region Dead Things
    public override void SetDeath()
    {
        Hp = 0;
        StartCoroutine(ProcessDeath());
    }	
	#endregion
	
	#region Character is attack. got hit and die
	public override int ProcessOnHit(AttackData inAttackData)
	{ 
		if (inAttackData.AttackType == Skill.EAttackType.Physic || inAttackData.AttackType == Skill.EAttackType.Normal)
		{
			if (ResistPhysic > 0)
			{
				ResistPhysic--;
				return 0;
			}
		}
		
		// Hits are ignored once the monster is dead or the leader has no Hp left.
		if (IsDead || GameStageManager.Instance.LeaderRole.Hp <= 0)
			return 0;
		
		if (inAttackData.SkillInfo != null && !string.IsNullOrEmpty(inAttackData.SkillInfo.SkillLevelTableData.SkillTableData.AttackFX)
			&& inAttackData.SkillInfo.AutoApplyFx)
		{
			GameObject hitObject = ResourceHelper.LoadPrefab<GameObject>(inAttackData.SkillInfo.SkillLevelTableData.SkillTableData.AttackFX);
			if (hitObject != null)
			{
				hitObject.transform.SetParent(transform, false);
				// The hit effect is parented with local z -1, placing it one unit toward the
				// camera.
				hitObject.transform.localPosition = new Vector3(0,0, -1);
			}
		}

		if (inAttackData.Attacker.ElementType != EElementType.None)
		{
			GameObject effect = ResourceHelper.Load<GameObject>(RoleLevelTableData.ElementFXMap[inAttackData.Attacker.ElementType]);
			effect.transform.parent = transform;
			effect.transform.position = transform.position;
		}
		
		// Extra damage is added on top. For example, 40 + 10 = 50 against 30 HP clamps to 0 and
		// triggers the death branch.
		int theDamage = inAttackData.FinalDamage + inAttackData.ExtraDamage;
		
		Hp = Mathf.Clamp(Hp - theDamage, 0, MonsterTableData.HP);
		
		//顯示被攻擊的效果
		ProcessShowHitNumber(inAttackData);
		
		if (IsDead)
		{
			// The first death of an AddBlood monster becomes a revive. The damage is still
			// returned.
			if (_reviveCount == 0 && MonsterTableData.ESkill == EMonsterSkill.AddBlood)
			{
				_reviveCount++;
				StartCoroutine(ProcessRevive());
				return theDamage;
			}
			
			StartCoroutine(ProcessDeath());
		}
		else
		{
			if (inAttackData.SkillInfo != null && !string.IsNullOrEmpty(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId)
				&& inAttackData.SkillInfo.AutoApplyEnemyBuff)
			{
				// A surviving monster receives the skill's enemy buff at the skill's level.
				Buffs.AddBuff(inAttackData.SkillInfo.SkillTableData.AddEnemyBuffId, inAttackData.SkillInfo.Level);
			}
			if (! IsActiveSkillUsing && !IsSkillUsing && CanMove)
			{
				Stop();
				Play("hurt");
				CrossFadeQueued("idle");
			}
		}
		
		return theDamage;
	}
	
	public override void DeathProcess()
	{
		if (_reviveCount == 0 && MonsterTableData.ESkill == EMonsterSkill.AddBlood)
		{
			_reviveCount++;
			StartCoroutine(ProcessRevive());
			return;
		}
		
		StartCoroutine(ProcessDeath());
	}
	
    /// <summary>
    /// IsReviving stays true for the whole routine, and ProcessAttack keeps its loop going for a
    /// reviving enemy. After the death clip, HP rises 4% ten times, 0.1 s apart. It is then set to
    /// HP * SkillValue. For example, 500 HP gains 200, then is set to 250 with a SkillValue of 0.5.
    /// </summary>
    private System.Collections.IEnumerator ProcessRevive()
    {
        IsReviving = true;
		
        Play("death");
		while(IsPlaying("death"))
		{
			yield return new WaitForEndOfFrame();
		}
		CrossFade("idle");
		
        for (int i = 0; i < 10; i++)
        {
            Hp += (int)(MonsterTableData.HP * 0.04f);
			yield return new WaitForSeconds(0.1f);
        }
		
        Hp = (int)(MonsterTableData.HP * MonsterTableData.SkillValue);
        IsReviving = false;
    }

    protected virtual System.Collections.IEnumerator ProcessDeath()
    {

        Debug.Log(name + " ProcessDeath");
		
        // The behavior is told about the death before being destroyed, so its AI stops with the
        // monster.
        if (FightBehavior != null)
        {
            FightBehavior.OnRoleDead();
            Destroy(FightBehavior);
			FightBehavior = null;
        }
		
		GameStageManager.Instance.Exp += MonsterTableData.Exp;
        if (OnDeadNotify != null)
            OnDeadNotify(this);
		
        // The block is released before its mist is turned off and a nugget is placed on it.
        OwnerBlock.HoldControl = null;
        Map.Instance.BlockMistOff(OwnerBlock);

        BlockBehavior.Nugget(OwnerBlock);
        GameManager.Instance.SendMessage("EventTutorialNuggetDrop");
		UISound.Play(UISoundType.Combat, "rrd_monster_dead");

        GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 0.5f, MiscSetting.Instance.BombShakePeriod);
		
        Play("death");
        while (IsPlaying("death"))
        {
            yield return new WaitForEndOfFrame();
        }
		
		// A ShowBlock monster reveals all box monsters, but only after its death animation has
		// finished.
		if (MonsterTableData.ESkill == EMonsterSkill.ShowBlock)
		{
			Map.Instance.ShowAllBoxMonster();
		}
		
		ObstacleFireFightBehavior obstacleFireAi = gameObject.GetComponent(typeof(ObstacleFireFightBehavior)) as ObstacleFireFightBehavior;
		
        // Monsters driven by ObstacleFireFightBehavior also trigger a bomb on their block.
        if (obstacleFireAi != null)
        {
            SpecialBlock.ProcessBomb(OwnerBlock);
        }
		
        GameManager.Instance.SendMessage("EventTutorialMonsterDead");
        // Unity defers destruction to the end of the frame, so StopAllCoroutines below still runs.
        DestroyObject(gameObject);
		
		StopAllCoroutines();
    }
	#endregion

    #region 攻擊
	public override void StartAttack(BaseRoleControl inControl)
	{ 
		Debug.Log(name + " Start Attack " + inControl.name);
		
        EnemyRoleControl = inControl;
        IsFighting = true;
        _attackRoutine = ProcessAttack();
        StartCoroutine(_attackRoutine);
	}
	
	public override void StopAttack ()
	{
		Debug.Log(name + " Stop Attack");
		
		IsFighting = false;
        EnemyRoleControl = null;
        if (_attackRoutine != null)
            StopCoroutine(_attackRoutine);
        _attackRoutine = null;
	}

    public System.Collections.IEnumerator ProcessAttack()
    {
        // Each pass waits AttackInterval before checking anything, so the first strike also comes
        // after one interval.
        while (EnemyRoleControl != null && IsFighting)
        {
            yield return new WaitForSeconds(MonsterTableData.AttackInterval);

            if (EnemyRoleControl != null && EnemyRoleControl.IsDead)
            {
                // A reviving enemy skips this strike and the loop continues. A dead enemy that is
                // not reviving ends the routine.
                if (EnemyRoleControl.IsReviving)
                {
                    continue;
                }
                else
                {
                    yield break;
                }
            }

            // This uses the same boss window as the leader's CanAttackEnemy, so a boss stops
            // attacking once the window closes.
            if (IsBoss &&
				GameStageManager.Instance.GameStage.EndBossTime <= Time.time - GameStageManager.Instance.GameStage.BossTimeOffset)
            {
                yield break;
            }
			
			if (IsDead)
			{
				yield break;
			}

			BaseGameStage gameStage = GameStageManager.Instance.GameStage;
			
			if (EnemyRoleControl != null &&
			    !gameStage.TutorialAttackDeny &&
				!gameStage.CheckPartySkillUse() &&
				Hp != 0 &&
				Buffs.CanAttack)
            {
				Play("atk");
				EnemyRoleControl.ProcessOnHit(new AttackData(this, EnemyRoleControl));
            }
        }
		// This is reached only when the loop condition fails. The yield break exits above leave
		// EnemyRoleControl set.
		EnemyRoleControl = null;
    }
	#endregion

	// 如果是 boss , 則 lerp 顏色飽和度和亮度
	// 如果是一般怪物，則是用原來的方式。
	private float _BossSatureation = 0;
	private float _BossBright = 0.6f;
	private float _BossAlpha = 1f;
	
	/// <summary>
	/// Each frame, saturation (from 0) and brightness (from 0.6) move toward 1 by deltaTime * 2 of
	/// the remaining gap once the boss is in position. Alpha fades toward 0 while the death clip
	/// plays. At 60 fps, each frame closes about 3.3% of the brightness gap.
	/// </summary>
	private void LateUpdate()
	{

		if (IsBoss)
		{
			if (GameStageManager.Instance.GameStage.BossReachPosition)
			{
				_BossSatureation = Mathf.Lerp(_BossSatureation, 1f, Time.deltaTime * 2);
				_BossBright = Mathf.Lerp(_BossBright, 1f, Time.deltaTime * 2);
			}
			
			if (IsPlaying("death"))
			{
				_BossAlpha = Mathf.Lerp(_BossAlpha, 0f, Time.deltaTime * 1.4f);
			}
			
			for (int i = 0; i < Renderer.materials.Length; i++)
			{
				// Only materials with a _Saturation property get the values. Others keep their own
				// look.
				if (Renderer.materials[i].HasProperty("_Saturation"))
				{
					Renderer.materials[i].SetFloat("_Saturation", _BossSatureation);
					Renderer.materials[i].SetFloat("_Bright", _BossBright);
					Color c = Renderer.materials[i].color;
					c.a = _BossAlpha;
					Renderer.materials[i].color = c;
				}
			}
		}
	}
	
	/// <summary>
	/// Without a fight behavior, an interrupt has no effect.
	/// </summary>
	public override void InterruptSkill()
	{
		if (FightBehavior != null)
		{
			FightBehavior.OnInterrupt();	
		}
	}
}
