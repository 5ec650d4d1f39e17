/*
 * Builds monster spell projectiles. Emit picks a creator from a table indexed by the skill level's
 * SpellItemEmitType, and each creator spawns BaseSpellItem objects under the map generator, each
 * carrying DamageObject children built from the skill data. Spawned items start at the owner's
 * block with z set to -5 and get a direction or, for the ring pattern, rotated damage children.
 * Every spell item is also registered in the stage's EnemySpellItmeList when it is created.
 */
using UnityEngine;
using System.Collections.Generic;
using GameStage;
using System;

/// <summary>
/// Inputs for one monster emission: table rows for damage, speed and effects, the casting role, and
/// the target list handed to every DamageObject.
/// </summary>
public class MonsterSpellItemEmitInfo
{
    public Monster.MonsterSkillMainTableData SkillMainData;
    public Monster.MonsterSkillLevelTableData SkillLevelData;
    public BaseRoleControl OwnerRole;
    public List<BaseRoleControl> TargetRoles;
}

public class CharacterSpellItemEmitInfo
{
    public Skill.SkillInfo SkillInfo;
    public BaseRoleControl OwnerRole;
    public List<BaseRoleControl> TargetRoles;
}

public class SpellItemEmitter
{
    /// <summary>
    /// Index i handles emit type value i, so the entries must stay in the same order as
    /// Monster.ESpellItemEmitType; adding a type means adding its creator at the matching position.
    /// </summary>
    static readonly Func<MonsterSpellItemEmitInfo, List<BaseSpellItem>>[] SpellItemCreators =
    {
        SpellItemCreator_None,
        SpellItemCreator_DirectToLeaderRole,
        SpellItemCreator_TwoWayUpDown,
        SpellItemCreator_TwoWayLeftRight,
        SpellItemCreator_FourWayCross,
        SpellItemCreator_FourWayX,
        SpellItemCreator_EightWay,
        SpellItemCreator_CircleRotate,
        SpellItemCreator_Laser,
        SpellItemCreator_Horizontal,
        SpellItemCreator_Vertical,
        SpellItemCreator_Area,
    };

    static Func<MonsterSpellItemEmitInfo, List<BaseSpellItem>> GetCreator(Monster.ESpellItemEmitType inType)
    {
        int inEmitIndex = (int)inType;

        // Types past the end of the table get null, which Emit turns into an empty list rather
        // than an exception.
        if(inEmitIndex >= SpellItemCreators.Length)
        {
            return null;
        }

        return SpellItemCreators[inEmitIndex];
    }

    public static List<BaseSpellItem> Emit(MonsterSpellItemEmitInfo inMonsterSpellItemEmitInfo)
    {
        // SkillLevelData must be set, since its emit type picks the creator.
        Func<MonsterSpellItemEmitInfo, List<BaseSpellItem>> creator = GetCreator(inMonsterSpellItemEmitInfo.SkillLevelData.SpellItemEmitType);

        if(creator != null)
        {
            return creator(inMonsterSpellItemEmitInfo);
        }
        else
        {
            return new List<BaseSpellItem>();
        }
    }

    public static BaseSpellItem CreateSpellItem()
    {
        // Registering here means every spell item, from any creator, is tracked in the stage's
        // enemy list.
        GameObject item = new GameObject("SpellItem");
        BaseSpellItem spellItem = item.AddComponent<BaseSpellItem>();
        GameStageManager.Instance.GameStage.EnemySpellItmeList.Add(spellItem.gameObject);
        return spellItem;
    }
    
    public static DamageObject CreateDamageObject(BaseRoleControl inAttacker, List<BaseRoleControl> inTargets, Skill.EAttackType inAttackType, float inDamageRate, float inDamageConstant, string inFxName, string inHitFxName)
    {
        GameObject item = new GameObject("DamageObject");
        DamageObject damageObject = item.AddComponent<DamageObject>();
        // All damage objects of one emission share the caller's TargetRoles list object, not
        // copies of it.
        damageObject.TargetRoles = inTargets;
        damageObject.Attacker = inAttacker;
        damageObject.AttackType = inAttackType;
        damageObject.DamageRate = inDamageRate;
        damageObject.DamageConstant = inDamageConstant;
        damageObject.HitFxName = inHitFxName;


        // The effect object is parented with worldPositionStays false, so it sits at the damage
        // object's origin. If LoadPrefab returns null, only an error is logged and the damage
        // object is returned without visuals.
        GameObject go = SyreVik.Util.ResourceHelper.LoadPrefab<GameObject>(inFxName);
        if (go != null)
        {
            go.transform.SetParent(item.transform, false);
        }
        else
        {
            Debug.LogError("MonsterSkill MainFx:" + inFxName + " not found");
        }

        return damageObject;
    }

