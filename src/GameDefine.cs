using UnityEngine;
using SyreVik.UUI;
using SyreVik.Framework;
using Player;
using SyreVik.Network;
using SyreVik.Util;
using SyreVik.Localization;

/// <summary>
/// 遊戲常數管理
/// </summary>
public class GameDefine
{
    /// <summary>
    /// 官方粉絲團名稱
    /// </summary>
    public const string OFFICIAL_FB_NAME = "syrevik";

    /// <summary>
    /// 官方粉絲團粉絲頁ID
    /// </summary>
    public const string OFFICIAL_FB_ID = "OFFICIAL_FB_PAGE_ID";

    /// <summary>
    /// 遊戲粉絲團名稱
    /// </summary>
    public const string GAME_FB_NAME = "evvovexhero100";

    /// <summary>
    /// 遊戲粉絲團粉絲頁ID
    /// </summary>
    public const string GAME_FB_ID = "GAME_FB_PAGE_ID";

    #region SOUND_BGM
    /// <summary>
    /// Background music keys. The string value is what gets looked up, so renaming a constant is
    /// harmless but changing a value changes what plays.
    /// </summary>
    public const string BGM_TITLE = "title";
    public const string BGM_STORY = "story";
    public const string BGM_MAIN = "main";
    public const string BGM_GAME = "game";
    public const string BGM_PVP_GAME = "pvp_game";
    public const string BGM_BOSS = "boss";
    public const string BGM_LAST_BOSS = "last_boss";
    /// <summary>
    /// The talk scenes use the track keyed "adventure". The value, not the constant name, picks the
    /// track.
    /// </summary>
    public const string BGM_TALK = "adventure";
    public const string BGM_RESULT_ALL = "result_victory_all";
    #endregion

    #region SOUND_PRG(UI)
    /// <summary>
    /// Several values here ("decision4", "cursor7", "decision22", "button_cancel") don't follow
    /// their constant names. Check the value, not the name, to see which sound actually plays.
    /// </summary>
    public const string SOUND_BUTTON_ENTER_GAME = "decision4";
    public const string SOUND_BUTTON = "button";
    public const string SOUND_BUTTON_BACK = "button_back";
    public const string SOUND_MENU_SHOW = "menu_show";
    public const string SOUND_ROLE_SELECT = "cursor7";
    public const string SOUND_ROLE_SELECT_ERROR = "button_cancel";
    public const string SOUND_OPEN_TREASURE = "rrd_open_treasure";
    public const string SOUND_SUMMON_ROLE = "summon";
    public const string SOUND_GET_ROLE = "get_role";
    public const string SOUND_START_GAME = "decision22";
    #endregion

    #region UI_PRG
    /// <summary>
    /// In-game sound keys. Most carry the "rrd_" prefix but some don't. The prefix is part of the
    /// key, so keep each value exactly as written.
    /// </summary>
    public const string SOUND_STONE_BREAK = "rrd_stone_break";
    public const string SOUND_CANT_DIG = "rrd_cant_dig";
    public const string SOUND_PORTAL = "rrd_portal";
    public const string SOUND_ITEM_DROP = "item_drop";
    public const string SOUND_GET_STONE = "get_stone";
    public const string SOUND_GET_ITEM = "wallet1";

    public const string SOUND_GET_BOX = "rrd_getbox";
    public const string SOUND_BOX_DROP = "rrd_box";
    public const string SOUND_OPEN_BOX = "rrd_openbox";

    public const string SOUND_ROLE_HIT = "rrd_punch";
    public const string SOUND_DAMAGE = "rrd_damage";
    public const string SOUND_ROLE_HURT = "role_hurt";
    public const string SOUND_CRITICAL = "rrd_critical";

    public const string SOUND_CAST_SKILL = "rrd_cast_skill";
    public const string SOUND_STA_NOT_ENOUGH = "rrd_sta_not_enough";

    public const string SOUND_ROLE_LV_UP_ANIM = "rrd_levelup";
    public const string SOUND_ROLE_RARITY_UP_ANIM = "rrd_starup";
    public const string SOUND_ROLE_RANK_UP_ANIM = "rrd_classup";

