/*
 * Gathers enums for several namespaces: game entry modes, PvP object type, status and upgrade
 * limits, account and tutorial kinds, monster fighting and skill kinds, spell emit patterns, role
 * traits, quests and items. Some members carry explicit numbers, and several names repeat across
 * enums with different values, so an equal name in two types does not mean an equal number.
 * Members without an explicit number count up from the previous one, so inserting one shifts all
 * that follow.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SmoothMoves;

namespace Game
{
	public enum EGameEntry
	{
		Adventure,
		ChaosShrine,
		HeroicTrial,
	};
}

namespace Pvp
{
    /// <summary>
    /// Max is 7, equal to the count of the seven members before it, None included.
    /// </summary>
    public enum EPvpObjectType
    {
        None = 0,       // 无类型
        Role,           // 角色
        Block,          // 方块镶嵌边框
        ElementContainer,        // 计时元素
        SeedContainer,           // 计时种子
        Trap,           // 陷阱

        MainCastle,     // 主城

        Max
    };

    /// <summary>
    /// InProduction, LevelUp and WaitForHarvest are 1 to 3 here but 4 to 6 in EPvpObjectLevelLimit,
    /// so a status cast straight to a limit lands on the wrong member.
    /// </summary>
    public enum EPvpObjectStatus
    {
        None = 0,       // 无状态
        InProduction,   // 生产中
        LevelUp,        // 升级中
        WaitForHarvest  // 等待收获
    };

    public enum EPvpObjectLevelLimit
    {
        None = 0,               // 无限制
        NeedMainCastleLevel,    // 需要主城等级
        NeedPlayerLevel,        // 需要玩家等级
        MaxLevel,               // 已满级
        InProduction,           // 生产中
        LevelUp,                // 升级中
        WaitForHarvest,         // 等待收获
    };
}

namespace Player
{
    /// <summary>
    /// DEFAULT is 0, so an unset field of this type reads as DEFAULT.
    /// </summary>
    public enum AccountType
    {
        DEFAULT,
        EVVOVEX
    }

    public enum ETutorialType
    {
        Normal,
        Pvp,
    }

}

namespace Game.Monster
{
    /// <summary>
    /// Only Normal is pinned to 0; Attack, Control and Obstacle follow as 1 to 3.
    /// </summary>
    public enum EFightType
    {
        Normal = 0, //一般的怪物,只攻击角色
        Attack,
        Control,
        Obstacle,
    }

    /// <summary>
    /// Values are explicit from 0 to 11; None at 0 and NoSkill at 5 are separate members with
    /// different numbers.
    /// </summary>
    public enum EMonsterSkill
    {
        None = 0,
        Poison = 1,
        Sleep = 2,
        Palsy = 3,
        SlowAttack = 4,
        NoSkill = 5,
        ShowBlock = 6,      //跑出怪
        AddBlood = 7,
        Bomb = 8,
        Web = 9,
        Charm = 10,
        Freeze = 11,
    };
}

namespace Monster
{
    /// <summary>
    /// Values are explicit and contiguous from None at 0 to Area at 11.
    /// </summary>
    public enum ESpellItemEmitType
    {
        None = 0,
        DirectToLeaderRole = 1,
        TwoWayUpDown = 2,
        TwoWayLeftRight = 3,
        FourWayCross = 4,
        FourWayX = 5,
        EightWay = 6,
        CircleRotate = 7,
        Laser = 8,
        Horizontal = 9,
        Vertical = 10,
        Area = 11
    };
}

namespace Role
{	
	/// <summary>
	/// Five members, Normal 0 to Orange 4, in the same order as EItemQuality, where White stands at
	/// 0.
	/// </summary>
	public enum ERoleQuality
	{
        Normal,
        Green,
		Blue,
		Purple,
		Orange
	};

	/// <summary>
	/// None takes 0, so Fire is 1 here but 0 in ECurrencyType and ECurrencyItem; converting between
	/// them means shifting by one. Max is 6.
	/// </summary>
	public enum EElementType
	{
        None,
        Fire,
		Water,
		Wood,
		Light,
		Dark,
        Max
	};

	/// <summary>
	/// None is 0, so Str is 1 here while EAttrib.Str is 0; Max is 5.
	/// </summary>
	public enum EHeroType
	{
		None,
		Str,
		Int,
		Agi,
        Holy,
        Max
	};

    /// <summary>
    /// Values form two bands: the first six members at 100 to 105 and the other nine at 200 to 208.
    /// </summary>
    public enum RoleCategory
    {
        Beast   = 100,
        Elf     = 101,
        Undead  = 102,
        Machine = 103,
        Inorganic = 104,
        Demon = 105,

        Hand    = 200,
        Shield  = 201,
        ShortSword     = 202,
        Stick   = 203,
        Bow     = 204,
        LongSword         = 205,
        Pike    = 206,
        Hammer  = 207,
        Axe  = 208,
    };
}

namespace Quest
{
    /// <summary>
    /// No member is 0, so default(EDailyQuestId) names nothing; 7 to 9 are unassigned and the
    /// Energy entries sit at 10 to 12.
    /// </summary>
    public enum EDailyQuestId
    {
        Summon = 1,
        StageClear = 2,
        SkillLevelUp = 3,
        HeroricTrialClear = 4,
        ChaosTrialClear = 5,
        LongStageClear = 6,

        EnergyTime1 = 10,
        EnergyTime2 = 11,
        EnergyTime3 = 12,
    };

    /// <summary>
    /// Values sit in bands: 0, 10 to 15, 100 to 104, 155 to 160, 200, 300 to 302, 400 to 402, and
    /// 500.
    /// </summary>
    public enum EQuestEvent
    {
        PlayerLevel = 0,
        StageClearCount = 10,
        NormalStageClearCount = 11,
        LongStageClearCount = 12,
        ChaosTrialClearCount = 13,
        HeroricTrialClearCount = 14,
        NormalStageClear = 15,
        HeroLevel = 100,
        HeroSkillLevel = 101,
        HeroRank = 102,
        HeroRarity = 103,
        HeroCount = 104,
        HeroLevelUp = 155,
        HeroSkillLevelUp = 156,
        HeroRankUp = 157,
        HeroRarityUp = 158,
        HeroGetNew = 159,
        HeroEquip = 160,
        Summon = 200,
        EnergyTime = 300,
        DailyComplete = 301,
        WeeklyComplete = 302,
        PvpStartBattle = 400,                   // 开始pvp战斗
        PvpCastleLevel = 401,                   // pvp主城连打条件
        PvpCollectElement = 402,                // pvp收集元素条件
        CollectElement = 500,                   // 收集元素条件
    }

    /// <summary>
    /// Main is pinned to 0 and the rest follow up to PvpAchievement at 7.
    /// </summary>
    public enum EQuestCategory
    {
        Main = 0,
        Daily,
        Weekly,
        Monthly,
        BattleAchievement,
        HeroAchievement,
        EquipAchievement,
        PvpAchievement
    }
}

namespace Item
{
    /// <summary>
    /// Pages run 0 to 5; Seed is 5 here but 20 in EItemType, so page and item values differ.
    /// </summary>
    public enum EItemPanelPage
    {
        Equipment = 0,
        Fragment,
        Scroll,
        Soulstone,
        Consumables,
        Seed,
    };

    /// <summary>
    /// Implicit 0 to 21: the five elements take 8 to 12, Coin 13 and DiamondBox 21; appending keeps
    /// every earlier value.
    /// </summary>
    public enum EItemType
    {
        Equipment = 0,
        EquipmentFragment,
        Scroll,
        ScrollFragment,
        Role,
        RoleFragment,
        RoleExpPotion,
        ItemExpMatrial,

        FireElement,
        WaterElement,
        WoodElement,
        LightElement,
        DarkElement,

        Coin,
        HP,
        SP,
        GoldBox,
        SliverBox,
        BronzeBox,

        Key,

        Seed,
        DiamondBox,
    };

    public enum EItemQuality
    {
        White,
        Green,
        Blue,
        Purple,
        Orange
    };

    /// <summary>
    /// Max is 5, the count of the five elements before it.
    /// </summary>
    public enum ECurrencyItem
    {
        Fire,
        Water,
        Wood,
        Light,
        Dark,
        Max
    }
};
