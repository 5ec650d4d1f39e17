/*
 * Moves a party member along the trail of whoever is in front. Each frame, Update asks
 * GetAheadBlock for the block that member stands on: the leader's block for the first partner,
 * otherwise the previous entry in the stage's PartnerRoles list. When that block changes, the
 * block just left becomes PreBlock, and this member walks to it. Reset puts the member on a block
 * and restarts following from there. ProcessOnHit spends ResistPhysic charges, applies clamped
 * damage, then runs death handling or a hurt animation.
 */
using UnityEngine;
using Attrib;
using Game.Character;
using GameStage;

//跟隨隊長的隊員: 走到前一個人剛離開的格子
public class PartnerRoleControl : BaseRoleControl
{
    //隊員是否跟著隊長走 (勝利動作時由結算頁面自行移動)
    public static bool IsFollowLeader = true;

    public LeaderRoleControl LeaderRole;
    //隊伍中的順序
    public int TeamOrder;
    //目前跟隨的順序 (死掉的排到最後)
    public int CurrentOrder;
    public float ZPox;
    public bool IsDied;
    //隊員所站的格子 (前一個人走過的格子)
    public Block PreBlock;

    //前一個人最後所在的格子
    private Block _followBlock;
    private bool _isMoving;

    #region Interface BaseRoleControl

    public override CharacterRoleData RoleData
    {
        get
        {
            return _roleData;
        }
        set
        {
            _roleData = value;
            // Setting the data also fetches the bone animation and adds skills from the role's
            // level type, hero type and element, so assigning RoleData is what readies this
            // member.
            RoleBoneAnimation = GetComponent<SmoothMoves.BoneAnimation>();

            AddRoleSkill(_roleData.RoleLevelTableData.Type, false);
            AddPartnerSkill(_roleData.HeroType, _roleData.ElementType, false);
        }
    }

    public override Block OwnerBlock
    {
        get { return PreBlock; }
        set { PreBlock = value; }
    }

    public override int MaxHp { get { return RoleData.MaxHp; } }

    public override int Hp
    {
        get
        {
            return RoleData.Hp;
        }
        set
        {
            RoleData.Hp = value;
            // Every Hp write refreshes the HP bar, including the clamped write in ProcessOnHit.
            HpUi.RefreshHp(RoleData.Hp, RoleData.MaxHp, true, 2f);
        }
    }

    public override float Sp
    {
        get { return RoleData.Sp; }
        set { RoleData.Sp = value; }
    }

    public override int Level { get { return RoleData.RoleInfo.Level; } }

    public override Role.EElementType ElementType { get { return RoleData.ElementType; } }

    public override AttribTableData CurrentAttrib
    {
        get
        {
            // Buff attributes are added on top of the role's base attributes on every read.
            return RoleData.CurrentAttrib + Buffs.BuffAttribWeighted;
        }
    }

    #endregion

