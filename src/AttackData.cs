/*
 * Computes the damage of one hit between two roles as soon as an instance is constructed. Each
 * constructor chooses an attack type, a skill rate and constant, and whether this is an element
 * attack, then calls MakeDamage. MakeDamage passes these to one of the static Physic, Magic, Holy
 * or Normal formulas, applies the attacker's element and undead bonuses, and multiplies by the
 * element amplify. It then floors the result and adds any appended damage. The results are kept in
 * the read-only properties, and every critical roll from every instance uses the single shared
 * Rand.
 */
using System.Collections.Generic;
using Skill;
using Role;
using UnityEngine;

public class AttackData
{
    /// <summary>
    /// Multiplier for a hit that passes CheckCritical; in a Normal attack the physical and magical
    /// parts are each doubled on their own roll.
    /// </summary>
    public const float CriticalAmplify= 2.0f;
    /// <summary>
    /// Added to the amplify whenever an element attack is used, even when there is no element
    /// advantage.
    /// </summary>
    public const float BaseElementAttackAmplify = 0.5f;
    public const float ElementAttackAmplify = 3.0f;
    /// <summary>
    /// Also reused by GetLevelDiffParam as the critical-rate points per level of difference.
    /// </summary>
    public const float ElementAmplify = 1.5f;
    /// <summary>
    /// One generator shared by all critical rolls, seeded from the tick count so that separate runs
    /// roll differently.
    /// </summary>
    public static System.Random Rand = new System.Random(System.Environment.TickCount);
    /// <summary>
    /// Lookup for IsElementAmplify: an attacker element whose integer value is n gets the bonus
    /// only against the element stored at index n, so the order of the entries decides every
    /// matchup.
    /// </summary>
    public static List<EElementType> ElementAmplifyList = new List<EElementType>() { EElementType.None, EElementType.Wood, EElementType.Fire, EElementType.Water, EElementType.Dark, EElementType.Light };

    /// <summary> 攻撃者 </summary>
    public BaseRoleControl Attacker { get; private set; }
    /// <summary> 防禦者 </summary>
    public BaseRoleControl Defender { get; private set; }
    /// <summary> 是否爆擊 </summary>
    public bool IsCritical { get; private set; }
    /// <summary> 實質傷害值 </summary>
    public int FinalDamage { get; private set; }
    /// <summary> 技能資訊 </summary>
    public SkillInfo SkillInfo;
    /// <summary> 攻撃類型 </summary>
    public EAttackType AttackType { get; private set; }
    /// <summary> 是否使用屬性攻撃 </summary>
    public bool IsUseElementAttack { get; private set; }
    /// <summary> 屬性攻撃類型 </summary>
    public EElementType ElementAttackType { get; private set; }
    /// <summary> 技能係數 </summary>
    public float DamageRate { get; private set; }
    /// <summary> 技能固定值 </summary>
    public float DamageConstant { get; private set; }
    /// <summary> 追加傷害值 </summary>
    public int ExtraDamage;

    /// <summary>
    /// Plain attack of Normal type with rate 1 and constant 0, so both Attack and MAttack count
    /// once and nothing is appended.
    /// </summary>
    public AttackData(BaseRoleControl inAttacker, BaseRoleControl inDefender)
    {
        MakeDamage(inAttacker, inDefender, EAttackType.Normal, 1.0f, 0, 0);
    }

    /// <summary>
    /// Takes the attack type, rate and constant from the skill's table rows; SkillInfo stays null
    /// for the constructors that take no skill.
    /// </summary>
    public AttackData(BaseRoleControl inAttacker, BaseRoleControl inDefender, SkillInfo inSkillInfo)
    {
        SkillInfo = inSkillInfo;
        MakeDamage(inAttacker, inDefender, inSkillInfo.SkillTableData.AttackType, inSkillInfo.SkillLevelTableData.DamageRate, inSkillInfo.SkillLevelTableData.DamageConstant, 0);
    }

    /// <summary>
    /// Same as the skill constructor, but inAppendDamage is added after flooring, so defense,
    /// criticals and element amplify never touch it.
    /// </summary>
    public AttackData(BaseRoleControl inAttacker, BaseRoleControl inDefender, SkillInfo inSkillInfo, int inAppendDamage)
    {
        SkillInfo = inSkillInfo;
        MakeDamage(inAttacker, inDefender, inSkillInfo.SkillTableData.AttackType, inSkillInfo.SkillLevelTableData.DamageRate, inSkillInfo.SkillLevelTableData.DamageConstant, inAppendDamage);
    }

