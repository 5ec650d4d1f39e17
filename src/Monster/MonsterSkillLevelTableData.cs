/*
 * Holds per-level skill numbers for each pair of element and fight type, loaded once into a static
 * source keyed element_fight_level. GetTableData finds one row by building the same key from enum
 * values, and GetLevelDatas gathers every level of one pair for MonsterSkillMainTableData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using SyreVik.Framework;
using SyreVik.Util;

namespace Monster {
public class MonsterSkillLevelTableData {

	private static DataTableSource<MonsterSkillLevelTableData> _stDataSource = null;

	public int ElementTypeId;
	public int FightTypeId;
	public int Level;
	public float DamageRate;
	public float DamageConstant;
	public int DamageObjectCount;
	public int SpellItemEmitTypeId;
	public float SpellItemSpeed;
	public int RotateSpeed;
	public float SpellItemInterval;
	public float CoolDownTime;
	public float CastingTime;
	public float DurationTime;

	public ESpellItemEmitType SpellItemEmitType {
		get {
			return (ESpellItemEmitType)SpellItemEmitTypeId;
		}
	}

	public float DoTInterval;

	public static DataTableSource<MonsterSkillLevelTableData> DataSource {
		get {
			if (_stDataSource != null) {
				return _stDataSource;
			}
			var aTableDataManager = GameManager.GetFramework<TableDataManager>();
			_stDataSource = aTableDataManager.LoadDataTableSource<MonsterSkillLevelTableData>("MonsterSkillLevelTableData", GetKey);
			return _stDataSource;
		}
	}

	public static void InitByFile(string inPath) {
		using (StreamReader r = new StreamReader(inPath + "/MonsterSkillLevelTableData.csv")) {
			_stDataSource = new DataTableSource<MonsterSkillLevelTableData>(r, GetKey);
		}
	}

	/// <summary>
	/// Element 2, fight type 1 and level 3 give the key 2_1_3; GetTableData must build its lookup
	/// key in the same form.
	/// </summary>
	public static string GetKey(MonsterSkillLevelTableData inData) {
		return inData.ElementTypeId + "_" + inData.FightTypeId + "_" + inData.Level;
	}

	public static MonsterSkillLevelTableData GetTableData(Role.EElementType inElementType, Game.Monster.EFightType inFightType, int inLevel) {
		MonsterSkillLevelTableData aData = null;
		DataSource.DataMaps.TryGetValue((int)inElementType + "_" + (int)inFightType + "_" + inLevel, out aData);
		return aData;
	}

	/// <summary>
	/// Scans all rows on each call and returns a fresh dictionary keyed by Level; an unmatched pair
	/// gives an empty dictionary, and two rows with the same level for one pair make Dictionary.Add
	/// throw ArgumentException.
	/// </summary>
	public static Dictionary<int, MonsterSkillLevelTableData> GetLevelDatas(int inElementTypeId, int inFightTypeId) {
		Dictionary<int, MonsterSkillLevelTableData> aDatas = new Dictionary<int, MonsterSkillLevelTableData>();
		List<MonsterSkillLevelTableData> aList = DataSource.Datas.FindAll((MonsterSkillLevelTableData x) => x.ElementTypeId == inElementTypeId && x.FightTypeId == inFightTypeId);
		foreach (var item in aList) {
			aDatas.Add(item.Level, item);
		}
		return aDatas;
	}

}

}