    public override int ProcessOnHit(AttackData inAttackData)
    {
        if (inAttackData.AttackType == Skill.EAttackType.Physic || inAttackData.AttackType == Skill.EAttackType.Normal)
        {
            // Each physical or normal hit while ResistPhysic is above zero uses one charge and
            // deals 0 damage, before any other check; e.g. with 2 charges the next two such hits
            // are fully blocked.
            if (ResistPhysic > 0)
            {
                ResistPhysic--;
                return 0;
            }
        }

        BaseGameStage stage = GameStageManager.Instance.GameStage;
        // No damage is taken while dead, a ghost, reviving, during a party skill or while a boss
        // is preparing. Past this check the floor is 1 until the tutorial is finished, e.g. Hp 30
        // hit for 50 drops to 1, not 0.
        if (IsDead || GhostMode || IsReviving || stage.CheckPartySkillUse() || stage.IsBossPreparing)
        {
            return 0;
        }

        //新手教學中不會死
        Hp = Mathf.Clamp(Hp - inAttackData.FinalDamage,
                         SyreVik.Framework.GameManager.GetFramework<TutorialManager>().IsTutorialFinished ? 0 : 1,
                         MaxHp);

        BeAttackedCheck(inAttackData);

        if (IsDead)
        {
            // A passive skill triggered by death runs instead of the death handling, and the hit
            // reports 0 damage.
            if (RoleSkill.CheckPassiveTrigger(Skill.ESkillTriggerType.Death))
            {
                RoleSkill.RunPassiveSkill();
                return 0;
            }
            // Otherwise the stage handles the partner's death, attributes are reset and AliveCheck
            // starts on this object.
            stage.StartCoroutine(stage.ProcessPartnerDead());
            AllAttribReset();
            StartCoroutine(AliveCheck());
        }
        else if (!IsActiveSkillUsing && !IsSkillUsing)
        {
            // The hurt animation plays only when no skill is running; idle is queued after it only
            // if buffs allow attacking.
            Stop();
            Play("hurt");
            if (Buffs.CanAttack)
            {
                CrossFadeQueued("idle");
            }
        }
        return inAttackData.FinalDamage;
    }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.Role;
    }

    //放到指定格子上, 從這裡開始跟隨
    public void Reset(Block inBlock)
    {
        PreBlock = inBlock;
        // _followBlock starts as the current block ahead, so Update does not retarget until the
        // one ahead moves off it.
        _followBlock = GetAheadBlock();
        _isMoving = false;
        if (inBlock != null)
        {
            // Snaps x and y to the block but keeps this object's own z.
            transform.localPosition = new Vector3(inBlock.transform.localPosition.x, inBlock.transform.localPosition.y, transform.localPosition.z);
        }
    }

    private void Update()
    {
        // Nothing moves without a leader or a running stage.
        if (!IsFollowLeader || LeaderRole == null || GameStageManager.Instance.GameStage == null)
        {
            return;
        }

        Block aheadBlock = GetAheadBlock();
        if (PreBlock == null)
        {
            PreBlock = aheadBlock;
        }
        // When the one ahead steps to a new block, the block it left becomes this member's target;
        // e.g. ahead moves A to B, so PreBlock becomes A and _followBlock becomes B.
        if (aheadBlock != _followBlock)
        {
            if (_followBlock != null)
            {
                PreBlock = _followBlock;
            }
            _followBlock = aheadBlock;
        }
        if (PreBlock == null)
        {
            return;
        }

        Vector3 target = PreBlock.transform.localPosition;
        target.z = transform.localPosition.z;
        // A squared distance above 10 means farther than about 3.16 units; within it the member
        // snaps to the target and returns to idle.
        if ((transform.localPosition - target).sqrMagnitude > 10f)
        {
            if (!_isMoving)
            {
                _isMoving = true;
                FaceTo(PreBlock.transform);
                PlayFollowAnimation("run");
            }
            // Lerp by deltaTime times 10 covers a fraction of the remaining gap each frame,
            // slowing as it nears the target.
            transform.localPosition = Vector3.Lerp(transform.localPosition, target, Time.deltaTime * 10f);
        }
        else if (_isMoving)
        {
            _isMoving = false;
            transform.localPosition = target;
            PlayFollowAnimation("idle");
        }
    }

    //前一個人: 排在前面的隊員, 第一位跟隊長
    private Block GetAheadBlock()
    {
        BaseGameStage stage = GameStageManager.Instance.GameStage;
        int index = stage.PartnerRoles.IndexOf(this);
        // Index 0, or -1 when this member is not in the list, follows the leader's block.
        if (index <= 0)
        {
            return LeaderRole.OwnerBlock;
        }
        return stage.PartnerRoles[index - 1].PreBlock;
    }

    private void PlayFollowAnimation(string inAnimationName)
    {
        // Follow animations never override a skill or death animation.
        if (IsDead || IsSkillUsing || IsActiveSkillUsing)
        {
            return;
        }
        Play(inAnimationName);
    }
}
