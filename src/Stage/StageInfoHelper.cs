/*
 * Builds per-stage lists of boss monsters and countable drop items once, on first use, keyed by
 * the stage ID as a string. Both getters call Init first. Init fills the two static dictionaries
 * from every stage table row, and its null check on the monster map makes each later call return
 * at once. For each stage, the blocks of its stage rule are scanned: monster blocks can add the
 * monster plus its drops and the drops of its dead block, and chest blocks add their drops.
 * Unknown IDs get a fresh empty list, not null.
 */
using Stage;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stage
{
	public class StageInfoHelper
	{
		/// <summary>
		/// Null until Init runs; its null state is the only guard against rebuilding both maps.
		/// </summary>
		public static Dictionary<string, List<Game.Monster.MonsterTableData>> StageMonstersMap;
		public static Dictionary<string, List<Item.ItemTableData>> StageItemTableDatasMap;

		public static List<Game.Monster.MonsterTableData> GetStageMonsterList(string inID)
		{
			Init();

			List<Game.Monster.MonsterTableData> monsterList;
			if (StageMonstersMap.TryGetValue(inID, out monsterList))
			{
				// The cached list itself is returned, so a caller that changes it alters what
				// every later caller sees.
				return monsterList;
			}

			return new List<Game.Monster.MonsterTableData>();
		}

		public static List<Item.ItemTableData> GetStageItemList(string inID)
		{
			Init();

			List<Item.ItemTableData> itemTableDatas;
			if (StageItemTableDatasMap.TryGetValue(inID, out itemTableDatas))
			{
				return itemTableDatas;
			}

			return new List<Item.ItemTableData>();
		}

		public static void Init()
		{
			if (StageMonstersMap != null)
			{
				return;
			}

			StageMonstersMap = new Dictionary<string, List<Game.Monster.MonsterTableData>>();
			StageItemTableDatasMap = new Dictionary<string, List<Item.ItemTableData>>();

			foreach (StageTableData stageTableData in StageTableData.DataSource.Datas)
			{
				InitStageInfo(stageTableData);
			}
		}

		private static void InitStageInfo(StageTableData theStageTableData)
		{
			// Both lists are registered before the rule lookup, so a stage without a rule still
			// maps to two empty lists.
			List<Game.Monster.MonsterTableData> monsterTableDatas;
			if (!StageMonstersMap.TryGetValue(Convert.ToString(theStageTableData.ID), out monsterTableDatas))
			{
				monsterTableDatas = new List<Game.Monster.MonsterTableData>();
				StageMonstersMap[Convert.ToString(theStageTableData.ID)] = monsterTableDatas;
			}

			List<Item.ItemTableData> itemTableDatas;
			if (!StageItemTableDatasMap.TryGetValue(Convert.ToString(theStageTableData.ID), out itemTableDatas))
			{
				itemTableDatas = new List<Item.ItemTableData>();
				StageItemTableDatasMap[Convert.ToString(theStageTableData.ID)] = itemTableDatas;
			}

			List<BlockOfGroupID> ruleList = BlockOfGroupID.GetStageRule(Convert.ToString(theStageTableData.ID));
			if (ruleList == null)
			{
				return;
			}

			foreach (BlockOfGroupID blockOfGroupID in ruleList)
			{
				BlockTableData blockData = BlockTableData.GetTableData(blockOfGroupID.IntID);
				if (blockData == null)
				{
					continue;
				}

				if (blockData.Category == EBlockCategory.MONSTER)
				{
					Game.Monster.MonsterTableData monsterData = Game.Monster.MonsterTableData.GetTableData(blockData.RefID);
					if (monsterData == null)
					{
						continue;
					}

					// Only boss-box blocks put a monster in the list, each monster once, but drops
					// are gathered from every monster block.
					if (!monsterTableDatas.Contains(monsterData) && blockData.IsBossBox)
					{
						monsterTableDatas.Add(monsterData);
					}

					PrcoessAddDropItem(monsterData.DropID, itemTableDatas); //怪物掉落列表

					//怪物死亡实体
					if (!string.IsNullOrEmpty(monsterData.DeadBlockID))
					{
						// int.Parse throws on a non-numeric ID, which ends Init with the maps only
						// partly filled.
						blockData = BlockTableData.GetTableData(int.Parse(monsterData.DeadBlockID));
						if (blockData != null)
						{
							// The dead block's RefID is used as a drop ID, as it is for chests.
							PrcoessAddDropItem(blockData.RefID, itemTableDatas);
						}
					}
				}
				else if (blockData.Category == EBlockCategory.CHEST)
				{
					PrcoessAddDropItem(blockData.RefID, itemTableDatas);
				}
			}
		}

		/// <summary>
		/// Adds each item of the drop group that exists, has IsItemCount set and is not already in
		/// the list, in order of first appearance.
		/// </summary>
		private static void PrcoessAddDropItem(string inDropID, List<Item.ItemTableData> inDropItems)
		{
			List<Drop.DropTableData> dropList = Drop.DropTableData.GetDropItemByDorpId(inDropID);
			foreach (Drop.DropTableData d in dropList)
			{
				Item.ItemTableData item = Item.ItemTableData.GetTableData(d.ItemId);
				if (item == null || inDropItems.Contains(item) || !item.IsItemCount)
				{
					continue;
				}

				inDropItems.Add(item);
			}
		}
	}
}
