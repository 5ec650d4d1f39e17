/*
 * Describes one kind of block (sprite, effects, sounds, cost, life, category) loaded from the
 * BlockTableData table and keyed by Id. Loading, either lazily through DataSource or from a CSV in
 * InitByFile, runs Parse, which records the empty block and the first indestructible obstacle as
 * shared statics. Static lookups return null, zero or an empty string for unknown IDs, and
 * instance helpers build resource paths with a "Prefabs/" prefix. ECollectBlockID and
 * ESpecialRefID hold fixed IDs that are compared against block data.
 */
using System;
using System.IO;
using SyreVik.Util;

[Serializable]
public class BlockTableData
{
	public string Id = string.Empty;
	public string Name = string.Empty;
	public int CategoryId;
	public string SpriteName = string.Empty;
	public string DigPrefab = string.Empty;
	public string BlockFx = string.Empty;
	public string CrackName = string.Empty;
	public int DigCost;

	public int Life;
	public bool StaminaFree;
	public string DigSound = string.Empty;
	public string BreakSound = string.Empty;
	public int Price ;
	public string NuggetSprite = string.Empty;
	public bool IsBossBox;//20148718新增屬性 UI特例用
	public string Section = string.Empty;
	public string RefID = string.Empty;

	
	#region data function api
	
	#region load data
	public static DataTableSource<BlockTableData> DataSource
	{
		get
		{
			if (_stDataSource != null)
				return _stDataSource;

			_stDataSource = SyreVik.Framework.GameManager.GetFramework<TableDataManager>().LoadDataTableSource<BlockTableData>("BlockTableData", GetKey);
			Parse ();
			return _stDataSource;
		}
	}
	private static DataTableSource<BlockTableData> _stDataSource;
	
	public static void InitByFile(string inPath)
	{

		using (StreamReader reader = new StreamReader(inPath + "/"+"BlockTableData.csv"))
			_stDataSource = new DataTableSource<BlockTableData>(reader, GetKey);
		Parse();
		
	}
	
	public static string GetKey(BlockTableData inData)
	{
		return inData.Id.ToString();
	}
	
	public static BlockTableData GetTableData(int inBlockId)
	{
		BlockTableData data = null;
		// Keys are strings, so the int ID is converted: 7 looks up "7".
		if(DataSource.DataMaps.TryGetValue(inBlockId.ToString() , out data))
			return data;
		return null;
	}
	public static BlockTableData GetTableDataByBlockID(string inBlockId)
	{
		BlockTableData data = null;
		if(DataSource.DataMaps.TryGetValue(inBlockId , out data))
			return data;
		return null;
	}



	private static void Parse()
	{
		foreach (var item in DataSource.Datas)
		{

			// Every SPACE row overwrites the previous one, so the last one in the table wins.
			if(item.Category == EBlockCategory.SPACE)
				_emptyBlockTableData = item;
			// Only the first OBSTACLE row with Life -1 is taken; because the field is static and
			// is only set while null, it also survives a later reload.
			if(RockBlockTableData == null)
			{
				if(item.Category == EBlockCategory.OBSTACLE)
				{
					if(item.Life == -1)
						RockBlockTableData = item;
				}
			}
		}
	}

	public static string GetSpriteNameByBlockID(string inBlockID)
	{
		BlockTableData tempData = GetTableDataByBlockID(inBlockID);
		return tempData == null ? string.Empty : tempData.SpriteName;
	}
	public static int GetCategoryIDByBlockID(string inBlockID)
	{
		// Unknown IDs yield 0.
		int tResult = 0;
		BlockTableData data = null;
		if(DataSource.DataMaps.TryGetValue(inBlockID , out data))
			tResult = data.CategoryId;

		return tResult;
	}

	public static string GetRefIDByBlockID(string inBlockID)
	{
		string tResult = string.Empty;
		BlockTableData data = null;
		if(DataSource.DataMaps.TryGetValue(inBlockID , out data))
			tResult = data.RefID;
		
		return tResult;
	}
	#endregion

	#endregion

	public static BlockTableData RockBlockTableData;

	private static BlockTableData _emptyBlockTableData;
	public static BlockTableData EmptyBlockTableData
	{
		get
		{
			return _emptyBlockTableData;
		}
	}

	public string GetDigPrefab()
	{
		// An empty DigPrefab falls back to a fixed default effect path.
		if(string.IsNullOrEmpty(DigPrefab))
			return "Prefabs/fx/fx_dick01";
		return "Prefabs/" + DigPrefab;
	}

	public string GetBlockFx()
	{
		if(!string.IsNullOrEmpty(BlockFx))
			return "Prefabs/" + BlockFx;
		// Null means no effect is configured for this block.
		return null;
	}

	public string Type
	{
		get { return Id; }
	}

	public bool IsHeal
	{
		get { return Category == EBlockCategory.SPECIAL && RefID == ESpecialRefID.Heal; }
	}

	public bool CantDig
	{
		// Same rule Parse uses to pick RockBlockTableData, and what BlockGenerator checks to set
		// RockBlockID.
		get { return Category == EBlockCategory.OBSTACLE && Life == -1; }
	}

	public EBlockCategory Category
	{
		get { return (EBlockCategory)CategoryId; }
	}

	public bool IsDirectionItem()
	{
		// Compares the raw CategoryId against 4 rather than the Category enum, and accepts any of
		// the four cannon RefIDs.
		return CategoryId == 4 && (RefID == ESpecialRefID.Cannon_Down || RefID == ESpecialRefID.Cannon_Left || RefID == ESpecialRefID.Cannon_Right || RefID == ESpecialRefID.Cannon_Up);
	}

	public override string ToString()
	{
		return "BlockTableData:\nId:" + Id.ToString() + "\nName:" + Name + "\nSpriteName:" + SpriteName + "\nCrackName:" + CrackName + "\nLife:" + Life.ToString();
	}
}
public class ECollectBlockID
{
	public static int Coal = 5;
	public static int Iron = 6;
	public static int Silver = 7;
	public static int Gold = 8;
	public static int Daimond = 9;
	public static int Xp = 10;

	public static int Box = 22;//箱子
}
public class ESpecialRefID
{
	/// <summary>
	/// RefIDs are strings, so they compare directly with BlockTableData.RefID.
	/// </summary>
	public static string Heal = "1";
	public static string Bomb = "2";
	public static string Cannon_Right = "3";
	public static string Cannon_Up = "4";
	public static string Cannon_Left = "5";
	public static string Cannon_Down = "6";
	public static string AddSP = "7";
	public static string AddSTA = "207";
}