    public const string SOUND_PVP_LV_UP = "rrd_pvplvup";

    public const string SOUND_PRE_BOMB = "rrd_pre_bomb";
    public const string SOUND_BOMB = "rrd_bomb";
    public const string SOUND_PRE_HEAL = "rrd_pre_heal";
    public const string SOUND_HEAL = "rrd_heal";
    public const string SOUND_SP_HEAL = "rrd_heal2";
    public const string SOUND_PRE_ROCKET = "rrd_pre_rocket";
    public const string SOUND_START_JUMP = "rrd_start_jump";
    public const string SOUND_SKILL_READY = "skill_ready";

    public const string SOUND_START_FIGHT = "rrd_start_fight";
    public const string SOUND_BOSS_WARNING = "rrd_boss_warning";
    public const string SOUND_NEW_DISTANCE = "rrd_new_distance";
    public const string SOUND_MONSTER_DEAD = "rrd_monster_dead";

    public const string SOUND_BOSS_SKILL = "rrd_boss_skill";
    public const string SOUND_BOSS_CLEAR = "rrd_boss_clear";
    public const string SOUND_BOSS_DEAD = "boss_dead";

    /// <summary>
    /// The parentheses are part of the key "score(single)". Dropping them changes the lookup.
    /// </summary>
    public const string SOUND_RESULT_SCORE = "score(single)";
    public const string SOUND_RESULT_ITEM = "result_item";
    public const string SOUND_STAGE_FAIL = "stage_fail";
    public const string SOUND_PLAYER_LV_UP = "player_lv_up";
    public const string SOUND_QUEST_COMPLETE = "rrd_quest_complete";

    public const string SOUND_STAGE_CLEAR = "rrd_stage_clear";
    public const string SOUND_CHAPTER_CLEAR = "rrd_chapter_clear";

    public const string SOUND_QTE_CORRECT = "qte_correct";
    /// <summary>
    /// TrackControl passes the literal "qte_wrong" instead of this constant. Changing the value
    /// here would leave that call on the old key.
    /// </summary>
    public const string SOUND_QTE_WRONG = "qte_wrong";
    public const string SOUND_QTE_SUCCESS = "qte_success";
    #endregion


    #region SOUND_CHANNEL
    /// <summary>
    /// Sound channel numbers. The values are sparse (1, 3–12, 30–36, 50, 100, 300), so new numbers
    /// fit in the gaps. Reusing an existing value puts two kinds of sound on one channel.
    /// </summary>
    public const int CHANNEL_UI = 1;
    public const int CHANNEL_CUTSCENE = 3;

    public const int CHANNEL_ROLE_VOICE = 4;
    public const int CHANNEL_ROLE_ACTION = 5;
    public const int CHANNEL_ROLE_HIT = 6;
    public const int CHANNEL_ROLE_HURT = 7;
    public const int CHANNEL_ROLE_HURT_VOICE = 8;

    public const int CHANNEL_PARTNER_ACTION = 9;
    public const int CHANNEL_CRITICAL = 10;
    public const int CHANNEL_DAMAGE = 11;
    public const int CHANNEL_SKILL_READY = 12;

    public const int CHANNEL_STONE_BREAK = 30;
    public const int CHANNEL_ITEM_DROP = 31;
    public const int CHANNEL_GET_ITEM = 32;
    public const int CHANNEL_GET_STONE = 33;
    public const int CHANNEL_GET_HEAL = 34;
    public const int CHANNEL_SPECIAL_BLOCK = 35;
    /// <summary>
    /// TrackControl calls UISound.Play with the literal 36 rather than this constant. Renumbering
    /// CHANNEL_QTE would split QTE sounds across two channels.
    /// </summary>
    public const int CHANNEL_QTE = 36;

    public const int CHANNEL_QUEST_COMPLETE = 50;

    public const int CHANNEL_BOX_DROP = 100;

    public const int CHANNEL_ROLE_PARTNER_SKILL = 300;
    #endregion

