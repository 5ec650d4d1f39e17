/*
 * Describes one monster row of the MonsterTableData table and answers questions about it. Rows
 * load once into a static source keyed by ID, either through the table manager or from a CSV via
 * InitByFile, and GetTableData looks them up. Int columns are exposed as enums, attribute rows are
 * looked up lazily and cached per instance, and the skill value decides whether a monster can
 * move, attack or cast and which animation the affected player plays.
 */
using UnityEngine;
using System.IO;
using SyreVik.Framework;
using SyreVik.Util;
using SyreVik;

namespace Game.Monster{
public class EMonsterRace {
	public static string Undead = "undead";
	public static string Human = "human";
}
public class MonsterTableData {
	private static DataTableSource<MonsterTableData> _stDataSource = null;

	public string ID;
	public string Model;
	public string Race;
	public string IconName;
	public int Lv;
	public int Exp = 1;
	public string DeadBlockID;
	public float SkillPeriod;
	public int Skill;
	public float BuffTime;
	public float SkillValue;
	public string DropID;
	public int Hero;
	public int Element;
	public int FightTypeId;
	public float AttackInterval = 1f;
	public string Attrib;
	public string SkillBuffAttrib = string.Empty;
	public string BossKoSound = string.Empty;

	Attrib.AttribTableData _attribTableData = null;
	Attrib.AttribTableData _skillBuffAttribTableData = null;

	public static DataTableSource<MonsterTableData> DataSource {
		get {
			if (_stDataSource != null) {
				return _stDataSource;
			}
			var aTableDataManager = GameManager.GetFramework<TableDataManager>();
			_stDataSource = aTableDataManager.LoadDataTableSource<MonsterTableData>("MonsterTableData", GetKey);
			return _stDataSource;
		}
	}

	/// <summary>
	/// Sets the static source straight from &lt;inPath&gt;/MonsterTableData.csv, replacing any
	/// source loaded before; DataSource then returns it without going through the table manager.
	/// </summary>
	public static void InitByFile(string inPath) {
		using (StreamReader r = new StreamReader(inPath + "/MonsterTableData.csv")) {
			_stDataSource = new DataTableSource<MonsterTableData>(r, GetKey);
		}
	}

	public static string GetKey(MonsterTableData inData) {
		return inData.ID;
	}

	/// <summary>
	/// Returns null when no row has the ID.
	/// </summary>
	public static MonsterTableData GetTableData(string inID) {
		MonsterTableData aData = null;
		DataSource.DataMaps.TryGetValue(inID, out aData);
		return aData;
	}

	/// <summary>
	/// Builds an unregistered row from a role: model, hero type and element come from the role's
	/// level data and the role's current attributes are preset, so AttribTableData never looks up
	/// the Attrib column; ID and the other fields keep their defaults.
	/// </summary>
	public static MonsterTableData CreateMonsterByRole(Role.RoleInfo inRole) {
		var aTableData = new MonsterTableData();
		aTableData.Model = inRole.RoleLevelTableData.Model;
		aTableData._attribTableData = inRole.CurrentAttrib;
		aTableData.HeroType = inRole.RoleLevelTableData.HeroType;
		aTableData.Element = inRole.RoleLevelTableData.RoleTableData.Element;
		return aTableData;
	}

	public int HP {
		get {
			// MaxHp is cast to int, dropping any fraction: 120.9 becomes 120.
			return (int)(AttribTableData.MaxHp);
		}
	}

	public Role.EHeroType HeroType {
		get {
			return (Role.EHeroType)Hero;
		}
		set {
			Hero = (int)value;
		}
	}

	public Attrib.AttribTableData AttribTableData {
		get {
			// A missing or unknown Attrib falls back to a new default row, which is cached too, so
			// this getter does not return null.
			if (_attribTableData == null) {
				_attribTableData = global::Attrib.AttribTableData.GetTableData(Attrib);
				if (_attribTableData == null) {
					_attribTableData = new global::Attrib.AttribTableData();
				}
			}
			return _attribTableData;
		}
	}

