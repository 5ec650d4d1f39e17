/*
 * Holds the main skill data for a pair of element and fight type: effect names, buff IDs and the
 * attack type, loaded once into a static source keyed element_fight. Each row lazily collects its
 * per-level rows from MonsterSkillLevelTableData, and GetLevelData picks one level from them.
 */
using UnityEngine;
using System.IO;
using SyreVik.Framework;
using SyreVik.Util;
using System.Collections.Generic;

namespace Monster {
public class MonsterSkillMainTableData {

	private static DataTableSource<MonsterSkillMainTableData> _stDataSource = null;

	public int ElementTypeId;
	public int FightTypeId;
	public int AttackTypeId;
	public string CastingFx;
	public string MainFx;
	public string HitFx;
	public string TargetFx;
	public string AddEnemyBuffId;
	public string AddPartyBuffId;
	public string AddSelfBuffId;
	public string AddBlockBuffId;
	Dictionary<int, MonsterSkillLevelTableData> _levelDatas = null;

	public static DataTableSource<MonsterSkillMainTableData> DataSource {
		get {
			if (_stDataSource != null) {
				return _stDataSource;
			}
			var aTableDataManager = GameManager.GetFramework<TableDataManager>();
			_stDataSource = aTableDataManager.LoadDataTableSource<MonsterSkillMainTableData>("MonsterSkillMainTableData", GetKey);
			return _stDataSource;
		}
	}

	public static void InitByFile(string inPath) {
		using (StreamReader r = new StreamReader(inPath + "/MonsterSkillMainTableData.csv")) {
			_stDataSource = new DataTableSource<MonsterSkillMainTableData>(r, GetKey);
		}
	}

	/// <summary>
	/// Element 2 with fight type 1 gives the key 2_1; GetTableData builds its key from the enums'
	/// int values in the same form.
	/// </summary>
	public static string GetKey(MonsterSkillMainTableData inData) {
		return inData.ElementTypeId + "_" + inData.FightTypeId;
	}

	public static MonsterSkillMainTableData GetTableData(Role.EElementType inElementType, Game.Monster.EFightType inFightType) {
		MonsterSkillMainTableData aData = null;
		DataSource.DataMaps.TryGetValue((int)inElementType + "_" + (int)inFightType, out aData);
		return aData;
	}

	public Role.EElementType ElementType {
		get {
			return (Role.EElementType)ElementTypeId;
		}
	}

	public Game.Monster.EFightType FightType {
		get {
			return (Game.Monster.EFightType)FightTypeId;
		}
	}

	public Skill.EAttackType AttackType {
		get {
			return (Skill.EAttackType)AttackTypeId;
		}
	}

	/// <summary>
	/// Filled on first read and kept for the life of this row, so a later change to the level
	/// table's source does not reach it.
	/// </summary>
	public Dictionary<int, MonsterSkillLevelTableData> LevelDatas {
		get {
			if (_levelDatas == null) {
				_levelDatas = MonsterSkillLevelTableData.GetLevelDatas(ElementTypeId, FightTypeId);
			}
			return _levelDatas;
		}
	}

	/// <summary>
	/// Returns null for a level this pair has no row for.
	/// </summary>
	public MonsterSkillLevelTableData GetLevelData(int inLevel) {
		MonsterSkillLevelTableData aData = null;
		if (LevelDatas.TryGetValue(inLevel, out aData)) {
			return aData;
		}
		return null;
	}
}
}