    #region EVENT
    /// <summary>
    /// Event names. The string value is the event's identity: a sender and a listener only meet
    /// when they use the same value. Each value must therefore stay unique within this list, and
    /// changing one detaches every code path that still uses the old string.
    /// </summary>
    public const string EventMapBlockClicked = "EventMapBlockClicked";
    public const string EventRoleMoveDone = "EventRoleMoveDone";
    public const string EventStageGameOver = "EventStageGameOver";

    /// <summary>
    /// 新手教學 - 遊戲開始
    /// </summary>
    public const string EventTutorialGameStart = "EventTutorialGameStart";

    /// <summary>
    /// 新手教學 - 怪物死亡
    /// </summary>
    public const string EventTutorialMonsterDead = "EventTutorialMonsterDead";

    /// <summary>
    /// 新手教學 - 寶箱出現
    /// </summary>
    public const string EventTutorialChestPop = "EventTutorialChestPop";

    /// <summary>
    /// 新手教學 - 掉寶石
    /// </summary>
    public const string EventTutorialNuggetDrop = "EventTutorialNuggetDrop";

    /// <summary>
    /// 新手教學 - BOSS Ready 顯示
    /// </summary>
    public const string EventTutorialBossReady = "EventTutorialBossReady";

    /// <summary>
    /// 新手教學 - BOSS Coming 顯示
    /// </summary>
    public const string EventTutorialBossComing = "EventTutorialBossComing";

    /// <summary>
    /// 新手教學 - BOSS Fight 開始
    /// </summary>
    public const string EventTutorialBossFightStart = "EventTutorialBossFightStart";

    /// <summary>
    /// 新手教學 - Result Panel開啟
    /// </summary>
    public const string EventTutorialResultPanelShow = "EventTutorialResultPanelShow";

    /// <summary>
    /// 新手教學 - Save data
    /// </summary>
    public const string EventTutorialSaveDataToServer = "EventTutorialSaveDataToServer";

    /// <summary>
    /// 新手教學 - Main Panel Open
    /// </summary>
    public const string EventTutorialMainPanelShow = "EventTutorialMainPanelShow";

    /// <summary>
    /// 新手教學 - Summon panel Open
    /// </summary>
    public const string EventTutorialSummonPanelShow = "EventTutorialSummonPanelShow";

    /// <summary>
    /// 新手教學 - Summon panel close
    /// </summary>
    public const string EventTutorialSummonPanelHide = "EventTutorialSummonPanelHide";

    /// <summary>
    /// 新手教學 - Mail Box Panel Open
    /// </summary>
    public const string EventTutorialMailBoxPanelShow = "EventTutorialMailBoxPanelShow";

    /// <summary>
    /// 新手教學 - Mail Box Panel Close
    /// </summary>
    public const string EventTutorialMailBoxPanelHide = "EventTutorialMailBoxPanelHide";

    /// <summary>
    /// 新手教學 - Mail 內容 頁面開啟
    /// </summary>
    public const string EventTutorialMailContentShow = "EventTutorialMailContentShow";

    /// <summary>
    /// 新手教學 - Mail 內容 頁面關閉
    /// </summary>
    public const string EventTutorialMailContentHide = "EventTutorialMailContentHide";

    /// <summary>
    /// 新手教學 - Role Panel Open
    /// </summary>
    public const string EventTutorialRolePanelShow = "EventTutorialRolePanelShow";

    /// <summary>
    /// 新手教學 - Role Panel Close
    /// </summary>
    public const string EventTutorialRolePanelHide = "EventTutorialRolePanelHide";

    /// <summary>
    /// 新手教學 - Role detail Panel Open
    /// </summary>
    public const string EventTutorialRoleDetailPanelShow = "EventTutorialRoleDetailPanelShow";

    /// <summary>
    /// 新手教學 - Role detail Panel Close
    /// </summary>
    public const string EventTutorialRoleDetailPanelHide = "EventTutorialRoleDetailPanelHide";

