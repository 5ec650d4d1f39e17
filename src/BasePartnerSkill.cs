/*
 * Drives a partner's automatic active skill. Awake binds the component to the BaseRoleControl on
 * the same GameObject and copies that role's partner SkillInfo. Start then launches one endless
 * coroutine that waits out the cooldown, checks whether the role and stage allow a cast, plays the
 * sound, starts the damage coroutine and waits for the cast animation. Subclasses are picked per
 * hero type and element through PartnerSkillTypes. They override PlaySkillDamage and use the
 * shared helpers for block checks, damage, healing, effects, spell items and buffs. IsPvpRole
 * switches these helpers to the PvP side, and it must be set before Start because Run reads it
 * once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SyreVik.Util;
using SkillInfo = Skill.SkillInfo;
using GameStageManager = GameStage.GameStageManager;


//主要是伙伴的主動技能
public abstract class BasePartnerSkill : MonoBehaviour
{

    /// <summary>
    /// Retry delay in seconds that replaces the full cooldown when IsSkillExecutable refuses a
    /// cast, so the skill is tried again half a second later.
    /// </summary>
    private const float SKILL_CHECK_INTERVAL = 0.5f;

    /// <summary>
    /// Filled by the RoleControl setter from the role's data, so it always matches the role
    /// assigned last.
    /// </summary>
    public SkillInfo SkillInfo;
    /// <summary>
    /// True from the start of a cast until its animation ends; the damage coroutine started
    /// alongside may still be running after it turns false.
    /// </summary>
    public bool IsSkillUsing = false;
    //屬於相同pvp隊伍的夥伴
    public bool IsPvpRole = false;

    private BaseRoleControl _roleControl;

    public delegate IEnumerator SkillDamageDelegate(BaseRoleControl inRole, SkillInfo inSkillInfo);

    /// <summary>
    /// Lazily built lookup from a [hero type, element] index pair to a skill component type; row 0,
    /// column 0 and row 4 are never filled and stay null.
    /// </summary>
    private static Type[,] _partnerSkillTypes;
    public static Type[,] PartnerSkillTypes
    {
        get
        {
            if (_partnerSkillTypes != null)
            {
                return _partnerSkillTypes;
            }

            // Rows follow the hero-type groups marked below, and within each row columns 1 to 5
            // hold the Fire, Water, Wood, Light and Dark types.
            _partnerSkillTypes = new Type[5, 6];
            //力量
            _partnerSkillTypes[1, 1] = typeof(PartnerSkillStrFire);
            _partnerSkillTypes[1, 2] = typeof(PartnerSkillStrWater);
            _partnerSkillTypes[1, 3] = typeof(PartnerSkillStrWood);
            _partnerSkillTypes[1, 4] = typeof(PartnerSkillStrLight);
            _partnerSkillTypes[1, 5] = typeof(PartnerSkillStrDark);
            //智力
            _partnerSkillTypes[2, 1] = typeof(PartnerSkillIntFire);
            _partnerSkillTypes[2, 2] = typeof(PartnerSkillIntWater);
            _partnerSkillTypes[2, 3] = typeof(PartnerSkillIntWood);
            _partnerSkillTypes[2, 4] = typeof(PartnerSkillIntLight);
            _partnerSkillTypes[2, 5] = typeof(PartnerSkillIntDark);
            //敏捷
            _partnerSkillTypes[3, 1] = typeof(PartnerSkillAgiFire);
            _partnerSkillTypes[3, 2] = typeof(PartnerSkillAgiWater);
            _partnerSkillTypes[3, 3] = typeof(PartnerSkillAgiWood);
            _partnerSkillTypes[3, 4] = typeof(PartnerSkillAgiLight);
            _partnerSkillTypes[3, 5] = typeof(PartnerSkillAgiDark);

            return _partnerSkillTypes;
        }
    }

    public BaseRoleControl RoleControl
    {
        get
        {
            return _roleControl;
        }
        set
        {
            // Assigning a role also replaces SkillInfo; a null value throws here.
            _roleControl = value;
            SkillInfo = _roleControl.RoleData.RoleInfo.PartnerSkill;
        }
    }

    protected BasePartnerSkill()
    {
    }

    /// <summary>
    /// Returns null when either enum converts to 0 or the hero type converts to 4, and throws
    /// IndexOutOfRangeException for values above 4 or 5.
    /// </summary>
    public static Type GetSkillType(Role.EHeroType inHeroType, Role.EElementType inElementType)
    {
        int typeX = inHeroType.ToInt();
        int typeY = inElementType.ToInt();
        Type t = PartnerSkillTypes[typeX, typeY];
        return t;
    }

    /// <summary>
    /// Init must run first so that RoleControl and SkillInfo are already set when a subclass's
    /// AfterAwake runs.
    /// </summary>
    private void Awake()
    {
        Init();
        AfterAwake();
    }

    private void Init()
    {
        // Needs a BaseRoleControl on the same GameObject; without one the setter dereferences
        // null.
        RoleControl = gameObject.GetComponent<BaseRoleControl>();
        _channelIndex = 0;
    }

    private void Start()
    {
        Run(RoleControl);
        AfterStart();
    }

    void OnDestroy()
    {
        BeforeDestroy();
    }

    //當英雄頭盔或守護者水晶被完全消除時觸發
    public virtual void OnOwnerBlockMistOff()
    {
    }

    public virtual void OnInterrupt()
    {
        StopCoroutine(ProcessCasting());
    }

    protected virtual IEnumerator ProcessCasting()
    {
        ExtraCastingProcess();

        yield return new WaitForSeconds(0);
    }

    /// <summary>
    /// The damage routine is chosen once, when the loop starts; changing IsPvpRole afterwards does
    /// not switch it.
    /// </summary>
    protected void Run(BaseRoleControl inRole)
    {
        if (!IsPvpRole)
        {
            StartCoroutine(ProcessSkillStart(inRole, PlaySkillDamage));
            return;
        }
        StartCoroutine(ProcessSkillStart(inRole, PlayPvpSkillDamage));
    }

    /// <summary>
    /// Refuses the cast while the stage reports a party skill in use, which makes the loop retry
    /// every SKILL_CHECK_INTERVAL.
    /// </summary>
    protected virtual bool IsSkillExecutable(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        if (GameStageManager.Instance.GameStage.CheckPartySkillUse())
        {
            return false;
        }
        return true;
    }

    protected virtual IEnumerator PlaySkillAnimation()
    {
        // ProcessSkillStart waits on this before returning the role to idle, so the cast length
        // equals the animation length.
        yield return RoleControl.ProcessPlayAndWait(SkillInfo.SkillTableData.SkillAnimationName);
    }

    /// <summary>
    /// The default deals nothing, so a subclass that does not override it only plays sound and
    /// animation.
    /// </summary>
    protected virtual IEnumerator PlaySkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield break;
    }

    /// <summary>
    /// PvP casts reuse the normal damage unless a subclass overrides this.
    /// </summary>
    protected virtual IEnumerator PlayPvpSkillDamage(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        yield return PlaySkillDamage(inRole, inSkillInfo);
    }

    protected virtual void PlaySkillSound(string inSoundName)
    {
        UISound.Play(GetSoundChannel(inSoundName), inSoundName);
    }

    protected virtual void ExtraCastingProcess()
    {
    }

    /// <summary>
    /// Only ends early on the tutorial stage. Each pass waits, then checks CanAttack and then
    /// IsSkillExecutable, and only then casts. With CooldownTime 8, the first check comes at 8 s.
    /// If a party skill blocks it, the loop checks again at 8.5 s, 9 s and so on. After a cast the
    /// next wait is 8 s again, counted from the end of the animation.
    /// </summary>
    private IEnumerator ProcessSkillStart(BaseRoleControl inRole, SkillDamageDelegate inSkillDamageDelegate)
    {
        // Stage ID 0 flagged as a tutorial gets no partner skill at all.
        if (Map.Instance.GameStartDatas.StageTableData.ID == 0 && Map.Instance.GameStartDatas.StageTableData.IsTutorial)
        {
            yield break;
        }

        SkillInfo.AutoApplyFx = false;

        float cooldownTime = SkillInfo.CooldownTime;
        float nextCoolwdownTime = cooldownTime;
        while (true)
        {
            cooldownTime = nextCoolwdownTime;
            yield return new WaitForSeconds(cooldownTime);

            // When the role cannot attack, the interval is left as it was, so the next check waits
            // either the full cooldown or the half-second retry, whichever was set last.
            if (!CanAttack())
            {
                continue;
            }

            if (!IsSkillExecutable(RoleControl, SkillInfo))
            {
                nextCoolwdownTime = SKILL_CHECK_INTERVAL;
                continue;
            }

            nextCoolwdownTime = SkillInfo.CooldownTime;
            IsSkillUsing = true;

            PlaySkillSound(SkillInfo.SkillTableData.Sound);
            // Damage runs as its own coroutine in parallel with the animation, so delays inside
            // it, such as the 0.3 s in the subclasses, count from the start of the animation.
            StartCoroutine(inSkillDamageDelegate(inRole, SkillInfo));

            yield return PlaySkillAnimation();

            // Forces the idle clip once the cast animation has finished, before the flag is
            // cleared.
            RoleControl.Play("idle");
            IsSkillUsing = false;
        }
    }

    protected virtual void AfterAwake()
    {
    }

    protected virtual void AfterStart()
    {
    }

    protected virtual void BeforeDestroy()
    {
    }

    /// <summary>
    /// Rejects null, undiggable and mist-covered blocks. Unless inAllowObstacle is true, it also
    /// rejects mine, obstacle, normal and PvP blocks that still have Life, so a dug-out block with
    /// Life 0 passes.
    /// </summary>
    protected virtual bool IsBlockValid(Block inBlock, bool inAllowObstacle = false)
    {
        if (inBlock == null)
        {
            return false;
        }

        if (inBlock.CantDig)
        {
            return false;
        }

        if (inBlock.Mist)
        {
            return false;
        }

        if (!inAllowObstacle)
        {
            if (inBlock.Life > 0)
            {
                if (inBlock.BlockCategory == EBlockCategory.MINE || inBlock.BlockCategory == EBlockCategory.OBSTACLE || inBlock.BlockCategory == EBlockCategory.NORMAL || inBlock.BlockCategory == EBlockCategory.PVP_BLOCK)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// For the leader the position comes from the stage's current node instead of
    /// RoleControl.OwnerBlock.
    /// </summary>
    protected Block GetOwnerBlock()
    {
        if (RoleControl.IsLeader)
        {
            return GameStageManager.Instance.GameStage.NowNode.Block;
        }
        return RoleControl.OwnerBlock;
    }

    /// <summary>
    /// Heals a fraction of max HP: MaxHp 1200 with Value 0.25 gives 300, and the int cast drops any
    /// fraction. A dead role gets no HP but still gets the effect.
    /// </summary>
    protected void ProcessHeal(BaseRoleControl inRole, SkillInfo inSkillInfo)
    {
        float hp = inRole.MaxHp * inSkillInfo.SkillLevelTableData.Value;
        if (!inRole.IsDead)
        {
            inRole.Hp += (int)hp;
        }
        AddFx(inSkillInfo.SkillTableData.AttackFX, inRole.transform);
    }

    /// <summary>
    /// The default local offset moves the effect one unit toward negative z.
    /// </summary>
    protected void AddFx(string inFxName, Transform inParent)
    {
        RoleSkillHelper.AddFx(inFxName, inParent, new Vector3(0, 0, -1f));
    }

    protected void AddFx(string inFxName, Transform inParent, Vector3 inPos)
    {
        RoleSkillHelper.AddFx(inFxName, inParent, inPos);
    }

    /// <summary>
    /// Uses the skill's AttackFX as the hit effect.
    /// </summary>
    protected IEnumerator ProcessBlockOnHit(Block inBlock, SkillInfo inSkillInfo, string inSoundName = "", bool inBreakMine = false)
    {
        yield return ProcessBlockOnHit(inBlock, inSkillInfo.SkillLevelTableData.SkillTableData.AttackFX, inSkillInfo, inSoundName, inBreakMine);
    }

    /// <summary>
    /// A null or undiggable block produces no effect, sound or damage; an empty effect or sound
    /// name skips only that part. Damage is applied at once, and the routine never waits.
    /// </summary>
    protected IEnumerator ProcessBlockOnHit(Block inBlock, string inFxName, SkillInfo inSkillInfo, string inSoundName = "", bool inBreakMine = false)
    {
        if (inBlock == null)
        {
            yield break;
        }

        if (inBlock.CantDig)
        {
            yield break;
        }

        if (!string.IsNullOrEmpty(inFxName))
        {
            AddFx(inFxName, inBlock.transform);
        }
        if (!string.IsNullOrEmpty(inSoundName))
        {
            UISound.Play(GetSoundChannel(inSoundName), inSoundName);
        }
        DoBlockDamage(inBlock, inSkillInfo, inBreakMine);
    }

    /// <summary>
    /// Returns true when a role was hit or the block was dug out. A holder of an excluded control
    /// type yields false and leaves the block untouched.
    /// </summary>
    protected virtual bool DoBlockDamage(Block inBlock, SkillInfo inSkillInfo, bool inBreakMine = false)
    {
        bool hasTarget = false;

        BaseRoleControl targetRole = GetTargetHoldControl(inBlock);
        if (targetRole != null)
        {
            if (IsValidControlType(targetRole.ControlType))
            {
                targetRole.ProcessOnHit(new AttackData(RoleControl, targetRole, inSkillInfo));
                hasTarget = true;
            }
        }
        else
        {
            // Without inBreakMine, empty mine, obstacle, normal and PvP blocks are never dug,
            // whatever their Life.
            if (!inBreakMine)
            {
                if (inBlock.BlockCategory == EBlockCategory.MINE || inBlock.BlockCategory == EBlockCategory.OBSTACLE || inBlock.BlockCategory == EBlockCategory.NORMAL || inBlock.BlockCategory == EBlockCategory.PVP_BLOCK)
                    return hasTarget;
            }
            
            // PvP partners never dig blocks; they only hit roles.
            if (IsPvpRole)
                return hasTarget;
            // Digs one point at a time until Life reaches zero, so a block with Life 3 gets three
            // BeDug(1) calls.
            while (inBlock.Life > 0)
            {
                inBlock.BeDug(1);
            }
            hasTarget = true;
        }

        return hasTarget;
    }

    /// <summary>
    /// A normal partner may hit any control type except Role; a PvP partner may hit any type except
    /// PvpRole, PvpContainer and PvpMainCastle.
    /// </summary>
    protected virtual bool IsValidControlType(ECharacterControlType inControlType)
    {
        if (!IsPvpRole)
        {
            if (inControlType != ECharacterControlType.Role)
                return true;
        }
        else
        {
            if (inControlType != ECharacterControlType.PvpRole && inControlType != ECharacterControlType.PvpContainer && inControlType != ECharacterControlType.PvpMainCastle)
                return true;
        }

        return false;
    }

    /// <summary>
    /// A PvP victim is found among the PvP stage's PartyRoles by OwnerBlock instead of through the
    /// block itself; when the stage is not a PvpGameStage the result is null.
    /// </summary>
    protected BaseRoleControl GetTargetHoldControl(Block inBlock)
    {
        if (!IsPvpRole)
        {
            return inBlock.HoldControl;
        }
        else
        {
            PvpGameStage pvpGameStage = GameStageManager.Instance.GameStage as PvpGameStage;
            if (pvpGameStage != null)
            {
                BaseRoleControl res = pvpGameStage.PartyRoles.Find(x => x.OwnerBlock == inBlock);
                return res;
            }
        }


        return null;
    }

    /// <summary>
    /// Loads the prefab and makes it a sibling of this object, placed half a block above it. It is
    /// registered in the enemy list for PvP partners and the normal list otherwise, and then gets a
    /// SpellItem attached.
    /// </summary>
    protected SpellItem CreateSpellItem(string inPrefabName, bool inNeedCollider = false)
    {
        GameObject newItem = ResourceHelper.LoadPrefab<GameObject>(inPrefabName);
        newItem.transform.SetParent(transform.parent, false);
        newItem.transform.localPosition = transform.localPosition + new Vector3(0f, Map.Instance.Generator.BlockSize * 0.5f, 0f);

        if (IsPvpRole)
        {
            GameStageManager.Instance.GameStage.EnemySpellItmeList.Add(newItem);
        }
        else
        {
            GameStageManager.Instance.GameStage.SpellItmeList.Add(newItem);
        }

        if (inNeedCollider)
        {
            // The optional trigger sphere goes on the SpellItem layer, with radius 100 in the new
            // object's local units.
            newItem.gameObject.layer = LayerMask.NameToLayer("SpellItem");
            newItem.gameObject.AddComponent<SphereCollider>();
            SphereCollider sc = newItem.GetComponent<SphereCollider>();
            sc.radius = 100f;
            sc.isTrigger = true;
        }

        SpellItem spellItem = newItem.AddComponent<SpellItem>();
        return spellItem;
    }

    protected void AddNearBlock(Block inBlock, Vector2 inLocation, ref List<Block> inBlocks)
    {
        RoleSkillHelper.AddNearBlock(inBlock, inLocation, ref inBlocks);
    }

    /// <summary>
    /// Every check must pass: the role can attack, is alive, is not digging, is not using its own
    /// active skill, the stage allows attacks, and the tutorial lock is not active during a boss
    /// fight.
    /// </summary>
    private bool CanAttack()
    {
        //異常狀態無法攻擊
        if (!RoleControl.CanAttack)
        {
            return false;
        }

        if (RoleControl.IsDead)
        {
            return false;
        }

        if (RoleControl.IsDigging)
        {
            return false;
        }

        if(RoleControl.IsActiveSkillUsing)
        {
            return false;
        }

        if (!GameStageManager.Instance.CanAttack())
        {
            return false;
        }

        if (GameStageManager.Instance.GameStage.TutorialAttackDeny && GameStageManager.Instance.GameStage.IsBossFightStart)
        {
            return false;
        }

        return true;
    }


#region SoundUtil Method

    /// <summary>
    /// Static, so it is shared by every partner skill; it maps a sound name to a fixed channel
    /// number.
    /// </summary>
    private static Dictionary<string, int> _soundChannels = new Dictionary<string, int>();
    private static int _channelIndex = 0;

    /// <summary>
    /// The first unseen name gets channel 300, the next new one 301, and so on; a name seen before
    /// always returns its stored channel.
    /// </summary>
    protected int GetSoundChannel(string inSoundName)
    {
        if (!_soundChannels.ContainsKey(inSoundName))
        {
            int channelIndex = 300 + _channelIndex;
            _soundChannels[inSoundName] = channelIndex;
            _channelIndex++;
        }

        return _soundChannels[inSoundName];
    }

    /// <summary>
    /// Applies the table's party, self and leader buffs at the skill's level; ApplyBuff skips any
    /// of them whose id is empty.
    /// </summary>
    protected virtual void ApplyBuffAfterSkill(SkillInfo inSkillInfo)
    {
        ApplyBuff(inSkillInfo.SkillTableData.AddPartyBuffId, inSkillInfo.Level, GameStageManager.Instance.GameStage.PartyRoles);
        ApplyBuff(inSkillInfo.SkillTableData.AddSelfBuffId, inSkillInfo.Level, new List<BaseRoleControl> { RoleControl });
        ApplyBuff(inSkillInfo.SkillTableData.AddLeaderBuffId, inSkillInfo.Level, new List<BaseRoleControl> { GameStageManager.Instance.LeaderRole });
    }

    /// <summary>
    /// Adds the buff once to each target; an empty id, a null list or an empty list does nothing.
    /// </summary>
    protected void ApplyBuff(string inBuffId, int inBuffLevel, List<BaseRoleControl> inTargets)
    {
        if (string.IsNullOrEmpty(inBuffId) || inTargets == null || inTargets.Count == 0)
        {
            return;
        }

        foreach (BaseRoleControl target in inTargets)
        {
            target.Buffs.AddBuff(inBuffId, inBuffLevel);
        }
    }

#endregion

}