    /// <summary>
    /// Attack with a type and factors chosen by the caller and no skill record.
    /// </summary>
    public AttackData(BaseRoleControl inAttacker, BaseRoleControl inDefender, EAttackType inAttackType, float inDamageRate, float inDamageConstant)
    {
        MakeDamage(inAttacker, inDefender, inAttackType, inDamageRate, inDamageConstant, 0);
    }

    /// <summary>
    /// Normal attack marked as an element attack of the given element, which raises the amplify in
    /// MakeDamage.
    /// </summary>
    public AttackData(BaseRoleControl inAttacker, BaseRoleControl inDefender, EElementType inElementAttackType)
    {
        MakeDamage(inAttacker, inDefender, EAttackType.Normal, 1.0f, 0, 0, true, inElementAttackType);
    }

    /// <summary>
    /// 計算傷害
    /// </summary>
    private void MakeDamage(BaseRoleControl inAttacker, BaseRoleControl inDefender, Skill.EAttackType inAttackType, float inDamageRate, float inDamageConstant, int inAppendDamage, bool inUseElementAttack = false, EElementType inElementAttackType = EElementType.Dark)
    {
        //  先清除資料
        Attacker = inAttacker;
        Defender = inDefender;
        IsCritical = false;
        FinalDamage = 0;

        AttackType = inAttackType;
        IsUseElementAttack = inUseElementAttack;
        ElementAttackType = inElementAttackType;
        DamageRate = inDamageRate;
        DamageConstant = inDamageConstant;

        float theBaseDamage = 0.0f;
        bool theIsCritical = false;
        // Any type other than Physic, Magic or Holy, including Normal, goes to MakeNormalDamage,
        // which adds the two formulas together.
        switch (inAttackType)
        {
            case EAttackType.Physic: theBaseDamage = AttackData.MakePhysicDamage(Attacker, Defender, DamageRate, DamageConstant, out theIsCritical); break;
            case EAttackType.Magic: theBaseDamage = AttackData.MakeMagicDamage(Attacker, Defender, DamageRate, DamageConstant, out theIsCritical); break;
            case EAttackType.Holy: theBaseDamage = AttackData.MakeHolyDamage(Attacker, Defender, DamageRate, DamageConstant, out theIsCritical); break;
            default: theBaseDamage = AttackData.MakeNormalDamage(Attacker, Defender, DamageRate, DamageConstant, out theIsCritical); break;
        }

        IsCritical = theIsCritical;
        // The attacker's own element rate, the undead rate and the element amplify are all
        // multiplicative, applied in that order to the unfloored damage.
        ElementAttackPlusCheck(ref theBaseDamage, Attacker);
        UndeadAttackCheck(ref theBaseDamage, Attacker, Defender);

        // Worked example: base 100 with an element advantage gives amplify 2.5 and 250 damage; if
        // an element attack is also used and the attacker's element overpowers ElementAttackType,
        // amplify becomes 1 + 1.5 + 0.5 + 3.0 = 6.0 and the hit is 600. With no advantage and no
        // match, an element attack gives 1.5.
        float amplify = 1.0f + AttackData.GetElementAmplify(Attacker.ElementType, Defender.ElementType);
        if (IsUseElementAttack)
        {
            amplify += BaseElementAttackAmplify + AttackData.GetElementAttackAmplify(Attacker.ElementType, this.ElementAttackType);
        }

        float theLogicDamage = theBaseDamage * amplify;
        // Floors rather than rounds, so 45.9 becomes 45; the appended damage is added afterwards
        // and no multiplier touches it.
        FinalDamage = Mathf.FloorToInt(theLogicDamage);
        FinalDamage += inAppendDamage;
    }

