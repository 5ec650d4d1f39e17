// Part of the game-server stand-in: the "QuestHandler.*" routes (the player's quest progress) and the counting of quest events.
using System;
using System.Collections.Generic;
using Item;
using MailSystem;
using Player;
using Quest;
using SimpleJson;
using SyreVik;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class QuestHandler
    {
        private readonly Server _server;

        public QuestHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["QuestHandler.RequestProgressSync"] = RequestProgressSync;
            inServer.Routes["QuestHandler.RequestCollectReward"] = RequestCollectReward;
        }

        /// <summary>
        /// Counts one event of the game against the quest tables (QuestTableData, DailyQuestTableData), as the game's own
        /// quest kinds do (QuestCreator: counter, accumulate, updater, time period). A row counts it when its EventType is the
        /// event and its EventTarget is empty or that target. Returns the progress that changed, for a response's UpdateQuestProgress.
        /// </summary>
        public static List<QuestProgress> CountEvent(Tables inTables, Account inAccount, EQuestEvent inEvent, string inTarget, int inValue)
        {
            List<QuestProgress> changed = new List<QuestProgress>();
            PlayerQuestProgress progress = Refresh(inTables, inAccount);
            foreach (BaseQuest quest in Quests(inTables))
            {
                BaseQuestTableData row = quest.TableData;
                if (row.EventType == (int)inEvent && (row.EventTarget.Length == 0 || row.EventTarget == inTarget)
                    && quest.MakeProgress(row.Category, row.Id, new QuestEventData { Value = inValue }, ref progress))
                {
                    changed.Add(progress.Query(row.Category, row.Id));
                }
            }
            return changed;
        }

        /// <summary>
        /// Adds experience to the player, levelling up while PlayerTableData has a next level and the exp reaches NextExp;
        /// a level-up counts the PlayerLevel event into outChanged. Returns whether the level went up.
        /// </summary>
        public static bool AddExp(Tables inTables, Account inAccount, int inExp, List<QuestProgress> outChanged)
        {
            PlayerInfo player = inAccount.Player;
            Dictionary<string, PlayerTableData> levels = inTables.Get<PlayerTableData>("PlayerTableData", PlayerTableData.GetKey).DataMaps;
            int oldLevel = player.Level;
            player.Exp += inExp;
            PlayerTableData level;
            while (levels.TryGetValue(player.Level.ToString(), out level) && levels.ContainsKey((player.Level + 1).ToString()) && player.Exp >= level.NextExp)
            {
                player.Exp -= level.NextExp;
                player.Level++;
            }
            if (player.Level == oldLevel)
            {
                return false;
            }
            outChanged.AddRange(CountEvent(inTables, inAccount, EQuestEvent.PlayerLevel, string.Empty, player.Level));
            return true;
        }

        private JsonObject RequestProgressSync(JsonObject inJson)
        {
            RequestQuestProgressSync request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQuestProgressSync>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseQuestProgressSync { Progress = Refresh(_server.Tables, account) });
        }

        /// <summary>
        /// Gives the rewards of a completed, unlocked quest not yet collected, marks it collected, and counts the events
        /// that follow (DailyComplete/WeeklyComplete for a daily/weekly quest, PlayerLevel on a level-up).
        /// </summary>
        private JsonObject RequestCollectReward(JsonObject inJson)
        {
            RequestQuestCollectReward request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQuestCollectReward>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PlayerQuestProgress progress = Refresh(_server.Tables, account);
            BaseQuest quest = Quests(_server.Tables).Find(x => x.Category == request.QuestCategory && x.Id == request.QuestId);
            if (quest == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "QUEST_ERROR_NOT_EXIST");
            }
            QuestProgress collected = progress.Query(quest.Category, quest.Id);
            quest.SetProgress(collected);
            if (quest.IsRewardCollected())
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "QUEST_REWARD_COLLECTED");
            }
            if (account.Player.Level < quest.TableData.UnlockLevel || !quest.IsCompleted())
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "QUEST_ERROR_NOT_YET");
            }

            collected.RewardCollectedTime = DateTimeHelper.GetCurrentDateTime();
            ResponseQuestCollectReward response = new ResponseQuestCollectReward { Player = account.Player };
            response.UpdateQuestProgress.Add(collected);
            int exp = 0;
            foreach (MailAttachment reward in quest.Rewards)
            {
                if (reward.AttacmentType == EMailAttachmentType.Exp)
                {
                    exp += reward.Count;
                    continue;
                }
                account.Give(_server.Tables, reward.AttacmentType, reward.Value, reward.Count);
                if (reward.AttacmentType == EMailAttachmentType.Item)
                {
                    response.UpdateItemDatas.Add(new ItemData(reward.Value, account.Data.ItemDatas.Find(x => x.Id == reward.Value).Count));
                }
            }
            response.IsLevelUp = AddExp(_server.Tables, account, exp, response.UpdateQuestProgress);
            if (quest.Category == (int)EQuestCategory.Daily)
            {
                response.UpdateQuestProgress.AddRange(CountEvent(_server.Tables, account, EQuestEvent.DailyComplete, string.Empty, 1));
            }
            else if (quest.Category == (int)EQuestCategory.Weekly)
            {
                response.UpdateQuestProgress.AddRange(CountEvent(_server.Tables, account, EQuestEvent.WeeklyComplete, string.Empty, 1));
            }
            response.UpdateCurrency = account.Player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // The quests of both tables, as the game builds them (QuestManager.LoadFromTable); built anew so a time period is today's.
        private static List<BaseQuest> Quests(Tables inTables)
        {
            List<BaseQuestTableData> rows = new List<BaseQuestTableData>();
            rows.AddRange(inTables.Get<QuestTableData>("QuestTableData", QuestTableData.GetKey).Datas);
            rows.AddRange(inTables.Get<DailyQuestTableData>("DailyQuestTableData", DailyQuestTableData.GetKey).Datas);
            List<BaseQuest> quests = new List<BaseQuest>();
            foreach (BaseQuestTableData row in rows)
            {
                BaseQuest quest = QuestCreator.Create((EQuestEvent)row.EventType, row);
                if (quest != null)
                {
                    quests.Add(quest);
                }
            }
            return quests;
        }

        // The account's progress: daily, weekly and monthly quests start again once their period has turned since the last
        // look, and every quest of the tables has a progress (so the game lists it).
        private static PlayerQuestProgress Refresh(Tables inTables, Account inAccount)
        {
            PlayerQuestProgress progress = inAccount.Quests;
            DateTime now = DateTimeHelper.GetLocalTime();
            if (progress.DailyNextResetTime.AddDays(-1) > inAccount.QuestsCheckedTime)
            {
                progress.Datas.Remove(((int)EQuestCategory.Daily).ToString());
            }
            if (progress.WeeklyNextResetTime.AddDays(-7) > inAccount.QuestsCheckedTime)
            {
                progress.Datas.Remove(((int)EQuestCategory.Weekly).ToString());
            }
            if (progress.MonthlyNextResetTime.AddMonths(-1) > inAccount.QuestsCheckedTime)
            {
                progress.Datas.Remove(((int)EQuestCategory.Monthly).ToString());
            }
            inAccount.QuestsCheckedTime = now;

            foreach (BaseQuest quest in Quests(inTables))
            {
                QuestProgress one = progress.Query(quest.Category, quest.Id);
                one.EventType = quest.TableData.EventType;
                one.EventTarget = quest.TableData.EventTarget;
            }
            return progress;
        }
    }
}
