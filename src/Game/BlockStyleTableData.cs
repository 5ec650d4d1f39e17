/*
 * Gives stage styles their own look for a block. A row keyed by style and base sprite name lists
 * sprite variants, plus parallel lists of dig prefabs, block effects and crack names, which
 * ParseData splits on semicolons after loading. GetSpriteName picks a random variant. The other
 * getters find the block's current sprite in the variant list and use the entry at the same
 * position in the parallel list. When no row matches, a list is empty, the lengths differ or the
 * sprite is not listed, they fall back to the block's own BlockTableData values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik.Util;
namespace Game
{
	public class BlockStyleTableData
	{
		public string Style ;
		public string SpriteName ;
		public string RandomSpriteNames ;
		public string DigPrefabs ;
		public string CrackNames ;
		public string BlockFxs;

		#region data function api

		private List<string> _randomSpriteNameList;
		private List<string> _digPrefabList;
		private List<string> _crackNameList;
		private List<string> _blockFxList;

		public static string GetSpriteName(Stage.StageTableData inStage ,Block inBlockData)
		{
			BlockStyleTableData data = GetTableData(inStage.Style ,inBlockData.BlockTableData.SpriteName);
			if(data != null && data._randomSpriteNameList != null)
			{
				if(data._randomSpriteNameList.Count == 0)
					return inBlockData.BlockTableData.SpriteName;
				else 
					return data._randomSpriteNameList[UnityEngine.Random.Range(0 , data._randomSpriteNameList.Count)];
			}
			return inBlockData.BlockTableData.SpriteName;

		}
		public static string GetDigPrefabName(Stage.StageTableData inStage ,Block inBlockData)
		{
			BlockStyleTableData data = GetTableData(inStage.Style , inBlockData.BlockTableData.SpriteName);
			if(data != null)
			{
				// Position in the variant list: with variants "rock_a;rock_b", DigPrefabs
				// "fxA;fxB" and sprite rock_b, the index is 1 and the result is "Prefabs/fxB".
				int index = data._randomSpriteNameList.IndexOf(inBlockData.BlockSprite.sprite.name);
				if(data._digPrefabList.Count == 0 || data._digPrefabList.Count != data._randomSpriteNameList.Count || index < 0)//沒設定或與RandomSpriteNameList數量不符
					return inBlockData.BlockTableData.GetDigPrefab();
				else
					return "Prefabs/" + data._digPrefabList[index];
			}
			return inBlockData.BlockTableData.GetDigPrefab();
			
		}

		public static string GetBlockFxName(Stage.StageTableData inStage ,Block inBlockData)
		{
			BlockStyleTableData data = GetTableData(inStage.Style , inBlockData.BlockTableData.SpriteName);
			if(data != null)
			{
				int index = data._randomSpriteNameList.IndexOf(inBlockData.BlockSprite.sprite.name);
				if(data._blockFxList.Count == 0 || data._blockFxList.Count != data._randomSpriteNameList.Count || index < 0)//沒設定或與RandomSpriteNameList數量不符
					return inBlockData.BlockTableData.GetBlockFx();
				else
					return "Prefabs/" + data._blockFxList[index];
			}

			return inBlockData.BlockTableData.GetBlockFx();
			
		}


		public static string GetCrackName(Stage.StageTableData inStage ,Block inBlockData)
		{
			BlockStyleTableData data = GetTableData(inStage.Style , inBlockData.BlockTableData.SpriteName);
			if(data != null)
			{
				// Looks up the crack sprite's name, not the block sprite's, in the variant list.
				int index = data._randomSpriteNameList.IndexOf(inBlockData.BlockCrack.sprite.name);
				if(data._crackNameList.Count == 0 || data._crackNameList.Count != data._randomSpriteNameList.Count || index < 0)//沒設定或與RandomSpriteNameList數量不符
					return inBlockData.BlockTableData.CrackName;
				else
					return data._crackNameList[index];
			}
			return inBlockData.BlockTableData.CrackName;
			
		}
	
		#region load data
		public static DataTableSource<BlockStyleTableData> DataSource
		{
			get
			{
				if (_stDataSource != null)
					return _stDataSource;

				_stDataSource = SyreVik.Framework.GameManager.GetFramework<TableDataManager>().LoadDataTableSource<BlockStyleTableData>("BlockStyleTableData", GetKey);
				Parser();
				return _stDataSource;
			}
		}
		private static DataTableSource<BlockStyleTableData> _stDataSource;

		public static void InitByFile(string inPath)
		{

			using (StreamReader reader = new StreamReader(inPath + "/"+"BlockStyleTableData.csv"))
				_stDataSource = new DataTableSource<BlockStyleTableData>(reader, GetKey);
			Parser();
			
		}

		public static string GetKey(BlockStyleTableData inData)
		{
			// Must match the key built in GetTableData, e.g. style "2" and sprite "rock" give
			// "2_rock".
			return inData.Style + "_" + inData.SpriteName;
		}

		public static BlockStyleTableData GetTableData(string inStyle , string inSpriteName)
		{
			BlockStyleTableData data = null;
			if(DataSource.DataMaps.TryGetValue( inStyle + "_" + inSpriteName , out data))
				return data;
			return null;
		}

		static void Parser()
		{
			foreach (var item in DataSource.Datas)
			{
				item.ParseData();
			}
		}

		void ParseData()
		{
			_randomSpriteNameList = new List<string>();
			// An empty or null column leaves the list empty, which the getters treat as not
			// configured.
			if(!string.IsNullOrEmpty(this.RandomSpriteNames))
				_randomSpriteNameList.AddRange(this.RandomSpriteNames.Split(';'));
			_digPrefabList = new List<string>();
			if(!string.IsNullOrEmpty(this.DigPrefabs))
				_digPrefabList.AddRange(this.DigPrefabs.Split(';'));
			_crackNameList = new List<string>();
			if(!string.IsNullOrEmpty(this.CrackNames))
				_crackNameList.AddRange(this.CrackNames.Split(';'));
			_blockFxList = new List<string>();
			if(!string.IsNullOrEmpty(this.BlockFxs))
				_blockFxList.AddRange(this.BlockFxs.Split(';'));
		}

		#endregion

		#endregion
	}




}
