// Part of the game-server stand-in: the "StageHandler.*" routes (a stage's board, the chests opened after it, a first clear, its end).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Drop;
using Game;
using Game.Monster;
using Item;
using Player;
using Quest;
using SimpleJson;
using Stage;
using SyreVik;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class StageHandler
    {
        private const int Rows = 5;
        private const string BossCell = "B";

        private readonly Server _server;
        private readonly Random _random = new Random();

        public StageHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["StageHandler.RequestStartGameStage"] = RequestStartGameStage;
            inServer.Routes["StageHandler.RequestEndGameStage"] = RequestEndGameStage;
            inServer.Routes["StageHandler.RequestOpenBox"] = RequestOpenBox;
            inServer.Routes["StageHandler.RequestPassedStage"] = RequestPassedStage;
            // Sent when the tutorial stage's result is saved (ResultPanel, "EventTutorialSaveDataToServer").
            inServer.Routes["PlayerHandler.RequestFinishTutorial"] = RequestFinishTutorial;
        }

        /// <summary>
        /// Spends the stage's energy (and a trial's daily challenge) and answers its board; not enough energy answers Result false.
        /// </summary>
        private JsonObject RequestStartGameStage(JsonObject inJson)
        {
            RequestStartGameStage request = JsonSerializer.s_JsonSerializer.Deserialize<RequestStartGameStage>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            StageTableData stage = GetStage(request.StageId);
            ResponseStartGameStage response = new ResponseStartGameStage { GameEntryId = request.GameEntryId, Player = account.Player };
            if (account.Player.Energy >= stage.Energy)
            {
                if (account.Player.Energy >= MaxEnergy(account.Player.Level))
                {
                    account.Player.EnergyTime = DateTimeHelper.GetCurrentDateTime();
                }
                account.Player.Energy -= stage.Energy;
                TrialProfile trial = Trial(account, request.Entry);
                if (trial != null)
                {
                    trial.CheckRecharge();
                    trial.AllowChallengeNum = Math.Max(0, trial.AllowChallengeNum - 1);
                }
                response.StageBlockData = LayOut(request.StageId);
                response.Result = true;
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        /// <summary>
        /// The board of a stage: each section of GameServerData/StageSections.csv is its patterns (Patterns.csv) side by side,
        /// a "G[n]" cell rolled among the stage's BlockOfGroupID rows of group n, "B" among those of group B (the boss);
        /// mines, chests, boxes and monsters carry the drops rolled from their drop list.
        /// </summary>
        public StageBlockData LayOut(string inStageId)
        {
            List<StageSectionRow> sections = _server.Tables.GetOwn<StageSectionRow>("StageSections", StageSectionRow.GetKey).Datas.FindAll(x => x.StageID == inStageId);
            if (sections.Count == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR_STAGE_NOT_EXISTS");
            }
            List<BlockOfGroupID> rules = _server.Tables.Get<BlockOfGroupID>("BlockOfGroupID", BlockOfGroupID.GetKey).Datas.FindAll(x => x.StageID == inStageId);
            Dictionary<string, List<List<string>>> patterns = Patterns();

            StageBlockData data = new StageBlockData { MaxRows = Rows, StageFirstSection = sections[0].Section, NowSection = sections[0].Section };
            foreach (StageSectionRow section in sections)
            {
                List<BlockInfoData> blocks = new List<BlockInfoData>();
                foreach (string patternId in section.Patterns)
                {
                    foreach (List<string> column in patterns[patternId])
                    {
                        int x = blocks.Count / Rows;
                        for (int y = 0; y < Rows; y++)
                        {
                            blocks.Add(NewBlock(x, y, Roll(column[Rows - 1 - y], rules)));
                        }
                    }
                }
                data.AllBlockInfoData[section.Section] = blocks;
            }
            data.MaxCols = data.AllBlockInfoData[data.StageFirstSection].Count / Rows;
            return data;
        }

        // A pattern's cell: a block id, or a group of the stage's rules rolled by rate.
        private string Roll(string inCell, List<BlockOfGroupID> inRules)
        {
            string group = inCell == BossCell ? BossCell : inCell.StartsWith("G") ? inCell.Substring(1) : null;
            if (group == null)
            {
                return inCell;
            }
            List<BlockOfGroupID> members = inRules.FindAll(x => x.GroupID == group);
            int point = _random.Next(members.Sum(x => x.Rate));
            foreach (BlockOfGroupID member in members)
            {
                point -= member.Rate;
                if (point < 0)
                {
                    return member.BlockID;
                }
            }
            throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR_STAGE_GROUP_EMPTY");
        }

        private BlockInfoData NewBlock(int inX, int inY, string inBlockId)
        {
            BlockTableData table = _server.Tables.Get<BlockTableData>("BlockTableData", BlockTableData.GetKey).DataMaps[inBlockId];
            BlockInfoData block = new BlockInfoData { Locate = inX + "_" + inY, BlockID = inBlockId, CategoryId = table.CategoryId, IsBossBox = table.IsBossBox };
            string dropId = null;
            if (table.Category == EBlockCategory.MINE || table.Category == EBlockCategory.CHEST || table.Category == EBlockCategory.BOX)
            {
                dropId = table.RefID;
            }
            else if (table.Category == EBlockCategory.MONSTER)
            {
                dropId = _server.Tables.Get<MonsterTableData>("MonsterTableData", MonsterTableData.GetKey).DataMaps[table.RefID].DropID;
            }
            foreach (DropTableData drop in Drops(dropId))
            {
                if (_random.Next(100) < drop.Rate)
                {
                    block.DropList.Add(new ItemData(drop.ItemId, drop.Count));
                }
            }
            return block;
        }

        private List<DropTableData> Drops(string inDropId)
        {
            return _server.Tables.Get<DropTableData>("DropTableData", DropTableData.GetKey).Datas.FindAll(x => x.DropId == inDropId);
        }

        // Patterns.csv as the game's PatternLoader reads it: a row "p<ID>", then 5 rows of cells from the top row down;
        // answered as the pattern's columns, each from the top row down.
        private Dictionary<string, List<List<string>>> Patterns()
        {
            List<List<string>> rows = FileReader.ParseDataFile(File.ReadAllText(Path.Combine(UnityEngine.Resources.RootPath, "TableData", "Patterns.csv")));
            Dictionary<string, List<List<string>>> patterns = new Dictionary<string, List<List<string>>>();
            for (int i = 0; i < rows.Count; i++)
            {
                if (!rows[i][0].StartsWith("p"))
                {
                    continue;
                }
                List<List<string>> columns = new List<List<string>>();
                for (int j = i + 1; j < rows.Count && j <= i + Rows; j++)
                {
                    for (int k = 0; k < rows[j].Count && rows[j][k].Length > 0; k++)
                    {
                        if (columns.Count <= k)
                        {
                            columns.Add(new List<string>());
                        }
                        columns[k].Add(rows[j][k]);
                    }
                }
                patterns[rows[i][0]] = columns;
            }
            return patterns;
        }

        /// <summary>
        /// Opens one chest after a victory: its keys, or its diamonds when the keys are short; the reward, rolled from the drop
        /// list named after the chest's type, reaches the account with the run's items at the end of the stage.
        /// </summary>
        private JsonObject RequestOpenBox(JsonObject inJson)
        {
            RequestOpenBox request = JsonSerializer.s_JsonSerializer.Deserialize<RequestOpenBox>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ResponseOpenBox response = new ResponseOpenBox { UpdateKeys = request.CurrentKeys };
            int keys = BoxUI.GetKeyCost(request.Type);
            if (request.CurrentKeys >= keys)
            {
                response.UpdateKeys -= keys;
            }
            else if (account.Player.Cash >= BoxUI.GetDiamondCost(request.Type))
            {
                account.Player.Cash -= BoxUI.GetDiamondCost(request.Type);
            }
            else
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "SHOP_CASH_NOT_ENOUGH");
            }
            List<DropTableData> drops = Drops(request.Type.ToString());
            int point = _random.Next(drops.Sum(x => x.Rate));
            DropTableData reward = drops.First(x => (point -= x.Rate) < 0);
            response.RewardItem = new ItemData(reward.ItemId, reward.Count);
            response.UpdateCurrency = account.Player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        /// <summary>
        /// Whether clearing that adventure stage is its first clear, and the first clear of its chapter (its last stage).
        /// </summary>
        private JsonObject RequestPassedStage(JsonObject inJson)
        {
            RequestPassedStage request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPassedStage>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            StageTableData stage = GetStage(request.StageId.ToString());
            ResponsePassedStage response = new ResponsePassedStage();
            response.IsFirstPassedStage = stage.StageType == EGameEntry.Adventure.ToString() && stage.ID > account.Player.PassedAdventureStageId;
            response.IsFirstPassedChapter = response.IsFirstPassedStage && stage.ID == Stages().Datas.FindAll(x => x.ChapterID == stage.ChapterID && x.StageType == stage.StageType).Max(x => x.ID);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        /// <summary>
        /// The end of a run: the currency and items picked up join the account, a finished or left run gives the stage's
        /// energy as experience (levelling up by PlayerTableData), and a finished adventure stage counts as passed; the quest
        /// events of the run (level, clear, elements) go back in UpdateQuestProgress.
        /// </summary>
        private JsonObject RequestEndGameStage(JsonObject inJson)
        {
            RequestEndGameStage request = JsonSerializer.s_JsonSerializer.Deserialize<RequestEndGameStage>(inJson);
            GameResultData result = request.ResultData;
            Account account = _server.GetAccount(result.PlayerId);
            StageTableData stage = GetStage(result.StageId);
            PlayerInfo player = account.Player;
            ResponseEndGameStage response = new ResponseEndGameStage { ResultData = result, Player = player, EndlessProfile = account.Data.EndlessProfileData };

            player.Currency = player.Currency + result.Currency;
            foreach (ItemData item in result.Items)
            {
                if (item.Count > 0 && !ItemTableData.IsElementItemId(item.Id))
                {
                    account.Give(_server.Tables, MailSystem.EMailAttachmentType.Item, item.Id, item.Count);
                    response.ModifiedItemList.Add(new ItemData(item.Id, account.Data.ItemDatas.Find(x => x.Id == item.Id).Count));
                }
            }
            if (result.ResultState != EResultState.Dead)
            {
                response.IsLevelUp = QuestHandler.AddExp(_server.Tables, account, stage.Energy, response.UpdateQuestProgress);
            }
            if (result.ResultState == EResultState.Finish)
            {
                CountClear(account, result.Entry, stage, response.UpdateQuestProgress);
            }
            int elements = result.Items.Where(x => ItemTableData.IsElementItemId(x.Id)).Sum(x => x.Count);
            if (elements > 0)
            {
                response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.CollectElement, string.Empty, elements));
            }
            if (result.Entry == EGameEntry.Adventure && result.ResultState == EResultState.Finish)
            {
                player.PassedAdventureStageId = Math.Max(player.PassedAdventureStageId, stage.ID);
            }
            response.PassedAdventureStageId = player.PassedAdventureStageId;
            response.TrialProfileData = Trial(account, result.Entry);
            response.UpdateCurrency = player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // The daily challenges of a trial entry (Chaos Shrine, Heroic Trial); none for another entry.
        private static TrialProfile Trial(Account inAccount, EGameEntry inEntry)
        {
            return inEntry == EGameEntry.ChaosShrine ? inAccount.Data.ChaosShrineProfileData
                : inEntry == EGameEntry.HeroicTrial ? inAccount.Data.HeroicTrialProfileData : null;
        }

        // A cleared stage counts for every clear and for its kind: a trial of its entry, else an endless (long) or a normal
        // stage; a normal stage also updates the NormalStageClear quests with its id.
        private void CountClear(Account inAccount, EGameEntry inEntry, StageTableData inStage, List<QuestProgress> outChanged)
        {
            EQuestEvent kind = inEntry == EGameEntry.ChaosShrine ? EQuestEvent.ChaosTrialClearCount
                : inEntry == EGameEntry.HeroicTrial ? EQuestEvent.HeroricTrialClearCount
                : inStage.IsEndless ? EQuestEvent.LongStageClearCount : EQuestEvent.NormalStageClearCount;
            string id = inStage.ID.ToString();
            outChanged.AddRange(QuestHandler.CountEvent(_server.Tables, inAccount, EQuestEvent.StageClearCount, id, 1));
            outChanged.AddRange(QuestHandler.CountEvent(_server.Tables, inAccount, kind, id, 1));
            if (kind == EQuestEvent.NormalStageClearCount)
            {
                outChanged.AddRange(QuestHandler.CountEvent(_server.Tables, inAccount, EQuestEvent.NormalStageClear, id, inStage.ID));
            }
        }

        private JsonObject RequestFinishTutorial(JsonObject inJson)
        {
            RequestFinishTutorial request = JsonSerializer.s_JsonSerializer.Deserialize<RequestFinishTutorial>(inJson);
            TutorialProfile tutorial = _server.GetAccount(request.PlayerId).Data.Tutorial;
            if (request.Type == ETutorialType.Pvp)
            {
                tutorial.PvpTutorialFinished = true;
            }
            else
            {
                tutorial.TutorialFinished = true;
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseFinishTutorial { Type = request.Type, Result = true });
        }

        private DataTableSource<StageTableData> Stages()
        {
            return _server.Tables.Get<StageTableData>("StageTableData", StageTableData.GetKey);
        }

        private StageTableData GetStage(string inStageId)
        {
            StageTableData stage;
            if (inStageId == null || !Stages().DataMaps.TryGetValue(inStageId, out stage))
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR_STAGE_NOT_EXISTS");
            }
            return stage;
        }

        private int MaxEnergy(int inLevel)
        {
            return _server.Tables.Get<PlayerTableData>("PlayerTableData", PlayerTableData.GetKey).DataMaps[inLevel.ToString()].MaxEnergy;
        }
    }

    /// <summary>
    /// A row of GameServerData/StageSections.csv: one section of a stage's board (the first row of a stage is its first
    /// section) and its patterns of Patterns.csv, left to right.
    /// </summary>
    public class StageSectionRow
    {
        public string StageID = string.Empty;
        public string Section = string.Empty;
        public List<string> Patterns = new List<string>();

        public static string GetKey(StageSectionRow inRow)
        {
            return inRow.StageID + "_" + inRow.Section;
        }
    }
}
