/*
 * Static helpers for skill code. They create spell objects half a block above a position, gather
 * neighbouring blocks, check whether a block can be targeted, and attach effect prefabs loaded
 * from Resources.
 */
using SyreVik.UUI;
using SyreVik.Util;
using Skill;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using GameStage;

public class RoleSkillHelper : MonoBehaviour
{
    /// <summary>
    /// Create SpellItem
    /// </summary>
    public static SpellItem CreateSpellItem(Transform inStartTransform, string inPrefabName)
    {
        // New game object
        GameObject newObject = ResourceHelper.LoadPrefab<GameObject>(inPrefabName);

        // Placed under the same parent as the start transform, with worldPositionStays false, so
        // the local position set next applies directly.
        newObject.transform.SetParent(inStartTransform.parent, false);
        // Raised by half a block, so a block size of 100 puts it 50 units above the start
        // transform.
        newObject.transform.localPosition = inStartTransform.localPosition
            + new Vector3(0, (float)Map.Instance.Generator.BlockSize * 0.5f, 0);

        return newObject.AddComponent<SpellItem>();
    }

    public static SpellItem CreateSpellItem(Transform inTransform, Vector3 inStartPosition, string inPrefabName)
    {
        // New game object
        GameObject newObject = ResourceHelper.LoadPrefab<GameObject>(inPrefabName);

        newObject.transform.SetParent(inTransform.parent, false);
        // This overload sets a world position instead, still lifted by half a block size.
        newObject.transform.position = inStartPosition + new Vector3(0, (float)Map.Instance.Generator.BlockSize * 0.5f, 0);

        return newObject.AddComponent<SpellItem>();
    }

    public static void AddNearBlock(Block inBlock, Vector2 inLocation, ref List<Block> inBlocks, bool inAllowNull = false)
    {
        if (inBlock == null)
            return;

        // The neighbour is found by adding the offset to the block's grid location: (3, 4) plus
        // (1, 0) looks up (4, 4).
        Block nextBlock = Map.Instance.GetBlock(inBlock.Locate + inLocation);
        // A missing neighbour is skipped unless inAllowNull is set, in which case null is added.
        if (nextBlock != null || inAllowNull)
            inBlocks.Add(nextBlock);
    }

    public static bool IsBlockValid(Block inBlock, bool inAllowObstacle = false)
    {
        if (inBlock == null)
            return false;

        if (inBlock.CantDig)
            return false;

        if (inBlock.Mist)
            return false;

        // Mines and obstacles that still have life reject the block unless inAllowObstacle is set.
        // Ones with zero life pass.
        if (inAllowObstacle == false && inBlock.Life > 0)
        {
            if (inBlock.BlockCategory == EBlockCategory.MINE ||
                inBlock.BlockCategory == EBlockCategory.OBSTACLE)
                return false;
        }

        return true;
    }


    public static void AddFx(string inFxName, Transform inParent)
    {
        AddFx(inFxName, inParent, new Vector3(0, 0, -1));
    }

    public static void AddFx(string inFxName, Transform inParent, Vector3 inPos)
    {
        // Effects are looked up under "Prefabs/" in Resources, and a missing prefab is skipped
        // without error.
        UnityEngine.Object fxRes = Resources.Load("Prefabs/" + inFxName);
        if (fxRes != null)
        {
            GameObject fxObj = UnityEngine.Object.Instantiate(fxRes) as GameObject;
            if (fxObj != null)
            {
                fxObj.transform.SetParent(inParent, false);
                fxObj.transform.localPosition = inPos;
            }
        }
    }
}
