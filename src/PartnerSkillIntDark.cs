/*
 * Fires a projectile from the partner toward the nearest enemy and, while it flies, damages the
 * non-mist blocks around it on a fixed interval, showing an attack effect on blocks that hold a
 * valid target. IsSkillExecutable finds the target and stores it in _nearestEnemy. PlaySkillDamage
 * later reads it, creates the ball, fixes the flight direction and starts ProcessSearchEnemy.
 * Update then moves the ball each frame through MoveThunderBall until the ball's lifetime ends or
 * it leaves the map, and the ball is destroyed. fxBlocks is shared by the search coroutine, which
 * records blocks given an effect, and by Update, which strips those effects once the ball is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Int技能-MP 暗屬
/// </summary>
public class PartnerSkillIntDark : BasePartnerSkill
{
    /// <summary>
    /// 音符砲名稱
    /// </summary>
    const string FXNAME = "fx_thunderball01(Clone)";

    //符合索敵條件的敵人
    private BaseRoleControl _nearestEnemy;

    //音符砲
    private GameObject _thunderBall;

    //技能資訊
    private Skill.SkillInfo _skillInfo;

    //方位
    private Vector2 _theVector;

    //射出時間
    private float _startTime;

    //一組施放的技能影響的block
    Dictionary<string, Block> fxBlocks = new Dictionary<string, Block>();

    /// <summary>
    /// Destroys a ball still in flight. Afterwards Unity's overloaded null check makes _thunderBall
    /// read as null, so Update stops moving it and the search loop ends.
    /// </summary>
    void OnDisable()
    {
        if (_thunderBall == null) return;
        Destroy(_thunderBall);
    }

    /// <summary>
    /// RemoveFx on a block with no matching effect finds nothing and does nothing. This block
    /// therefore has no effect on repeat frames after the effects are already gone.
    /// </summary>
    void Update()
    {
        //1.音符來不及碰撞到block時
        //   必須確認音符有被清除掉
        //   確認敵方怪物身上的特效不能被清除掉
        //   不是怪物身上的fx特效需要清除掉，也有可能使之前音符碰到的block已經被清除，所以特效需要一起清除

        if (_thunderBall == null && fxBlocks.Count > 0)
        {
            // Entries stay in fxBlocks after their effect is removed. They are only cleared when
            // the next ProcessSearchEnemy starts.
            foreach (var item in fxBlocks.Values)
            {
                RemoveFx(item);
            }
        }

        //音符已經消失過就返回
        if (_thunderBall == null) return;

        // Only reached while the ball exists, so MoveThunderBall never receives a destroyed
        // object.
        MoveThunderBall(_thunderBall, _skillInfo);
    }

    /// <summary>
    /// 是否符合索敵條件
    /// </summary>
    /// <param name="inRole"></param>
    /// <param name="inSkillInfo"></param>
    /// <returns></returns>
    protected override bool IsSkillExecutable(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        // The base checks run first, so the enemy search is skipped whenever the base rules
        // already forbid the cast.
        if (!base.IsSkillExecutable(inRole, inSkillInfo)) return false;

        // The result is kept for PlaySkillDamage, so this method must run before a cast for that
        // coroutine to have a target.
        _nearestEnemy = GetNearestEnemy(inRole.transform);
        return _nearestEnemy != null;
    }

    /// <summary>
    /// 取得距離最近的敵人
    /// </summary>
    /// <param name="inTrans">計算距離的中心位置</param>
    /// <returns></returns>
    public BaseRoleControl GetNearestEnemy(Transform inTrans)
    {
        List<BaseRoleControl> theVariousRoles;
        theVariousRoles = Map.Instance.GetScreenAllEnemys(false);
        //pvp拿到的是pvp怪物
        if (IsPvpRole)
        {
            // For a PvP role, the screen enemy list fetched above is discarded and the manager's
            // PartyRoles become the candidates instead.
            theVariousRoles = GameStage.GameStageManager.Instance.PartyRoles;
        }

        // Starting at float.MaxValue means the first candidate always wins the first comparison.
        // An empty list leaves theResult null.
        float theNearestDistance = float.MaxValue;
        BaseRoleControl theResult = null;

        for (int i = 0; i < theVariousRoles.Count; i++)
        {
            // Both positions are Vector3 and convert implicitly to Vector2, so z is ignored. For
            // distances 3, 1.5 and 1.5, the strict less-than keeps the first role at 1.5.
            var theDistance = Vector2.Distance(inTrans.position, theVariousRoles[i].transform.position);
            if (theDistance < theNearestDistance)
            {
                theNearestDistance = theDistance;
                theResult = theVariousRoles[i];
            }
        }
        return theResult;
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        // Stops without firing if IsSkillExecutable found no target.
        if (_nearestEnemy == null) yield break;

        // Delays the launch by 0.3 s so the ball appears after the casting animation.
        yield return new WaitForSeconds(0.3f);

        //射出動畫完成後，才會發射出音符砲
        _skillInfo = inSkillInfo;
        // Resetting to 0 tells MoveThunderBall to stamp the current Time.time on its first call,
        // which starts the lifetime clock.
        _startTime = 0;
        _thunderBall = CreateThunderBall(inSkillInfo.SkillTableData.SpellItemFX, RoleControl);
        // The direction is taken once, from the ball's spawn point to the target at launch. The
        // ball keeps flying straight even if the target moves. Only the direction matters, because
        // MoveThunderBall normalizes it.
        _theVector = new Vector2(_nearestEnemy.transform.position.x - _thunderBall.transform.position.x, _nearestEnemy.transform.position.y - _thunderBall.transform.position.y);

        //施放技能時面向敵人
        RoleControl.FaceTo(_nearestEnemy.transform);

        // The search coroutine runs alongside Update's movement and ends on its own once the ball
        // is destroyed.
        StartCoroutine(ProcessSearchEnemy(_thunderBall, _nearestEnemy, SkillInfo));

        yield break;
    }

    /// <summary>
    /// 產生音符砲
    /// </summary>
    /// <param name="inPrefabName"></param>
    /// <returns></returns>
    GameObject CreateThunderBall(string inPrefabName,BaseRoleControl inRole)
    {
        // Whatever LoadPrefab returns is reparented and moved here, so the ball lives beside the
        // partner under the same parent.
        var theBall = SyreVik.Util.ResourceHelper.LoadPrefab<GameObject>(inPrefabName);
        theBall.transform.SetParent(this.transform.parent, false);
        // Sets the spawn point to the partner's local position raised by half a block size.
        theBall.transform.localPosition = this.transform.localPosition + new Vector3(0, Map.Instance.Generator.BlockSize * 0.5f, 0);
        // Adding ThunderBallItem runs its Awake, which gives the ball its trigger collider and
        // rigidbody.
        theBall.AddComponent<ThunderBallItem>();
        theBall.GetComponent<ThunderBallItem>().RoleControl = inRole;

        // The list chosen here must match the one MoveThunderBall and ThunderBallItem later remove
        // the ball from. PvP balls go to EnemySpellItmeList; all others go to SpellItmeList.
        if (inRole.PartnerSkill.IsPvpRole)
        {
            theBall.GetComponent<ThunderBallItem>().IsPvpItem = true;
            GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList.Add(theBall);
        }
        else 
        {
            //放入清單當中
            GameStage.GameStageManager.Instance.GameStage.SpellItmeList.Add(theBall);
        }

        return theBall;
    }

    /// <summary>
    /// 找附近的block攻擊
    /// </summary>
    /// <param name="inSpellItem"></param>
    /// <param name="inTarget"></param>
    /// <param name="inSkillInfo"></param>
    /// <returns></returns>
    protected IEnumerator ProcessSearchEnemy(GameObject inSpellItem, BaseRoleControl inTarget, Skill.SkillInfo inSkillInfo)
    {
        // TriggerRate is the wait in seconds between damage ticks.
        var theInterval = inSkillInfo.SkillLevelTableData.TriggerRate;

        // Clearing the dictionary starts each cast with no recorded effect blocks.
        fxBlocks.Clear();

        // The loop ends once the ball is destroyed, because Unity reports a destroyed object as
        // null.
        while (inSpellItem != null)
        {
            var theBlock = Map.Instance.GetBlock(inSpellItem.transform.position);
            // The coroutine stops as soon as the ball is over no block. Effects left on blocks are
            // removed by Update after the ball is destroyed.
            if (theBlock == null)
            {
                yield break;
            }

            // Collects the neighbours returned by GetBlocksArounds with range 1,1, minus any block
            // under mist.
            var theArounds = GetAroundBlock(theBlock);
            foreach (var item in theArounds)
            {
                // Locate's string form is the dictionary key, so each block gets the effect at
                // most once per cast. This check also stops the Add below from throwing on a
                // duplicate key.
                if (GetFxBlock(item.Locate.ToString()) == null)
                {
                    BaseRoleControl EarthControl = GetTargetHoldControl(item);

                    if (EarthControl != null && IsValidControlType(EarthControl.ControlType))
                    {
                        AddFx(inSkillInfo.SkillTableData.AttackFX, item.transform);

                        //將所有影響範圍加入暫存裡
                        fxBlocks.Add(item.Locate.ToString(), item);
                    }
                }
                // Damage lands on every surrounding block each tick, whether or not it holds a
                // target or shows an effect.
                DoBlockDamage(item, inSkillInfo, false);
            }

            //驗證之前影響的範圍，如果沒持續再一次effect範圍內，就必須要移除特效
            //範圍內有怪物將不清除特效
            foreach (var block in fxBlocks.Values)
            {
                BaseRoleControl EarthControl = GetTargetHoldControl(block);
                // Find compares references, so it tests whether this recorded block is still among
                // the current neighbours.
                var isFind = theArounds.Find(x => x == block);

                // The effect survives only while the block is still near the ball and still holds
                // a control. Otherwise it is removed, but the entry stays in the dictionary.
                if (isFind != null && EarthControl != null) continue;

                RemoveFx(block);
            }

            yield return new WaitForSeconds(theInterval);         
        }
    }

    /// <summary>
    /// 取得該block有使用技能的身上特效
    /// </summary>
    /// <param name="inLocateKey"></param>
    /// <returns></returns>
    public Block GetFxBlock(string inLocateKey)
    {
        Block theResult;

        // On a miss, TryGetValue sets theResult to null, so both returns give null for an unknown
        // key.
        if (fxBlocks.TryGetValue(inLocateKey,out theResult))
        {
            return theResult;
        }
        return theResult;
    }

    /// <summary>
    /// 取得音符砲攻擊的周遭
    /// </summary>
    /// <param name="inBlock"></param>
    /// <returns></returns>
    List<Block> GetAroundBlock(Block inBlock)
    {
        var theResult = new List<Block>();
        var theOwnerLocations = Map.Instance.GetBlocksArounds(inBlock.Locate, 1, 1);
        
        foreach (var loc in theOwnerLocations)
        {
            // Blocks under mist are left out, so they take no damage and get no effect.
            if (loc.Mist) continue;
            theResult.Add(loc);
        }
        return theResult;
    }

    /// <summary>
    /// 移動音符砲，超過時間或離開地圖就會消失
    /// </summary>
    /// <param name="inSpellItem"></param>
    private void MoveThunderBall(GameObject inSpellItem, Skill.SkillInfo inSkillInfo)
    {
        // Starts the lifetime clock on the first call after PlaySkillDamage reset _startTime.
        if (_startTime == 0) _startTime = Time.time;

        var theParam = inSkillInfo.Value;
        var theFrontBlock = Map.Instance.GetBlock(inSpellItem.transform.position);
        // Value is the lifetime in seconds and Value2 the speed. For example, Value 2 and Value2
        // 300 move the ball 300 units per second for 2 s. Translate works in the ball's local
        // space by default.
        if (Time.time - _startTime < theParam && theFrontBlock != null)
        {
            inSpellItem.transform.Translate(_theVector.normalized * Time.deltaTime * inSkillInfo.Value2);
        }
        else
        {
            if (IsPvpRole)
            {
                // Removes the ball from the same list CreateThunderBall added it to, using this
                // partner's PvP flag.
                RemoveFromList(ref GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList);
            }
            else 
            {
                RemoveFromList(ref GameStage.GameStageManager.Instance.GameStage.SpellItmeList);
            }

            // Once destroyed, _thunderBall reads as null. Update then stops moving it, clears
            // effects, and the search loop ends.
            Destroy(inSpellItem);
        }
    }

    /// <summary>
    /// 移除音符砲
    /// </summary>
    /// <param name="inSpellList"></param>
    void RemoveFromList(ref List<GameObject> inSpellList)
    {
        // Matches the first entry whose ThunderBallItem was cast by this partner's RoleControl,
        // and skips destroyed entries.
        foreach (var item in inSpellList)
        {
            if (item == null) continue;
            var theDestorItem = item.GetComponent<ThunderBallItem>();

            if (theDestorItem != null && theDestorItem.RoleControl == RoleControl)
            {
                inSpellList.Remove(item);
                // Breaking right after Remove is required, because continuing a foreach over a
                // modified List throws.
                break;
            }
        }
    }

    /// <summary>
    /// Removes one attack effect from a block, identified by FXNAME.
    /// </summary>
    private void RemoveFx(Block inblock)
    {
        // GetComponentsInChildren without arguments returns only active FXControl components on
        // the block and its children.
        var theFxComponents = inblock.GetComponentsInChildren<FXControl>();

        foreach (var item in theFxComponents)
        {
            // Unity appends "(Clone)" to the names of instantiated objects, so the match is made
            // on that full name. Only the first match is destroyed.
            if (item.name == FXNAME)
            {
                var theEffect = item.gameObject;
                Destroy(theEffect);
                break;
            }
        }
    }
}
