/*
 * Static helpers that turn a broken block's drop list into physical nugget objects and fire a
 * special block's skill. Each of the two working Nugget overloads skips entries with a count of
 * zero or less and creates one nugget per remaining entry through CreateNugget. Only the overload
 * with the out list hands the created nuggets back.
 */
using UnityEngine;
using System.Collections.Generic;
using Item;
using Drop;

public class BlockBehavior
{
    public static void Nugget(Block inBlock, out List<Nugget> outNuggets)
    {
        outNuggets = new List<Nugget>();
        foreach (ItemData itemData in inBlock.BlockInfoData.DropList)
        {
            if (itemData.Count <= 0)
                continue;

            Nugget nugget = CreateNugget(inBlock, itemData.Count, itemData.ItemTableData, itemData);
            if (nugget != null)
            {
                outNuggets.Add(nugget);
            }
        }
    }

    public static void Nugget(Block inBlock)
    {
        foreach (ItemData dropElemt in inBlock.BlockInfoData.DropList)
        {
            if (dropElemt.Count <= 0)
                continue;

            CreateNugget(inBlock, dropElemt.Count, dropElemt.ItemTableData, dropElemt);
        }
    }

    public static void Nugget(Block inBlock, string inID)
    {
    }

    private static Nugget CreateNugget(Block inBlock, int inItemCount, ItemTableData theItemTableData, ItemData inItemData)
    {
        // Each nugget spawns under the block at a random x within 30 percent of the block size
        // either side, so a size of 100 gives -30 to 30. It is then pushed by an explosion centred
        // 7 units below it.
        GameObject nuggetClone = Object.Instantiate(Resources.Load("Prefabs/Map/Block/Nugget")) as GameObject;
        nuggetClone.transform.SetParent(inBlock.transform, false);
        nuggetClone.transform.localPosition = new Vector3(Random.Range(-Map.Instance.Generator.BlockSize * 0.3f, Map.Instance.Generator.BlockSize * 0.3f), 0, -1);

        nuggetClone.GetComponent<Rigidbody>().AddExplosionForce(MiscSetting.Instance.NuggetForce, nuggetClone.transform.position + new Vector3(0, -7, 0), 0);

        Nugget nugget = nuggetClone.GetComponent<Nugget>();
        nugget.ItemTableData = theItemTableData;
        nugget.ItemCount = inItemCount;

        Sprite sprite = Util.SpriteHelper.GetMapSprite(theItemTableData.NuggetSprite);
        // A missing sprite is only logged; the nugget still spawns and keeps its item data and
        // count.
        if (sprite == null)
        {
            Debug.Log("Sprite[" + theItemTableData.NuggetSprite + "] not found, MapSpriteCollection");
        }

        nugget.NuggetSprite.sprite = sprite;
        nugget.ItemData = inItemData;
        return nugget;
    }

    /// <summary>
    /// 角色被觸碰到特殊也觸發技能
    /// </summary>
    /// <param name="block"></param>
    public static void SpecialCharacter(Block block)
    {
        block.Special.Cast();
    }
}
