/*
 * Builds the block field for one stage section. GenerateBlock reads the section's block IDs, asks
 * BlockCollector for extra lines until RealBlocksMap covers the range, then places and resets each
 * block. Entries sit five per column, so index i is column i/5 and row i%5. RecycleLine hands the
 * front column back to BlockCollector and advances HeadIndex.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BlockGenerator : MonoBehaviour {
	[Tooltip("Block Size(Pixel)")]
	public float BlockSize;
	[Tooltip("Lines of blocks to be pre-created when game starts")]	
	public int PreCreateLineCount;
	public float RecycleXPos ;
	public float ClearXPos;
	public int DeadZoneBuffer = 2; 
	public int HeadIndex = 0;
	public Grid Grid;
	public GameObject DistanceLabelTemplate;

	public float YStartPos;

	private List<GameObject> _lineList;
	public List<string> BlockMap = new List<string>();

	public List<Block> RealBlocksMap = new List<Block>();		//所有一直會翻新的Block資料

	public Animator JumpingAnimator;

	public string RockBlockID;

	void Awake()
	{
		// Height 5 matches the five blocks per column used here, so Grid indices and RealBlocksMap
		// indices agree.
		Grid = new Grid(5);
		YStartPos = GetYStartPos();
		
	}
	
	float GetYStartPos()
	{
		// Puts the bottom row 1.5 blocks below zero: with BlockSize 100 the five rows sit at -150,
		// -50, 50, 150 and 250.
		return (- 1.5f * BlockSize);
	}
	
	public StageBlockData OldStageBlockData = null;
	public BlockCollector BlockCollector;
	/// <summary>
	/// 把舊關卡的BlockGameObject清除 並 丟掉 GameObject 中的 Block
	/// </summary>
	public void RealBlockMapClear()
	{
		// Blocks are destroyed only after GenerateBlock has set OldStageBlockData; the map is
		// emptied from the front until no entry is left.
		if(OldStageBlockData != null)
		{
			for(;;)
			{
				if(RealBlocksMap.Count == 0)
					break;
				Destroy(RealBlocksMap[0].gameObject);
				RealBlocksMap.RemoveAt(0);
			}
		}
		OldStageBlockData = null;
	}
	
	public void GenerateBlock(StageBlockData inStageBlockData , int inStartIndex/*起始產生的歷史資料索引*/)
	{
		OldStageBlockData = inStageBlockData;

		List<BlockInfoData> test;
		inStageBlockData.AllBlockInfoData.TryGetValue(inStageBlockData.NowSection , out test);

		BlockMap.Clear();
		foreach(BlockInfoData item in test)
		{
			string gReletiveBlockID = string.Empty;
			gReletiveBlockID = item.BlockID ;
			BlockMap.Add(gReletiveBlockID);
		}

		// Columns to cover: with 20 IDs and inStartIndex 3 this is 7, so indices 15 to 34 are
		// filled from BlockMap 0 to 19.
		int tEndIndex = BlockMap.Count/5 + inStartIndex;
		//補滿缺少的RealBlocks
		for (int i = 0; i < (tEndIndex)*5 ; i ++)
		{
			
			if ( i < RealBlocksMap.Count)
				continue;
			else
			{
				// Each call appends a whole line, so the map can grow past i; later passes skip
				// while i is below the new count.
				List<Block> tempLine = BlockCollector.Instance.GenerateLine(inStageBlockData.MaxRows);
				
				foreach(Block item in tempLine)
				{
					RealBlocksMap.Add(item);
				}
			}
			
		}

		for (int i = inStartIndex*5; i < tEndIndex *5; i ++)
		{
			BlockInfoData tempBlockInfoData = inStageBlockData.AllBlockInfoData[inStageBlockData.NowSection][i - inStartIndex*5];
			Block tempBlock = RealBlocksMap[i];
			RealBlockStatusSet(tempBlock, tempBlockInfoData, i);
			
			InitRealBlocks(tempBlock ,BlockMap[i - inStartIndex * 5]);
			// Remembers the ID of the first undiggable block seen; once set, it is kept across
			// later calls.
			if(string.IsNullOrEmpty(RockBlockID))
			{
				if(tempBlock.CantDig)
					RockBlockID = tempBlock.BlockTableData.Id;
			}
		}
	}
	

	void RealBlockStatusSet(Block block ,  BlockInfoData inBlockInfoData ,int inIndex )
	{
		block.gameObject.SetActive(true);
		block.transform.SetParent(gameObject.transform , false);
		block.Locate = new Vector2(inIndex /5 , inIndex %5);
		block.transform.localPosition = new Vector3(inIndex /5 * BlockSize, YStartPos + inIndex %5 * BlockSize ,0);
		block.name = "Block_" + RealBlocksMap[inIndex].Locate;
		block.BlockInfoData = inBlockInfoData;
	}
	
	//更新block的塊狀圖案
	void InitRealBlocks(Block block , string inBlockID)
	{
		block.Reset(inBlockID , this);
		block.ID = inBlockID;
	}
	public void RecycleLine()
	{
		if(RealBlocksMap == null || RealBlocksMap.Count <= 0)
			return;
			
		List<Block> tempList = new List<Block>();
		for (int i = 0 ; i < 5 ;i ++)
		{
			tempList.Add(RealBlocksMap[i]);
		}
		for (int i = 0 ; i != 5 ;i ++)
		{
			RealBlocksMap.RemoveAt(0);
		}
		HeadIndex ++;

		BlockCollector.Instance.RecycleLine(tempList);
	}
}