    /// <summary>
    /// Scales by the attack-rate attribute for the attacker's own element, divided by 100 and added
    /// to 1; an element with no case, such as None, leaves the damage unchanged.
    /// </summary>
    void ElementAttackPlusCheck(ref float inDamage, BaseRoleControl inAttacker)
    {
        EElementType theType = inAttacker.ElementType;
        switch (theType)
        {
            case EElementType.Fire:
                inDamage = inDamage * (1.0f+ (inAttacker.CurrentAttrib.FireAttackRate / 100));
                break;
            case EElementType.Water:
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.WaterAttackRate / 100));
                break;
            case EElementType.Wood:
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.WoodAttackRate / 100));
                break;
            case EElementType.Light:
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.LightAttackRate / 100));
                break;
            case EElementType.Dark:
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.DarkAttackRate / 100));
                break;
        }
    }

    /// <summary>
    /// Applies UndeadAttackRate when the defender is undead. Monster table data is checked first,
    /// role data only when the defender has no monster data, and a defender with neither gets no
    /// bonus.
    /// </summary>
    void UndeadAttackCheck(ref float inDamage, BaseRoleControl inAttacker, BaseRoleControl inDefender)
    {
        if (inDefender.MonsterTableData != null)
        {
            if (inDefender.MonsterTableData.Race == Game.Monster.EMonsterRace.Undead)
            {
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.UndeadAttackRate / 100));
            }
        }
        else if (inDefender.RoleData != null)
        {
            if(inDefender.RoleData.RoleTableData.IsCategory(Role.RoleCategory.Undead))
            {
                inDamage = inDamage * (1.0f + (inAttacker.CurrentAttrib.UndeadAttackRate / 100));
            }
        }
    }

    /// <summary>
    /// 計算通常傷害
    /// </summary>
    public static float MakeNormalDamage(BaseRoleControl inAttacker, BaseRoleControl inDefender, float inDamageRate, float inDamageConstant, out bool outIsCritical)
    {
        // The physical and magical parts are computed and rolled for critical separately, then
        // summed; the hit counts as critical if either part was.
        bool theIsCritical1 = false;
        float theDamage1 = MakePhysicDamage(inAttacker, inDefender, inDamageRate, inDamageConstant, out theIsCritical1);
        bool theIsCritical2 = false;
        float theDamage2 = MakeMagicDamage(inAttacker, inDefender, inDamageRate, inDamageConstant, out theIsCritical2);

        outIsCritical = (theIsCritical1 || theIsCritical2);
        return theDamage1 + theDamage2;
    }

    /// <summary>
    /// 計算物理傷害
    /// </summary>
    public static float MakePhysicDamage(BaseRoleControl inAttacker, BaseRoleControl inDefender, float inDamageRate, float inDamageConstant, out bool outIsCritical)
    {
        float theBaseDamage = 0.0f;
        Attrib.AttribTableData theAttackerAttrib = inAttacker.CurrentAttrib;
        Attrib.AttribTableData theDefenderAttrib = inDefender.CurrentAttrib;
        // An AttackChange component on the skill's game object multiplies the Attack stat before
        // the rate is applied; with no skill or no such component the plain formula is used.
        if (inAttacker.RoleSkill != null)
        {
            AttackChange theAttackChange = inAttacker.RoleSkill.gameObject.GetComponent<AttackChange>();
            if (theAttackChange == null)
            {
                theBaseDamage = (theAttackerAttrib.Attack) * inDamageRate + inDamageConstant;
            }
            else
            {
                theBaseDamage = (theAttackerAttrib.Attack) * theAttackChange.AttackIncrease * inDamageRate + inDamageConstant;
            }
        }
        else
        {
            theBaseDamage = (theAttackerAttrib.Attack) * inDamageRate + inDamageConstant;
        }

        // Each effective armor point counts eight, and the share kept is base / (armor + base), so
        // damage falls smoothly and stays above zero while base is positive. Example: base 100,
        // Armor 20, ArmorIgnore 5 gives 120 armor, share 100/220 ≈ 0.45, damage ≈ 45.5.
        float theArmor = (8.0f * Mathf.Clamp(theDefenderAttrib.Armor - theAttackerAttrib.ArmorIgnore, 0, float.MaxValue));
        float theMulti = Mathf.Clamp(theBaseDamage / (theArmor + theBaseDamage), 0, 1.0f);
        float theTempPY = Mathf.Clamp(theBaseDamage * theMulti, 0, theBaseDamage);

        // The critical roll uses the physical Critical stat and the level gap; a critical doubles
        // the damage left after armor.
        float theCriticalRate = AttackData.GetCriticalRate(theAttackerAttrib.Critical, AttackData.GetLevelDiffParam(inAttacker, inDefender));
        outIsCritical = false;
        if (AttackData.CheckCritical(theCriticalRate))
        {
            outIsCritical = true;
            theTempPY = theTempPY * AttackData.CriticalAmplify;
        }

        return theTempPY;
    }

    /// <summary>
    /// 計算魔法傷害
    /// </summary>
    public static float MakeMagicDamage(BaseRoleControl inAttacker, BaseRoleControl inDefender, float inDamageRate, float inDamageConstant, out bool outIsCritical)
    {
        Attrib.AttribTableData theAttackerAttrib = inAttacker.CurrentAttrib;
        Attrib.AttribTableData theDefenderAttrib = inDefender.CurrentAttrib;
        // Uses MAttack with the same rate and constant as the physical formula.
        float theBaseDamage = (theAttackerAttrib.MAttack) * inDamageRate + inDamageConstant;

        // The kept rate 1 − r/(1+r) equals 1/(1+r). Example: Resistance 50 with no ignore gives r
        // = 3 and rate 0.25, so a base of 200 deals 50.
        float theResistance = (0.06f * Mathf.Clamp(theDefenderAttrib.Resistance - theAttackerAttrib.ResistanceIgnore, 0, float.MaxValue));
        float theFinalRate = Mathf.Clamp(1.0f - (theResistance / (1+theResistance)),0,1.0f);
        float theDamage = Mathf.Clamp( theBaseDamage * theFinalRate,0, theBaseDamage);

        // Magic criticals roll on MCritical rather than Critical.
        float theCriticalRate = GetMCriticalRate(theAttackerAttrib.MCritical, AttackData.GetLevelDiffParam(inAttacker, inDefender));
        outIsCritical = false;
        if (CheckCritical(theCriticalRate))
        {
            outIsCritical = true;
            theDamage = theDamage * AttackData.CriticalAmplify;
        }

        return theDamage;
    }

    /// <summary>
    /// 計算聖防傷害
    /// </summary>
    public static float MakeHolyDamage(BaseRoleControl inAttacker, BaseRoleControl inDefender, float inDamageRate, float inDamageConstant, out bool outIsCritical)
    {
        // Holy damage ignores armor, resistance and criticals and uses the larger attack stat:
        // rate 1.5 with Attack 80 and MAttack 120 gives 180 plus the constant.
        outIsCritical = false;
        Attrib.AttribTableData theAttackerAttrib = inAttacker.CurrentAttrib;
        return Mathf.Max(theAttackerAttrib.Attack, theAttackerAttrib.MAttack) * inDamageRate + inDamageConstant;
    }

    /// <summary>
    /// 取得角色物理爆擊率
    /// </summary>
    public static float GetCriticalRate(float inAttackerCritical, float inLevelDiffParam)
    {
        // Rate in percent is the square root of the stat plus the level term, clamped to 0–100.
        // Example: Critical 64 with the attacker two levels higher gives 8 + 3 = 11.
        return Mathf.Clamp(Mathf.Sqrt(inAttackerCritical) + inLevelDiffParam, 0.0f, 100.0f);
    }

    /// <summary>
    /// 取得角色魔法爆擊率
    /// </summary>
    public static float GetMCriticalRate(float inAttackerMCritical, float inLevelDiffParam)
    {
        // Same curve as GetCriticalRate, fed by the magical stat.
        return Mathf.Clamp(Mathf.Sqrt(inAttackerMCritical) + inLevelDiffParam, 0.0f, 100.0f);
    }

    /// <summary>
    /// 取得·等級·關係係數
    /// </summary>
    public static float GetLevelDiffParam(BaseRoleControl inAttacker, BaseRoleControl inDefender)
    {
        // Each level the attacker is above the defender adds 1.5 points; each level below
        // subtracts 1.5, which can push the rate down to the 0 clamp.
        return (inAttacker.Level - inDefender.Level) * AttackData.ElementAmplify;
    }

    /// <summary>
    /// 取得是否能 執行爆擊
    /// </summary>
    public static bool CheckCritical(float inCriticalRate)
    {
        // Converts the percent to hundredths and rolls 0–9999, so 25.5 percent becomes 2550 and
        // succeeds on 2550 of 10000 outcomes; anything finer than a hundredth is truncated, and
        // 100 percent always succeeds.
        int theCriticalRate = (int)(inCriticalRate * 100);
        int rollRate = Rand.Next(0, 10000);
        return (rollRate < theCriticalRate);
    }

    public static float GetElementAttackAmplify(EElementType inFromElement, EElementType inToElement)
    {
        // 3.0 when the attacker's element overpowers the element attack type, otherwise 0; it is
        // read only when an element attack is made.
        return (IsElementAmplify(inFromElement, inToElement) == true) ? ElementAttackAmplify : 0.0f;
    }

    /// <summary>
    /// 是否有 克制屬性
    /// </summary>
    public static float GetElementAmplify(EElementType inFromElement, EElementType inToElement)
    {
        // 1.5 when the attacker's element overpowers the defender's, otherwise 0.
        return (IsElementAmplify(inFromElement, inToElement) == true) ? ElementAmplify : 0.0f;
    }

    public static bool IsElementAmplify(EElementType inFromElement, EElementType inToElement)
    {
        // None on either side never gets an advantage, and this check also keeps index 0 from ever
        // deciding a match.
        if ((int)inFromElement == 0 || (int)inToElement == 0) { return false; }
        return (ElementAmplifyList[(int)inFromElement] == inToElement);
    }
}
