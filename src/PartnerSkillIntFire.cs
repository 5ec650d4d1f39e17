/*
 * Finds the nearest valid target within range 4,4 of the partner's block, restricted to blocks
 * that are on screen, outside mist and occupied. After 0.3 s it launches a spell item at that
 * target. When the item arrives, its callback damages the target unless the target has a working
 * ProtectShield.
 */
using UnityEngine;
using System.Collections;

public class PartnerSkillIntFire : BasePartnerSkill 
{
    private BaseRoleControl _nearestEnemy;

    /// <summary>
    /// Stores the target in _nearestEnemy for PlaySkillDamage, so this method must run before the
    /// cast.
    /// </summary>
    protected override bool IsSkillExecutable(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        if (!base.IsSkillExecutable(inRole, inSkillInfo)) return false;

        _nearestEnemy = GetNearestEnemyAround();
        return _nearestEnemy != null;
    }

    protected override IEnumerator PlaySkillDamage(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo)
    {
        yield return new WaitForSeconds(0.3f);

        // Checked after the delay, so a cast with no stored target creates no spell item.
        if (_nearestEnemy == null) yield break;

        var theSpellItem = CreateSpellItem(inSkillInfo.SkillTableData.SpellItemFX, true);
        // The added Rigidbody has gravity turned off so the item is not pulled down as it travels.
        var rigibody = theSpellItem.gameObject.AddComponent<Rigidbody>();
        rigibody.useGravity = false;

        RoleControl.FaceToByWorld(_nearestEnemy.transform);

        // The callback runs on arrival and reads _nearestEnemy again at that moment to build the
        // AttackData.
        theSpellItem.Init(_nearestEnemy, (inSpellItem) => {
            if (inSpellItem == null) return;
            //防震罩護住的角色，pvp角色仍舊需被打到，否則該怪物造成的傷害畫面會消失
            var isProected = inSpellItem.TargetRole.gameObject.GetComponent<ProtectShield>();
            // Hits land when there is no shield component or the shield is not working. A working
            // shield blocks the hit entirely.
            if (isProected == null || !isProected.IsWork)
                inSpellItem.TargetRole.ProcessOnHit(new AttackData(this.RoleControl, _nearestEnemy, inSkillInfo));
        });
    }

    /// <summary>
    /// Returns null when the partner has no block or no block in range holds a valid target.
    /// </summary>
    private BaseRoleControl GetNearestEnemyAround()
    {
        BaseRoleControl theResult = null;
        var theOwnerBlock = GetOwnerBlock();

        if (theOwnerBlock == null) return theResult;

        var theScreenBlocks = Map.Instance.GetBlocksArounds(theOwnerBlock.Locate,4,4);

        //先去掉戰爭迷霧。沒有角色的block
        var theBlocks = theScreenBlocks.FindAll(x => !x.Mist 
            && Map.Instance.IsBlockInScreen(x) 
            && GetTargetHoldControl(x));

        float theNearestDistance = float.MaxValue;
        for (int i = 0; i < theBlocks.Count; i++)
        {
            var theBlock = theBlocks[i];
            var theRole = GetTargetHoldControl(theBlock);
            if (theRole == null) continue;

            if (IsValidControlType(theRole.ControlType))
            {
                // Compares positions as Vector2 with a strict less-than, so the first of two
                // equally near roles wins.
                var theDistance = Vector2.Distance(RoleControl.transform.position, theRole.transform.position);
                if (theDistance < theNearestDistance)
                {
                    theNearestDistance = theDistance;
                    theResult = theRole;
                }
            }
        }
        return theResult;
    }
}
