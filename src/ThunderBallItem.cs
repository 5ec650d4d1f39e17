/*
 * Makes a spell object a trigger projectile and reacts when it touches a role on the opposing
 * side. Awake sets the layer and adds a trigger sphere and a gravity-free rigidbody.
 * OnTriggerEnter classifies the touched role as PvP or not, then compares that with whether the
 * caster is a PvP defender. When the roles are on opposing sides and the touched object carries a
 * ProtectShield, the item removes itself from the stage list it was registered in and destroys
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 觸發腳本
/// 使用時機:int_MP
/// 效果:攻擊
/// </summary>
public class ThunderBallItem : MonoBehaviour 
{
    /// <summary>
    /// 按下技能的人
    /// </summary>
    public BaseRoleControl RoleControl;
    //pvp技能施放技能道具
    public bool IsPvpItem;

    private void Awake()
    {
        // NameToLayer looks up the layer by name at runtime, so the "SpellItem" layer must exist
        // in the project's layer settings.
        gameObject.layer = LayerMask.NameToLayer("SpellItem");
        var theShpereCollider = gameObject.AddComponent<SphereCollider>();
        // The radius is in the object's local units and is scaled by its transform.
        theShpereCollider.radius = 240;
        theShpereCollider.isTrigger = true;

        // Unity raises trigger events only when at least one of the two colliders has a Rigidbody.
        // Gravity is off so the item does not fall.
        var theRigidBody = gameObject.AddComponent<Rigidbody>();
        theRigidBody.useGravity = false;
    }

    private void OnTriggerEnter(Collider inCollider)
    {
        BaseRoleControl theRoleControl = inCollider.gameObject.GetComponent<BaseRoleControl>();

        // Colliders without a BaseRoleControl are ignored.
        if (theRoleControl == null) return;

        var theRole = CheckRoleIsPvpRole(theRoleControl);
        //如果是用pvp施法
        if (RoleControl.RoleSkill.IsPvpDeffender)
        {
            if (!theRole)
            {
                CheckProtectShield(inCollider);
                return;
            }
        }
        else 
        {
            if (theRole)
            {
                CheckProtectShield(inCollider);
                return;
            }
        }
    }

    /// <summary>
    /// 查看角色是否為pvp角色
    /// </summary>
    /// <param name="inRole"></param>
    /// <returns></returns>
    private bool CheckRoleIsPvpRole(BaseRoleControl inRole)
    {
        // A member of the manager's PartyRoles is never treated as a PvP role.
        var theparaRole = GameStage.GameStageManager.Instance.PartyRoles;

        foreach (var item in theparaRole)
        {
            if (inRole == item)
            {
                return false;
            }
        }

        //如果不在我方隊伍，可能是pvp角色
        var thePvpStage = GameStage.GameStageManager.Instance.GameStage.GetComponent<PvpGameStage>();
        // Outside a PvP stage, no role counts as a PvP role.
        if (thePvpStage == null) return false;

        var thePvpRecords = thePvpStage.PvpRoleControls;

        foreach (var item in thePvpRecords)
        {
            if (inRole == item)
            {
                return true;
            }
        }

        return false;
    }

    private void CheckProtectShield(Collider inCollider)
    {
        var theProtectShield = inCollider.gameObject.GetComponent<ProtectShield>();

        if (theProtectShield != null)
        {
            // The list is chosen by IsPvpItem to match where CreateThunderBall registered this
            // item.
            if (IsPvpItem)
            {
                foreach (var item in GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList)
                {
                    var theItemCheck = item.GetComponent<ThunderBallItem>();

                    if (theItemCheck != null && theItemCheck == this)
                    {
                        GameStage.GameStageManager.Instance.GameStage.EnemySpellItmeList.Remove(item);
                        // Breaking right after Remove avoids continuing a foreach over a modified
                        // list, which would throw.
                        break;
                    }
                }
            }
            else 
            {
                foreach (var item in GameStage.GameStageManager.Instance.GameStage.SpellItmeList)
                {
                    var theItemCheck = item.GetComponent<ThunderBallItem>();

                    if (theItemCheck != null && theItemCheck == this)
                    {
                        GameStage.GameStageManager.Instance.GameStage.SpellItmeList.Remove(item);
                        break;
                    }
                }
            }

            // The object is destroyed only when the touched target has a ProtectShield. Without a
            // shield, the item passes through.
            Destroy(gameObject);
        }
    }
}
