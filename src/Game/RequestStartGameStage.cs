/*
 * Plain request and response message types for starting and ending a stage, opening a box,
 * reporting a passed stage and recharging endless mode. Requests carry player or stage
 * identifiers, and responses carry what changed: player info, items, currency and quest progress.
 * Fields start as empty strings, new lists or objects, or Currency.Zero, so a message that was
 * never filled still holds non-null values. EndlessAllow is the one reference field that starts as
 * null.
 */
using Item;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;
using Player;
using Quest;
using Skill;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class RequestStartGameStage
    {
        public int GameEntryId = 0;

        /// <summary>
        /// A typed view over GameEntryId. Only the int is stored, so the enum and the number always
        /// agree.
        /// </summary>
        public EGameEntry Entry
        {
            get { return (EGameEntry)GameEntryId; }
            set { GameEntryId = (int)value; }
        }

        public string PlayerId = string.Empty;

        public string StageId = string.Empty;

        /// <summary>
        /// Role identifiers of the team taking part. The list starts empty.
        /// </summary>
        public List<string> TeamRoleList = new List<string>();
    }

    public class ResponseStartGameStage
    {
        public bool Result = false;

        public int GameEntryId = 0;

        public EGameEntry Entry
        {
            get { return (EGameEntry)GameEntryId; }
            set { GameEntryId = (int)value; }
        }

        public PlayerInfo Player = new PlayerInfo();

        public StageBlockData StageBlockData = new StageBlockData();
    }

    public class RequestEndGameStage
    {
        public GameResultData ResultData = new GameResultData();
    }

    public class ResponseEndGameStage
    {
        public bool IsLevelUp = false;

        public int PassedAdventureStageId = 0;

        public GameResultData ResultData = new GameResultData();

        public PlayerInfo Player = new PlayerInfo();

        public List<ItemData> ModifiedItemList = new List<ItemData>();

        public TrialProfile TrialProfileData = new TrialProfile();

        public EndlessProfile EndlessProfile = new EndlessProfile();

        /// <summary>
        /// Starts as Currency.Zero rather than null, like the other currency fields in these
        /// messages.
        /// </summary>
        public Currency UpdateCurrency = Currency.Zero;

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }

    public class RequestOpenBox
    {
        public string PlayerId = string.Empty;

        public EItemType Type;

        /// <summary>
        /// The key count sent with the open request. It is paired with UpdateKeys in
        /// ResponseOpenBox.
        /// </summary>
        public int CurrentKeys = 0;
        
        public EGameStartType StartType;
    }

    public class ResponseOpenBox
    {
        public int UpdateKeys = 0;

        public ItemData RewardItem = new ItemData();

        public Currency UpdateCurrency = Currency.Zero;

        public List<ItemData> UpdateItemDatas = new List<ItemData>();

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }

    public class RequestPassedStage
    {
        public int StageId = 0;

        public string PlayerId = string.Empty;
    }

    public class ResponsePassedStage
    {
        public bool IsFirstPassedStage = false;

        public bool IsFirstPassedChapter = false;
    }

    public class RequestRechargeEndless
    {
        public string PlayerId = string.Empty;

        public int ChapterID = 0;
    }

    public class ResponseRechargeEndless
    {
        /// <summary>
        /// Unlike the other reference fields here, this one starts as null, so readers must check
        /// it before use.
        /// </summary>
        public EndlessAllow EndlessAllow = null;

        public Currency UpdateCurrency = Currency.Zero;

        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
