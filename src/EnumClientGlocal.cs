/*
 * Global enums outside any namespace for blocks, character control, results, currencies,
 * matchmaking, game start, QTE kinds, screen positions, analytics and notifications; most count up
 * implicitly, so inserting a member renumbers those after it.
 */
using System;

public enum EBlockCategory
{
    NPC,
    MINE,
    OBSTACLE,
    SPACE,
    SPECIAL,
    MONSTER,
    CHEST,
    BOX,

    /// <summary>
    /// PVP_ROLE is pinned to 8, right after BOX at 7, so the PvP values run 8 to 13 and NORMAL and
    /// NONE follow as 14 and 15.
    /// </summary>
    PVP_ROLE = 8,                   // pvp角色方块
    PVP_BLOCK = 9,                  // pvp方块范围
    PVP_ELEMENT_CONTAINER = 10,     // pvp计时元素
    PVP_SEED_CONTAINER = 11,        // pvp计时种子
    PVP_TRAP = 12,                  // pvp陷阱
    PVP_MAIN_CASTLE = 13,
    NORMAL,
    NONE,
}

public enum EBlockContainerStatus
{
    Empty,
    Half,
    Full
}

public enum ECharacterControlType
{
    /// <summary>
    /// None is -1, so default(ECharacterControlType) is 0, which is Role, not None.
    /// </summary>
    None = -1,
    Role = 0,
    Monster = 1,
    Boss = 2,

    PvpRole = 3,
    PvpContainer = 4,
    PvpMainCastle = 5,
}

public enum EResultLeave
{
    BackToStage,
    BackToMain,
    Restart
}

public enum EFace
{
    Forward,
    Back
};

public enum ECurrencyType
{
    Fire,
    Water,
    Wood,
    Light,
    Dark,
    ElementMax,
    /// <summary>
    /// Coin reuses ElementMax's value 5, so the five elements are 0 to 4 and ElementMax doubles as
    /// their count; Cash is then 6 and Max is 7.
    /// </summary>
    Coin = ElementMax,
    Cash,
    Max
};

public enum EMatchDataState
{
    None,
    Search,
    Match,
    MatchEnd
}

public enum EGameStartType
{
    Normal,
    PVP,
    Tutorial
}

public enum EQTEType
{
    MultiButton,
    SingleButton,
    TimeTrigger,
    TraceLine
}

public enum ScreenPosition
{
    UpperLeft,
    UpperMiddle,
    UpperRight,
    Left,
    Middle,
    Right,
    LowerLeft,
    LowerMiddle,
    LowerRight
}

// Parameters of the analytics event
// AnalyticsCategory_SubItem
public enum AnalyticsCategory
{
    NewUserProgress,
    TutorialProgress,
    PvpTutorialProgress,
    Stage,
    PlayerLevel,
}

// LogAction_SubItem
public enum LogAction
{
    Start,
    Finished
};

// NewUserProgress_Start, NewUserProgress_Finished
public enum NewUserProgress
{
    /// <summary>
    /// Numbered 0 to 8 in declaration order, so each member's value is one less than the digit
    /// after its P.
    /// </summary>
    P1_DateUpdate,
    P2_Title,
    P3_Story,
    P4_PickName,
    P5_EnterGameScene,
    P6_ResourceLoading,
    P7_Tutorial,
    P8_FirstQuestFinished,
    P9_PvpTutorial,
};

public enum ERoleSelectMode
{
    Normal
    , Pvp
}

public enum ENotifyId
{
    EnergyRecoveryDone,
    EnergyQuestTime1,
    EnergyQuestTime2,
    EnergyQuestTime3,
};
