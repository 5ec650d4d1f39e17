//本檔案主要負責Skill(角色技能) 以及 玩家技能(Buffer或DeBuffer)的Enum types
namespace Skill
{
	/// <summary>
	/// Skill kinds numbered Active 0 through Pvp 4 in declaration order.
	/// </summary>
	public enum ESkillType
	{
		Active, //主動  需要NPC手動控制才會施展的技能
		Partner,//攻防
		Passive,//被動  依照情況自動執行的技能
		Aura,   //光環
        Pvp,    //pvp技能
    }

    /// <summary>
    /// Trigger conditions numbered 0 to 6; None at 0 is also what an unset field of this type
    /// holds.
    /// </summary>
    public enum ESkillTriggerType
    {
        None,                   // 无触发
        Death,                  // 角色死亡
        LeaderOnAttack,         // 队长攻击时
        PartyAttack,
        SelfAttack,             // 角色攻击时
        SelfBeAttacked,         // 角色被攻击时
        PartyBeBuffAttacked,    // 同伴受到效果时
    }

    /// <summary>
    /// Values are pinned 0 to 3, so reordering the members would not change their numbers.
    /// </summary>
    public enum EAttackType
    {
		Normal  = 0,    //普通攻击
        Physic  = 1,    //物理攻击
        Magic   = 2,    //魔法攻击
        Holy    = 3,    //神圣
    }

    /// <summary>
    /// Every member has an explicit value from 1 to 100 with no gaps and no 0, so
    /// default(ESkillFunction) names no member and each number stays fixed whatever the order.
    /// </summary>
    public enum ESkillFunction
    {
        ShieldAttack_S1_1_1 = 1,
        S1_2_2 = 2,                     //暫時沒有
        Steal_S2_1_3 = 3,
        PlusOnDig_S2_2_4 = 4,
        Fire_S3_1_5 = 5,
        FireBuff_S3_2_6 = 6,
        Ice_S4_1_7 = 7,
        TapFireBomb_S4_2_8 = 8,
        KillUnDead_S5_1_9 = 9,
        MagicAttack_S5_2_10 = 10,
        HolyAttack_S6_1_11 = 11,
        HolyHeal_S6_2_12 = 12,
        AddStrAttackBuff_S7_1_13 = 13,
        AddArmorIgnore_S7_2_14 = 14,
        BigAttack_S8_1_15 = 15,
        BombDig_S8_2_16 = 16,
        HealAll_S9_1_17 = 17,
        RemoveDeBuff_S9_2_18 = 18,
        S10_1_10 = 19,
        AddBloodAttack_S10_2_20 = 20,
        TraceBall_S11_1_21 = 21,
        MagicAttack_S11_2_22 = 22,
        ContinueAttackBall_S12_1_23 = 23,
        SlowIce_S12_2_24 = 24,
        ThreeAttackBall_S13_1_25 = 25,
        MagicAttackAddDaze_S13_2_26 = 26,
        S14_1_27 = 27,                              //暫時沒有
        S14_2_28 = 28,                              //暫時沒有
        Charge_S15_1_29 = 29,
        EarthQuake_S15_2_30 = 30,
        S16_1_31 = 31,                              //暫時沒有
        S16_2_32 = 32,                              //暫時沒有
        DontNeedSPBuff_S17_1_33 = 33,
        DigBack_S17_2_34 = 34,
        DOT_S18_1_35 = 35,
        AttackAddHP_S38_2_36 = 36,
        StoneBuff_S19_1_37 = 37,
        NoControlBuff_S19_2_38 = 38,
        AddMagneticBuff = 39,
        AddAttackBuff_S20_2_40 = 40,
        S1_3_41 = 41,           //暫時沒有
        AddMaxStamina_S1_4_42 = 42,
        AddCritical_S2_3_43 = 43,
        AddMoney_S2_4_44 = 44,
        AddMagicAttack_S3_3_45 = 45,
        AddSp_S3_4_46 = 46,
        DigFireBomb_S4_3_47 = 47,
        DropMagicResist_S4_4_48 = 48,
        RandomAddSP_S5_3_49 = 49,
        AddMagicAttack_S5_4_50 = 50,
        HolyAttack_S6_3_51 = 51,
        AddUndeadAttack_S6_4_52 = 52,
        S7_3_53 = 53,           //暫時沒有
        AddIronRate_S7_4_54 = 54,
        MagicAttack_S8_3_55 = 55,
        S8_4_56 = 56,           //暫時沒有
        DigHeal_S9_3_57 = 57,
        HealItemBonus_S9_4_58 = 58,
        DOT_S10_3_59 = 59,
        ReduceControlTime_S10_4_60 = 60,
        Attack_ControlBuff_S11_3_61 = 61,
        KillMonsterAddSP_S11_4_62 = 62,
        Silent_S12_3_63 = 63,
        AddStrAttack_S12_4_64 = 64,
        S13_3_65 = 65,           //暫時沒有
        AddSilverRate_S13_4_66 = 66,
        HelpDig_S14_3_67 = 67,
        AddCoalRate_S14_4_68 = 68,
        ReduceControlTimeBuff_S15_3_69 = 69,
        AddSTR_S15_4_70 = 70,
        Dazy_S16_3_71 = 71,
        AddArmerIgnore_S16_4_72 = 72,
        Dazy_S17_3_73 = 73,
        ReduceControl_S17_4_74 = 74,
        DigAddIgnoreBuff_S18_3_75 = 75,
        S18_4_76 = 76,          //暫時沒有
        MagicAttack_S19_3_77 = 77,
        StoneDestory_S19_4_78 = 78,
        AddArmerIgnoreBuff_S20_3_79 = 79,
        AddGoldRate_S20_4_80 = 80,
        /// <summary>
        /// From here the values keep rising one per member up to 100, so a new function would take
        /// 101 to leave existing numbers unchanged.
        /// </summary>
        S1_5_81 = 81,           //暫時沒有
        S2_5_82 = 82,           //暫時沒有
        S3_5_83 = 83,           //暫時沒有
        S4_5_84 = 84,           //暫時沒有
        S5_5_85 = 85,           //暫時沒有
        S6_5_86 = 86,           //暫時沒有
        S7_5_87 = 87,           //暫時沒有
        S8_5_88 = 88,           //暫時沒有
        S9_5_89 = 89,           //暫時沒有
        S10_5_90 = 90,           //暫時沒有
        S11_5_91 = 91,           //暫時沒有
        S12_5_92 = 92,           //暫時沒有
        S13_5_93 = 93,           //暫時沒有
        S14_5_94 = 94,           //暫時沒有
        S15_5_95 = 95,           //暫時沒有
        S16_5_96 = 96,           //暫時沒有
        S17_5_97 = 97,           //暫時沒有
        S18_5_98 = 98,           //暫時沒有
        S19_5_99 = 99,           //暫時沒有
        S20_5_100 = 100,           //暫時沒有
    }
}

namespace Summon
{
    /// <summary>
    /// Coin is 0 and Cash 1 here, while ECurrencyType puts them at 5 and 6, so the two types do not
    /// convert by number.
    /// </summary>
    public enum ECostType
    {
        Coin,
        Cash,
    };
	
	/// <summary>
	/// None is 0, so an unset field reads as None.
	/// </summary>
	public enum EFreeSummonType
	{
		None,
        DailyTimerReset,
		TimerReset
	};
	
	/// <summary>
	/// Normal 0, DiamondOne 1, DiamondTen 2 in declaration order.
	/// </summary>
	public enum ESummonType
	{
        Normal,
		DiamondOne,
		DiamondTen
	};
}