    /// <summary>
    /// 新手教學 - Item attrib Panel Open
    /// </summary>
    public const string EventTutorialItemAttribPanelShow = "EventTutorialItemAttribPanelShow";

    /// <summary>
    /// 新手教學 - Item attrib Panel Close
    /// </summary>
    public const string EventTutorialItemAttribPanelHide = "EventTutorialItemAttribPanelHide";

    /// <summary>
    /// 新手教學 - Map node Panel Open
    /// </summary>
    public const string EventTutorialMapNodeShow = "EventTutorialMapNodeShow";

    /// <summary>
    /// 新手教學 - Map node Panel Close
    /// </summary>
    public const string EventTutorialMapNodeHide = "EventTutorialMapNodeHide";

    /// <summary>
    /// 新手教學 - Stage info Panel Open
    /// </summary>
    public const string EventTutorialStageInfoShow = "EventTutorialStageInfoShow";

    /// <summary>
    /// 新手教學 - Stage info Panel Close
    /// </summary>
    public const string EventTutorialStageInfoHide = "EventTutorialStageInfoHide";

    /// <summary>
    /// 新手教學 - Stage detail Panel Open
    /// </summary>
    public const string EventTutorialStageDetailShow = "EventTutorialStageDetailShow";

    /// <summary>
    /// 新手教學 - Stage detail Panel Close
    /// </summary>
    public const string EventTutorialStageDetailHide = "EventTutorialStageDetailHide";

    /// <summary>
    /// 新手教學 - Role select Panel Open
    /// </summary>
    public const string EventTutorialRoleSelectShow = "EventTutorialRoleSelectShow";

    /// <summary>
    /// 新手教學 - Role select Panel Close
    /// </summary>
    public const string EventTutorialRoleSelectHide = "EventTutorialRoleSelectHide";
    /// <summary>
    /// 新手教育 - Get Role panel Open
    /// </summary>
    public const string EventTutorialGetRolePanelShow = "EventTutorialGetRolePanelShow";
    /// <summary>
    /// 新手教育 - Get Role panel close
    /// </summary>
    public const string EventTutorialGetRolePanelHide = "EventTutorialGetRolePanelHide";
    /// <summary>
    /// 新手教學 - Stage ListItem show
    /// 因為UI是lazy生成
    /// 當該區塊第一顆星解鎖時通知重新執行教學
    /// </summary>
    public const string EventTutorialStageListItemShow = "EventTutorialStageListItemShow";

    /// <summary>
    /// 新手教學 - Boss抵達定點
    /// </summary>
    public const string EventTutorialBossReachPosition = "EventTutorialBossReachPosition";

    /// <summary>
    /// 新手教學 - 玩家抵達Boss位置
    /// </summary>
    public const string EventTutorialPlayerReachBoss = "EventTutorialPlayerReachBoss";

    /// <summary>
    /// 新手教學 - 切換BOSS後天切換
    /// </summary>
    public const string EventTutorialChaneSection = "EventTutorialChaneSection";


    /// <summary>
    /// These tutorial events follow the same rule as the rest: the value equals the identifier and
    /// must not collide with any other event value.
    /// </summary>
    public const string EventTutorialOpenBoxPanel = "EventTutorialOpenBoxPanel";
    public const string EventTutorialOpenBox = "EventTutorialOpenBox";

    public const string EventTutorialEditRolePanel = "EventTutorialEditRolePanel";
    public const string EventTutorialPvpTutorialPanel = "EventTutorialPvpTutorialPanel";
    public const string EventTutorialPvpEditorPanelShow = "EventTutorialPvpEditorPanelShow";
    public const string EventTutorialPvpMainPanelShow = "EventTutorialPvpMainPanelShow";
    public const string EventTutorialPvpMatchPanelShow = "EventTutorialPvpMatchPanelShow";
    public const string EventTutorialPvpMatchStart = "EventTutorialPvpMatchStart";

    /// <summary>
    /// Account Data-PlayerLevelChanged
    /// </summary>
    public const string EventPlayerLevelChanged = "EventPlayerLevelChanaged";
    #endregion

}
