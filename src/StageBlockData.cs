/*
 * Holds a stage's grid size, section keys and the block data stored under each section. It sums
 * the drop lists of every stored block into one list with a single entry per item Id.
 */
using Item;
using System.Collections.Generic;

public class StageBlockData
{
    /// <summary> 關卡最大列數 </summary>
    public int MaxRows;
    /// <summary> 關卡最大行數 </summary>
    public int MaxCols;
    /// <summary> 此關卡 存放區塊資料 的首關鍵字 </summary>
    public string StageFirstSection;
    /// <summary> 當此區塊內物件沒有時，將使用的關鍵字 </summary>
    public string NowSection;
    /// <summary> 此關卡 索引偏移列表 </summary>
    public int IndexOffset;

    /// <summary> 儲存 遊戲開始前 所有區塊資料 </summary>
    public Dictionary<string, List<BlockInfoData>> AllBlockInfoData;

    public StageBlockData()
    {
        AllBlockInfoData = new Dictionary<string, List<BlockInfoData>>();
    }

    /// <summary>
    /// Clears the output first, so its old contents are replaced. Example: two blocks dropping item
    /// 7 with counts 2 and 3 yield one entry with count 5.
    /// </summary>
    public void DropItemSum(ref List<ItemData> outItems)
    {
        outItems.Clear();

        foreach (List<BlockInfoData> listInfo in AllBlockInfoData.Values)
        {
            foreach (BlockInfoData info in listInfo)
            {
                AddItems(info, ref outItems);
            }
        }
    }

    void AddItems(BlockInfoData inData, ref List<ItemData> outItems)
    {
        foreach (ItemData item in inData.DropList)
        {
            AddItem(item, ref outItems);
        }
    }

    void AddItem(ItemData inData, ref List<ItemData> outItems)
    {
        // Linear search by Id; a new Id gets a fresh ItemData starting at 0, so later sums never
        // change the source block's own entry.
        ItemData findItem = outItems.Find(delegate(ItemData x) 
        {
            return x.Id == inData.Id;
        });
        if (findItem == null)
        {
            ItemData item = new ItemData(inData.Id, 0);
            item.Count += inData.Count;
            outItems.Add(item);
            return;
        }
        findItem.Count += inData.Count;
    }
}
