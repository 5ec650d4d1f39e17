/*
 * Boss variant of MonsterRoleControl. Init marks the role as a boss, takes its block and sets HP
 * from the monster table. Start scales and layers the bone animation, starts the stage's
 * ProcessBoss coroutine and clears mist. ProcessDeath runs the stage's boss-dead sequence, grants
 * exp, notifies listeners, passes the dropped nuggets to the callback, frees the block and
 * destroys the object after one second.
 */
using System.Collections.Generic;
using SmoothMoves;
using System.Collections;
using UnityEngine;
using GameStage;

public class BossRoleControl : MonsterRoleControl
{
    public delegate void BossDropCallback(List<Nugget> inNuggets);

    public BossDropCallback OnBossDropCallback;

    /// <summary>
    /// Reads and writes _hp directly, the same field Init fills from MonsterTableData.HP.
    /// </summary>
    public override int Hp
    {
        get
        {
            return _hp;
        }
        set
        {
            _hp = value;
        }
    }



    public override void Init(Block inBlock, Game.Monster.MonsterTableData inMonsterTableData)
    {
        IsBoss = true;
        name += "(Boss)";
        // Any handler set before Init is cleared, so listeners must subscribe after Init.
        OnDeadNotify = null;


        OwnerBlock = inBlock;
        OwnerBlock.HoldControl = this;

        MonsterTableData = inMonsterTableData;
        _hp = MonsterTableData.HP;


        // Replaces any earlier mist-off handler on the block.
        OwnerBlock.OnMistTurnOffNotify = OnOwnerBlockMistOff;
    }

    protected override void OnRoleControlAwake()
    {
        ControlType = ECharacterControlType.Boss;
    }


    protected override void OnRoleControlStart()
    {
        //add BoneAnimation control

        if (RoleBoneAnimation == null)
        {
            RoleBoneAnimation = gameObject.GetComponent<BoneAnimation>();
        }

        if (RoleBoneAnimation != null)
        {
            // Multiplies the current scale, so applying it twice would enlarge the boss twice.
            RoleBoneAnimation.transform.localScale *= MiscSetting.Instance.BossSize;

            //set layer priority
            RoleBoneAnimation["hurt"].layer = 2;
            RoleBoneAnimation["death"].layer = 4;
            RoleBoneAnimation["atk"].layer = 3;
            RoleBoneAnimation["idle"].layer = 1;            

            CrossFade("idle");

            Debug.Log("Start ProcessBoss");
            StartCoroutine(GameStageManager.Instance.GameStage.ProcessBoss(this));



            Map.Instance.BlockMistOff(OwnerBlock);
        }

        if (RoleBoneAnimation != null)
        {
            // Rotates to 180 degrees, which FaceDirection reads as facing left.
            RoleBoneAnimation.transform.localEulerAngles = new Vector3(0, 180f, 0);
        }
    }

    

    protected override IEnumerator ProcessDeath()
    {
        Debug.Log("BossRoleControl ProcessDeath");
        {
            GameStageManager.Instance.LeaderRole.IsBossDead = true;

            // Waits for the stage's boss-dead coroutine to finish before exp is granted and
            // listeners are notified.
            yield return GameStageManager.Instance.GameStage.StartCoroutine(GameStageManager.Instance.GameStage.PrcoessBossDead());
        }


        GameStageManager.Instance.Exp += MonsterTableData.Exp;

        if (OnDeadNotify != null)
        {
            OnDeadNotify(this);
        }

        //一般的寶石掉落
        List<Nugget> dropNuggets;
        BlockBehavior.Nugget(OwnerBlock, out dropNuggets);

        if (OnBossDropCallback != null)
        {
            OnBossDropCallback(dropNuggets);
        }

        OwnerBlock.HoldControl = null;
        Map.Instance.BlockMistOff(OwnerBlock);

        yield return new WaitForSeconds(1f);

        // Unity defers Destroy to the end of the frame, so StopAllCoroutines and SendMessage still
        // run after it.
        Destroy(gameObject);
        StopAllCoroutines();
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialMonsterDead");
    }

    /// <summary>
    /// Denied while buffs forbid attacking, while the tutorial blocks attacks, when there is no
    /// enemy or the enemy is using a skill, or when the boss is dead.
    /// </summary>
    public override bool CanAttackEnemy
    {
        get
        {
            if (!Buffs.CanAttack)
            {
                return false;
            }

            if (GameStageManager.Instance.GameStage.TutorialAttackDeny)
            {
                return false;
            }
            //first must check IsBoss(in MonsterRoleControl also has EnemyRoleControl)
            if (IsBoss)
            {
                if (EnemyRoleControl == null || EnemyRoleControl.IsSkillUsing)
                {
                    return false;
                }
            }

            if (IsDead)
            {
                return false;
            }

            return true;
        }
        
    }

    
}
