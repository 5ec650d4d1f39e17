/*
 * Pools map blocks. GenerateLine returns one block per row, reusing queued blocks before
 * instantiating the prefab, and RecycleLine deactivates blocks and queues them.
 */
using System.Collections.Generic;
using UnityEngine;

//地圖格子的物件池: 產生一整行格子, 回收離開畫面的行
public class BlockCollector : MonoBehaviour
{
    public const string BlockPrefabPath = "Prefabs/Map/Block/Block";

    public static BlockCollector Instance;

    private readonly Queue<Block> _recycledBlocks = new Queue<Block>();

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        // Clears Instance only if it still points here, so a newer collector keeps its reference.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public List<Block> GenerateLine(int inRows)
    {
        List<Block> line = new List<Block>();
        for (int i = 0; i < inRows; ++i)
        {
            Block block = null;
            // Skips queued blocks that were destroyed in the meantime; Unity compares those equal
            // to null.
            while (block == null && _recycledBlocks.Count > 0)
            {
                block = _recycledBlocks.Dequeue();
            }
            if (block == null)
            {
                GameObject blockObj = Instantiate(Resources.Load(BlockPrefabPath)) as GameObject;
                blockObj.transform.SetParent(transform, false);
                block = blockObj.GetComponent<Block>();
            }
            // Reused blocks are returned still inactive.
            line.Add(block);
        }
        return line;
    }

    public void RecycleLine(List<Block> inBlocks)
    {
        foreach (Block block in inBlocks)
        {
            block.gameObject.SetActive(false);
            // There is no duplicate check: recycling a block twice queues it twice.
            _recycledBlocks.Enqueue(block);
        }
    }
}