    static List<BaseSpellItem> CreateBaseSpellItem(MonsterSpellItemEmitInfo inInfo, int inCount)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        // Each item gets its speed and rotate speed from the level data, an upward default
        // direction, and one DamageObject child at its local origin; callers then overwrite
        // position and direction for their pattern.
        for(int i = 0; i < inCount; ++i)
        {
            BaseSpellItem spellItem = CreateSpellItem();
            spellItem.transform.SetParent(Map.Instance.Generator.transform, false);
            spellItem.Speed = inInfo.SkillLevelData.SpellItemSpeed;
            spellItem.RotateSpeed = inInfo.SkillLevelData.RotateSpeed;
            spellItem.TargetDirection = Vector3.up;

            DamageObject damageObject = CreateDamageObject(
                inInfo.OwnerRole, inInfo.TargetRoles, inInfo.SkillMainData.AttackType,
                inInfo.SkillLevelData.DamageRate, inInfo.SkillLevelData.DamageConstant,
                inInfo.SkillMainData.MainFx, inInfo.SkillMainData.HitFx);
            damageObject.transform.SetParent(spellItem.transform, false);

            result.Add(spellItem);
        }

        return result;
    }

    /// <summary>
    /// Table slot 0 spawns nothing and returns an empty list.
    /// </summary>
    private static List<BaseSpellItem> SpellItemCreator_None(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();
        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_DirectToLeaderRole(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 1);

        // Aims at the block of the stage's current node. The direction is taken before z is
        // changed, so it includes any z difference between the two blocks, and equal positions
        // give a zero vector.
        Block block = GameStageManager.Instance.GameStage.NowNode.Block;
        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;

        result[0].TargetDirection = (block.transform.position - ownerPosition).normalized;

        ownerPosition.z = -5f;
        // Placed at the owner's block with z -5, like every creator here.
        result[0].transform.position = ownerPosition;

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_TwoWayUpDown(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 2);

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;

        result[0].transform.position = ownerPosition;
        // Quaternion.Euler(0, 0, a) * Vector3.up turns up counterclockwise by a degrees about z: 0
        // gives (0, 1, 0), moving up, and 180 gives (0, -1, 0), moving down.
        result[0].TargetDirection = (Quaternion.Euler(0f, 0f, 0f) * Vector3.up);

        result[1].transform.position = ownerPosition;
        result[1].TargetDirection = (Quaternion.Euler(0f, 0f, 180f) * Vector3.up);

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_TwoWayLeftRight(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 2);        

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;

        result[0].transform.position = ownerPosition;
        // -90 turns up to (1, 0, 0), moving right, and 90 to (-1, 0, 0), moving left.
        result[0].TargetDirection = (Quaternion.Euler(0f, 0f, -90f) * Vector3.up);

        result[1].transform.position = ownerPosition;
        result[1].TargetDirection = (Quaternion.Euler(0f, 0f, 90f) * Vector3.up);

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_FourWayCross(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 4);

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;

        // The same four directions as the two two-way creators combined: up, down, right and left,
        // all starting from one point.
        result[0].transform.position = ownerPosition;
        result[0].TargetDirection = (Quaternion.Euler(0f, 0f, 0f) * Vector3.up);

        result[1].transform.position = ownerPosition;
        result[1].TargetDirection = (Quaternion.Euler(0f, 0f, 180f) * Vector3.up);

        result[2].transform.position = ownerPosition;
        result[2].TargetDirection = (Quaternion.Euler(0f, 0f, -90f) * Vector3.up);

        result[3].transform.position = ownerPosition;
        result[3].TargetDirection = (Quaternion.Euler(0f, 0f, 90f) * Vector3.up);

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_FourWayX(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 4);

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;

        result[0].transform.position = ownerPosition;
        // Diagonals: 45 gives about (-0.71, 0.71), up-left; -45 gives up-right, 135 down-left and
        // -135 down-right.
        result[0].TargetDirection = (Quaternion.Euler(0f, 0f, 45f) * Vector3.up);

        result[1].transform.position = ownerPosition;
        result[1].TargetDirection = (Quaternion.Euler(0f, 0f, -45f) * Vector3.up);

        result[2].transform.position = ownerPosition;
        result[2].TargetDirection = (Quaternion.Euler(0f, 0f, 135f) * Vector3.up);

        result[3].transform.position = ownerPosition;
        result[3].TargetDirection = (Quaternion.Euler(0f, 0f, -135f) * Vector3.up);

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_EightWay(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = CreateBaseSpellItem(inInfo, 8);

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;

        // Indices 0 to 3 repeat the cross directions and 4 to 7 the diagonals, so the eight items
        // are 45 degrees apart.
        result[0].transform.position = ownerPosition;
        result[0].TargetDirection = (Quaternion.Euler(0f, 0f, 0f) * Vector3.up);

        result[1].transform.position = ownerPosition;
        result[1].TargetDirection = (Quaternion.Euler(0f, 0f, 180f) * Vector3.up);

        result[2].transform.position = ownerPosition;
        result[2].TargetDirection = (Quaternion.Euler(0f, 0f, -90f) * Vector3.up);

        result[3].transform.position = ownerPosition;
        result[3].TargetDirection = (Quaternion.Euler(0f, 0f, 90f) * Vector3.up);

        result[4].transform.position = ownerPosition;
        result[4].TargetDirection = (Quaternion.Euler(0f, 0f, 45f) * Vector3.up);

        result[5].transform.position = ownerPosition;
        result[5].TargetDirection = (Quaternion.Euler(0f, 0f, -45f) * Vector3.up);

        result[6].transform.position = ownerPosition;
        result[6].TargetDirection = (Quaternion.Euler(0f, 0f, 135f) * Vector3.up);

        result[7].transform.position = ownerPosition;
        result[7].TargetDirection = (Quaternion.Euler(0f, 0f, -135f) * Vector3.up);

        return result;
    }

    /// <summary>
    /// Builds one spell item holding DamageObjectCount damage objects in a ring, instead of calling
    /// CreateBaseSpellItem, which would attach a single centered damage object.
    /// </summary>
    private static List<BaseSpellItem> SpellItemCreator_CircleRotate(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        BaseSpellItem spellItem = CreateSpellItem();
        spellItem.transform.SetParent(Map.Instance.Generator.transform, false);
        spellItem.Speed = inInfo.SkillLevelData.SpellItemSpeed;
        spellItem.RotateSpeed = inInfo.SkillLevelData.RotateSpeed;
        spellItem.TargetDirection = Vector3.up;

        Vector3 ownerPosition = inInfo.OwnerRole.OwnerBlock.transform.position;
        ownerPosition.z = -5f;
        spellItem.transform.position = ownerPosition;

        // Step between ring members; for example, count 4 gives 90, so the roots are turned 0, 90,
        // 180 and 270 degrees. A count of 0 makes the step infinite, but the loop then does not
        // run, leaving an item with no damage objects.
        float angle = 360f / inInfo.SkillLevelData.DamageObjectCount;
        float rotate = 0f;
        for (int i = 0; i < inInfo.SkillLevelData.DamageObjectCount; ++i)
        {
            GameObject dummyRoot = new GameObject("DummyRoot");

            DamageObject damageObject = CreateDamageObject(
                inInfo.OwnerRole, inInfo.TargetRoles, inInfo.SkillMainData.AttackType,
                inInfo.SkillLevelData.DamageRate, inInfo.SkillLevelData.DamageConstant,
                inInfo.SkillMainData.MainFx, inInfo.SkillMainData.HitFx);
            damageObject.transform.SetParent(dummyRoot.transform, false);
            // Offset 120 units along the root's local up; turning the root afterwards swings that
            // offset around the item, giving a ring of radius 120.
            damageObject.transform.localPosition = new Vector3(0f, 120f, 0f);
            damageObject.transform.localEulerAngles = Vector3.zero;

            // Parenting with worldPositionStays false keeps the zero local position, so every root
            // sits at the spell item's center.
            dummyRoot.transform.SetParent(spellItem.transform, false);
            dummyRoot.transform.localEulerAngles = new Vector3(0f, 0f, rotate);
            rotate += angle;
        }


        // The result holds only the single carrier item, however many damage objects it has.
        result.Add(spellItem);

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_Laser(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_Horizontal(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_Vertical(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        return result;
    }

    private static List<BaseSpellItem> SpellItemCreator_Area(MonsterSpellItemEmitInfo inInfo)
    {
        List<BaseSpellItem> result = new List<BaseSpellItem>();

        return result;
    }
    
}
