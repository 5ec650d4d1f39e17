/*
 * Shields a role from incoming attacks with a trigger collider and three orbiting effects.
 * GenerateShield attaches or reuses a BoxCollider on the role, creates a rotation center at the
 * role's block and calls ShieldOpen, which loads or reactivates the effects and starts the
 * ShieldOffCheck poll. While the shield works, each LateUpdate spins the center and moves it with
 * the role's bone animation. OnTriggerEnter counts DamageObject and SpellItem hits aimed at the
 * protected side. ShieldOff disables the collider and effects once three hits land, the user dies
 * or the map leaves its playing states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RoleSkill;
using GameStage;

public class ProtectShield : MonoBehaviour {
    /// <summary>
    /// Number of absorbed hits after which IsWork turns false; with 3, the third counted hit shuts
    /// the shield off.
    /// </summary>
    private const int PROTECTLIMIT = 3;
    
    public int ProtectCount = 0;
    public BaseRoleControl SkillUser;
    public BoxCollider BoxCollider;
    public GameObject ShieldFxUp;
    public GameObject ShieldFxRightDown;
    public GameObject ShieldFxLeftDown;
    public GameObject RotateCenter;
    /// <summary>
    /// Collider of the last SpellItem absorbed, kept so a repeated trigger from the same spell is
    /// not counted twice.
    /// </summary>
    private Collider _enemyAttack;

    private Vector3 _shieldSize = new Vector3(220, 220, 220);
    /// <summary>
    /// Field initializers read Map.Instance, so the map must exist when this component is added.
    /// Effects sit 0.7 block above the center, and the center sits 0.5 block above the role's bone
    /// position.
    /// </summary>
    private Vector3 _shieldPositionOffsetUp = new Vector3(0, Map.Instance.Generator.BlockSize * 0.7f, 10);
    private Vector3 _rotateCenterPositionOffset = new Vector3(0, Map.Instance.Generator.BlockSize * 0.5f, 10);

    private float _rotateSpeed = 360;

    /// <summary>
    /// Rotation and follow run only while IsWork holds, so a shield that has been shut off stops
    /// moving.
    /// </summary>
    private void LateUpdate() {
        if (IsWork) {
            ShieldRotate();
            ShieldMove();
        }
    }

    /// <summary>
    /// Destroying RotateCenter also removes the effect objects parented under it; the component
    /// then destroys itself.
    /// </summary>
    private void OnDisable() {
        Object.Destroy(RotateCenter);
        Object.Destroy(this);
    }

    private void ShieldMove() {
        if (RotateCenter != null) {
            RotateCenter.transform.position = (SkillUser.RoleBoneAnimation).transform.position + _rotateCenterPositionOffset;
        }
    }

    /// <summary>
    /// Spins the center at 360 degrees per second, for example 7.2 degrees in a 0.02 s frame, and
    /// gives each effect the negated angle so the effects orbit without turning themselves.
    /// </summary>
    private void ShieldRotate() {
        if (RotateCenter == null) return;
        Vector3 euler = RotateCenter.transform.localEulerAngles;
        euler.z += _rotateSpeed * Time.deltaTime;
        RotateCenter.transform.localEulerAngles = euler;
        ShieldFxUp.transform.localEulerAngles = -euler;
        ShieldFxLeftDown.transform.localEulerAngles = -euler;
        ShieldFxRightDown.transform.localEulerAngles = -euler;
    }

    /// <summary>
    /// Must run before ShieldOpen, because it supplies the SkillUser, BoxCollider and RotateCenter
    /// that ShieldOpen and the trigger logic use. An existing BoxCollider on the role is reused and
    /// resized to 220 on each axis.
    /// </summary>
    public void GenerateShield(BaseRoleControl inRole, Skill.SkillInfo inSkillInfo) {
        SkillUser = inRole;
        var foundColliderComp = (inRole).gameObject.GetComponent<BoxCollider>();
        if (foundColliderComp == null) {
            (inRole).gameObject.AddComponent<BoxCollider>();
            foundColliderComp = (inRole).GetComponent<BoxCollider>();
        }
        BoxCollider = foundColliderComp;
        BoxCollider.size = _shieldSize;

        RotateCenter = new GameObject();
        RotateCenter.transform.position = (inRole.OwnerBlock).transform.position;
        ShieldOpen(inSkillInfo);
    }

    /// <summary>
    /// False once three hits are counted or any effect has been deactivated; reading activeSelf
    /// assumes all three effects exist.
    /// </summary>
    public bool IsWork {
        get {
            return ProtectCount < PROTECTLIMIT && ShieldFxUp.activeSelf && ShieldFxLeftDown.activeSelf && ShieldFxRightDown.activeSelf;
        }
    }

    private void OnTriggerEnter(Collider inCollider) {
        // Ignores re-entry of the spell collider that was already absorbed.
        if (_enemyAttack != null && _enemyAttack == inCollider) {
            return;
        }

        DamageObject foundDamageObject = (inCollider).gameObject.GetComponent<DamageObject>();
        if (foundDamageObject != null) {
            // Only hits aimed at the protected side are counted, but WorkCheck below runs for
            // every DamageObject.
            if (EnemyCheck(foundDamageObject) && IsWork) {
                ProtectCount++;
                UISound.Play(UISound.SoundEffects, "rrd_damage");
            }
            WorkCheck();
            return;
        }

        SpellItem spellItem = (inCollider).gameObject.GetComponent<SpellItem>();
        if (spellItem != null) {
            if (EnemyCheck(spellItem) && IsWork) {
                ProtectCount++;
                if (_enemyAttack == null || _enemyAttack != inCollider) {
                    _enemyAttack = inCollider;
                    // The counted spell is ended through ProcessFinish(false), and its collider is
                    // remembered.
                    spellItem.ProcessFinish(false);
                }
            }
            WorkCheck();
        }
    }

    /// <summary>
    /// When the user is not a PvP defender, the party is protected and this returns true if any
    /// target is a party role. As defender the result is inverted: it returns true only when no
    /// target is a party role, which includes an empty target list. Example: targets [A] with party
    /// [A, B] gives true for an attacker and false for a defender.
    /// </summary>
    private bool EnemyCheck(DamageObject inDamageObject) {
        List<BaseRoleControl> targets = inDamageObject.TargetRoles;
        List<BaseRoleControl> partyRoles = GameStageManager.Instance.PartyRoles;

        if (!SkillUser.RoleSkill.IsPvpDeffender) {
            foreach (BaseRoleControl target in targets) {
                foreach (BaseRoleControl role in partyRoles) {
                    if (target == role) {
                        return true;
                    }
                }
            }
            return false;
        }
        else {
            foreach (BaseRoleControl target in targets) {
                foreach (BaseRoleControl role in partyRoles) {
                    if (target == role) {
                        return false;
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Applies the same rule as the DamageObject overload to the spell's single target.
    /// </summary>
    private bool EnemyCheck(SpellItem inSpellItem) {
        BaseRoleControl target = inSpellItem.Target;
        List<BaseRoleControl> partyRoles = GameStageManager.Instance.PartyRoles;

        if (!SkillUser.RoleSkill.IsPvpDeffender) {
            foreach (BaseRoleControl role in partyRoles) {
                if (target == role) {
                    return true;
                }
            }
            return false;
        }
        else {
            foreach (BaseRoleControl role in partyRoles) {
                if (target == role) {
                    return false;
                }
            }
            return true;
        }
    }

    private void WorkCheck() {
        if (!IsWork) {
            ShieldOff();
        }
    }

    /// <summary>
    /// Polls once per second and shuts the shield off when the map state is neither RUNNING nor
    /// MAP_END or the user has died; the loop also ends once IsWork is false.
    /// </summary>
    public IEnumerator ShieldOffCheck() {
        while (IsWork) {
            if ((Map.Instance.State != Map.GameState.RUNNING && Map.Instance.State != Map.GameState.MAP_END) || 
                (SkillUser != null && SkillUser.IsDead)) {
                ShieldOff();
                yield break;
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Resets the hit count and re-arms the collider as a trigger. Missing effects are loaded from
    /// the skill's SpellItemFX prefab, while effects kept from an earlier ShieldOff are only
    /// reactivated.
    /// </summary>
    public void ShieldOpen(Skill.SkillInfo inSkillInfo) {
        ProtectCount = 0;
        BoxCollider.enabled = true;
        BoxCollider.isTrigger = true;
        if (ShieldFxUp == null) {
            ShieldFxUp = SyreVik.Util.ResourceHelper.LoadPrefab<GameObject>(inSkillInfo.SkillTableData.SpellItemFX);
            ShieldFxUp.transform.SetParent(RotateCenter.gameObject.transform, false);
            ShieldFxUp.transform.position = RotateCenter.transform.position + _shieldPositionOffsetUp;
        }
        else {
            ShieldFxUp.SetActive(true);
        }
        // Each new effect is placed at the same world point above the center, but the center is
        // turned between placements (0, then 120, then 240 degrees), so the three end up 120
        // degrees apart around it.
        RotateCenter.transform.localEulerAngles = new Vector3(0, 0, 120);
        if (ShieldFxRightDown == null) {
            ShieldFxRightDown = SyreVik.Util.ResourceHelper.LoadPrefab<GameObject>(inSkillInfo.SkillTableData.SpellItemFX);
            ShieldFxRightDown.transform.SetParent(RotateCenter.gameObject.transform, false);
            ShieldFxRightDown.transform.position = RotateCenter.transform.position + _shieldPositionOffsetUp;
        }
        else {
            ShieldFxRightDown.SetActive(true);
        }
        RotateCenter.transform.localEulerAngles = new Vector3(0, 0, 240);
        if (ShieldFxLeftDown == null) {
            ShieldFxLeftDown = SyreVik.Util.ResourceHelper.LoadPrefab<GameObject>(inSkillInfo.SkillTableData.SpellItemFX);
            ShieldFxLeftDown.transform.SetParent(RotateCenter.gameObject.transform, false);
            ShieldFxLeftDown.transform.position = RotateCenter.transform.position + _shieldPositionOffsetUp;
        }
        else {
            ShieldFxLeftDown.SetActive(true);
        }
        StartCoroutine(ShieldOffCheck());
    }

    /// <summary>
    /// Effects are deactivated rather than destroyed so ShieldOpen can reuse them; their inactive
    /// state also makes IsWork false.
    /// </summary>
    private void ShieldOff() {
        BoxCollider.enabled = false;
        ShieldFxUp.SetActive(false);
        ShieldFxLeftDown.SetActive(false);
        ShieldFxRightDown.SetActive(false);
    }
}