	public bool IsAddPlayerBuff {
		get {
			return ESkill == EMonsterSkill.Poison
			|| ESkill == EMonsterSkill.Sleep
			|| ESkill == EMonsterSkill.NoSkill
			|| ESkill == EMonsterSkill.Charm
			|| ESkill == EMonsterSkill.Web
			|| ESkill == EMonsterSkill.Freeze;
		}
	}

	public bool IsAddPartnerBuff {
		get {
			return ESkill == EMonsterSkill.Poison
			|| ESkill == EMonsterSkill.Sleep
			|| ESkill == EMonsterSkill.SlowAttack
			|| ESkill == EMonsterSkill.Palsy
			|| ESkill == EMonsterSkill.Web;
		}
	}

	public static bool GetCanMove(EMonsterSkill inSkill) {
		return !(inSkill == EMonsterSkill.Sleep
		|| inSkill == EMonsterSkill.Palsy
		|| inSkill == EMonsterSkill.Charm
		|| inSkill == EMonsterSkill.Web
		|| inSkill == EMonsterSkill.Freeze);
	}

	public bool CanMove {
		get {
			return GetCanMove(ESkill);
		}
	}

	/// <summary>
	/// Same list as GetCanMove minus Web, so a webbed monster cannot move but can still attack.
	/// </summary>
	public static bool GetCanAttack(EMonsterSkill inSkill) {
		return !(inSkill == EMonsterSkill.Sleep
		|| inSkill == EMonsterSkill.Palsy
		|| inSkill == EMonsterSkill.Charm
		|| inSkill == EMonsterSkill.Freeze);
	}

	public bool CanAttack {
		get {
			return GetCanAttack(ESkill);
		}
	}

	/// <summary>
	/// NoSkill blocks skill use but not plain attacks.
	/// </summary>
	public static bool GetCanUseSkill(EMonsterSkill inSkill) {
		return GetCanAttack(inSkill)
		&& (inSkill != EMonsterSkill.NoSkill);
	}

	public bool CanUseSkill {
		get {
			return GetCanUseSkill(ESkill);
		}
	}

	public string GetPlayerSkillAnimation() {
		return GetSkillApplyAnimationName(ESkill);
	}

	/// <summary>
	/// Web, Charm and Sleep have their own animations; every other skill plays idle.
	/// </summary>
	public static string GetSkillApplyAnimationName(EMonsterSkill inSkill) {
		switch (inSkill) {
		case EMonsterSkill.Web:
			return "cobweb";
		case EMonsterSkill.Charm:
			return "addict";
		case EMonsterSkill.Sleep:
			return "sleep";
		default:
			return "idle";
		}
	}

	public EMonsterSkill ESkill {
		get {
			return (EMonsterSkill)Skill;
		}
	}

	/// <summary>
	/// Skill 3 gives the key MONSTER_SKILL_3.
	/// </summary>
	public string SkillNameKey {
		get {
			return "MONSTER_SKILL_" + Skill;
		}
	}

	public Role.EElementType ElementType
	{
		get {
			return (Role.EElementType)Element;
		}
		set {
			Element = (int)value;
		}
	}


	public EFightType FightType {
		get {
			return (EFightType)FightTypeId;
		}
		set {
			FightTypeId = (int)value;
		}
	}

	public Attrib.AttribTableData SkillBuffAttribTableData {
		get {
			// An empty column means no buff; a failed lookup stays null and is retried on the next
			// read.
			if (string.IsNullOrEmpty(SkillBuffAttrib)) {
				return null;
			}
			if (_skillBuffAttribTableData == null) {
				_skillBuffAttribTableData = global::Attrib.AttribTableData.GetTableData(SkillBuffAttrib);
			}
			return _skillBuffAttribTableData;
		}
	}
}
}
