// Part of the game-server stand-in: the PvP routes (PvpEditorHandler, PvpMatchHandler, PvpRankHandler, PvpRecordHandler) from each account's PvP data and the Pvp*TableData tables.
using System;
using System.Collections.Generic;
using System.Linq;
using Item;
using Player;
using Pvp;
using Role;
using SimpleJson;
using SyreVik;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    /// <summary>
    /// One account's PvP state on the server: its defence map (a new one as PlayerPvpData.Reset lays it out), its
    /// attack and defence records, and the match it searched.
    /// </summary>
    public class PvpAccount
    {
        public PlayerPvpData Data = new PlayerPvpData();
        public PvpRecordBox AttackBox = new PvpRecordBox();
        public PvpRecordBox DefenseBox = new PvpRecordBox();
        public PvpMatchData Match;
        public string MatchDefenderId;

        public PvpAccount()
        {
            Data.Reset();
        }
    }

    public class PvpHandler
    {
        // The dummy defender's hero (a RoleTableData type) and name, when the server holds no other account to raid.
        private const string DummyRoleType = "1";
        private const string DummyName = "Guard";

        private readonly Server _server;
        private readonly Random _random = new Random();

        public PvpHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["PvpEditorHandler.RequestQueryPlayerPvpData"] = QueryPlayerPvpData;
            inServer.Routes["PvpEditorHandler.RequestPlaceObject"] = PlaceObject;
            inServer.Routes["PvpEditorHandler.RequestBuyObject"] = BuyObject;
            inServer.Routes["PvpEditorHandler.RequestLevelUpObject"] = LevelUpObject;
            inServer.Routes["PvpEditorHandler.RequestFinishNowObject"] = FinishNowObject;
            inServer.Routes["PvpEditorHandler.RequestSeedObject"] = SeedObject;
            inServer.Routes["PvpEditorHandler.RequestCollectObject"] = CollectObject;
            inServer.Routes["PvpMatchHandler.RequestPvpSearchEnemy"] = SearchEnemy;
            inServer.Routes["PvpMatchHandler.ReqeustPvpStartMatch"] = StartMatch;
            inServer.Routes["PvpMatchHandler.RequestPvpEndMatch"] = EndMatch;
            inServer.Routes["PvpMatchHandler.RequestPvpShieldBreak"] = ShieldBreak;
            inServer.Routes["PvpMatchHandler.RequestPvpRechargeChallengeNum"] = RechargeChallengeNum;
            inServer.Routes["PvpRankHandler.RequestRankDataSync"] = RankDataSync;
            inServer.Routes["PvpRecordHandler.RequestRecordBoxSync"] = RecordBoxSync;
        }

        #region tables

        private PvpLevelTableData LevelData(int inPlayerLevel)
        {
            return _server.Tables.Get<PvpLevelTableData>("PvpLevelTableData", PvpLevelTableData.GetKey).Datas
                .Where(x => x.Level <= inPlayerLevel).OrderBy(x => x.Level).LastOrDefault();
        }

        private PvpMainCastleTableData CastleData(int inLevel)
        {
            PvpMainCastleTableData data;
            _server.Tables.Get<PvpMainCastleTableData>("PvpMainCastleTableData", PvpMainCastleTableData.GetKey).DataMaps.TryGetValue(inLevel.ToString(), out data);
            return data;
        }

        private PvpBlockTableData BlockData(int inLevel)
        {
            PvpBlockTableData data;
            _server.Tables.Get<PvpBlockTableData>("PvpBlockTableData", PvpBlockTableData.GetKey).DataMaps.TryGetValue(inLevel.ToString(), out data);
            return data;
        }

        private PvpContainerTableData ContainerData(EElementType inElement, int inLevel)
        {
            return _server.Tables.Get<PvpContainerTableData>("PvpContainerTableData", PvpContainerTableData.GetKey).Datas
                .Find(x => x.ElementType == inElement && x.Level == inLevel);
        }

        private PvpSeedTableData SeedData(string inId)
        {
            PvpSeedTableData data = null;
            if (inId != null)
            {
                _server.Tables.Get<PvpSeedTableData>("PvpSeedTableData", PvpSeedTableData.GetKey).DataMaps.TryGetValue(inId, out data);
            }
            return data;
        }

        private PvpRankTableData RankTier(int inScore)
        {
            List<PvpRankTableData> tiers = _server.Tables.Get<PvpRankTableData>("PvpRankTableData", PvpRankTableData.GetKey).Datas;
            return tiers.Find(x => x.InRank(inScore)) ?? (inScore < tiers.Min(x => x.MinScore) ? tiers.OrderBy(x => x.MinScore).First() : tiers.OrderBy(x => x.MaxScore).Last());
        }

        // The score change of a match by the winner's and loser's scores (PvpScoreRuleTableData, by their difference).
        private PvpScoreRuleTableData ScoreRule(int inWinnerScore, int inLoserScore)
        {
            int diff = inWinnerScore - inLoserScore;
            List<PvpScoreRuleTableData> rules = _server.Tables.Get<PvpScoreRuleTableData>("PvpScoreRuleTableData", PvpScoreRuleTableData.GetKey).Datas;
            return rules.Find(x => diff >= x.MinDiff && diff <= x.MaxDiff) ?? (diff < 0 ? rules.OrderBy(x => x.MinDiff).First() : rules.OrderBy(x => x.MaxDiff).Last());
        }

        #endregion

        #region accounts

        private PvpAccount GetPvp(Account inAccount)
        {
            PvpAccount pvp = inAccount.Pvp;
            pvp.Data.CheckFinishedTime();
            return pvp;
        }

        // The player's rank data kept up to date with the player's name, icon and place among all accounts.
        private PvpRankData RankData(Account inAccount)
        {
            PvpRankData rank = inAccount.Data.PvpRankData;
            rank.FormattedId = inAccount.Player.FormattedId;
            rank.Name = inAccount.Player.Name;
            rank.Icon = inAccount.Player.Icon;
            rank.Level = RankTier(rank.Score).Id;
            rank.Ranking = _server.Accounts.Values.Count(x => x.Data.PvpRankData.Score > rank.Score) + 1;
            if (string.IsNullOrEmpty(rank.SeasonStartTime))
            {
                DateTime month = DateTimeHelper.GetLocalTime().Date.AddDays(1 - DateTimeHelper.GetLocalTime().Day);
                rank.SeasonStartTime = month.ToString("yyyy/MM/dd HH:mm:ss");
                rank.SeasonEndTime = month.AddMonths(1).ToString("yyyy/MM/dd HH:mm:ss");
            }
            return rank;
        }

        private static void Spend(PlayerInfo inPlayer, Currency inCost)
        {
            if (inPlayer.Currency < inCost)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "SHOP_CURRENCY_NOT_ENOUGH");
            }
            inPlayer.Currency = inPlayer.Currency - inCost;
        }

        private static PvpObjectData GetObject(PvpAccount inPvp, PvpObjectDataIndex inIndex)
        {
            PvpObjectData data = inPvp.Data.GetExistObject(inIndex);
            if (data == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_OBJECT_NOT_EXISTS");
            }
            return data;
        }

        private static T Copy<T>(T inData)
        {
            return JsonSerializer.s_JsonSerializer.Deserialize<T>(JsonSerializer.s_JsonSerializer.SerializeToJson(inData));
        }

        private static JsonObject Answer(object inResponse)
        {
            return JsonSerializer.s_JsonSerializer.SerializeToJson(inResponse);
        }

        #endregion

        #region PvpEditorHandler

        private JsonObject QueryPlayerPvpData(JsonObject inJson)
        {
            RequestQueryPlayerPvpData request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQueryPlayerPvpData>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return Answer(new ResponseQueryPlayerPvpData { Data = GetPvp(account).Data, RankData = RankData(account) });
        }

        /// <summary>
        /// Moves objects of the map: onto a cell of the grid (PvpLevelTableData Col x Row) or off it (containers stay on it).
        /// Afterwards no two objects share a cell and no more heroes are placed than the account's role places.
        /// </summary>
        private JsonObject PlaceObject(JsonObject inJson)
        {
            RequestPlaceObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPlaceObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            PvpLevelTableData levelData = LevelData(account.Player.Level);
            PvpObjects objects = pvp.Data.MapData.AllObjects;

            List<PvpObjectData> updated = new List<PvpObjectData>();
            foreach (PvpObjectData data in request.UpdateDatas)
            {
                PvpObjectData own;
                if (data.Type == EPvpObjectType.Role)
                {
                    if (!account.Data.Roles.Exists(x => x.Type == data.Id))
                    {
                        throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "ROLE_NOT_EXISTS");
                    }
                    own = objects.GetOrCreateRoleData(data.Id);
                }
                else
                {
                    own = GetObject(pvp, data.Index);
                }
                bool toMap = data.IsPlaced(levelData);
                if (own.Type == EPvpObjectType.MainCastle || !toMap && (own.Type == EPvpObjectType.ElementContainer || own.Type == EPvpObjectType.SeedContainer))
                {
                    throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_PLACE_NOT_ALLOWED");
                }
                own.Place = toMap ? new PvpObjectPlace(data.Place) : new PvpObjectPlace();
                updated.Add(own);
            }

            List<PvpObjectData> placed = objects.Datas.FindAll(x => x.IsPlaced(levelData));
            if (placed.GroupBy(x => x.Place.ToMapIndex(levelData.Row)).Any(x => x.Count() > 1)
                || objects.GetPlacedRolesCount(levelData) > pvp.Data.ExtendRolePlaceCount)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_PLACE_NOT_ALLOWED");
            }
            return Answer(new ResponsePlaceObject { UpdateDatas = updated });
        }

        /// <summary>
        /// Buys a product of PvpProductTableData: a block (off the map), a container (on the first free cell), a role place,
        /// or the shield; up to the amounts of the player's PvpLevelTableData row; the shield not while one is up or cooling down.
        /// </summary>
        private JsonObject BuyObject(JsonObject inJson)
        {
            RequestBuyObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestBuyObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            PvpRankData rank = RankData(account);
            PvpProductTableData product;
            if (!_server.Tables.Get<PvpProductTableData>("PvpProductTableData", PvpProductTableData.GetKey).DataMaps.TryGetValue(request.PvpProductId, out product))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_PRODUCT_NOT_EXISTS");
            }
            PvpLevelTableData levelData = LevelData(account.Player.Level);
            PvpObjects objects = pvp.Data.MapData.AllObjects;
            int amount, allowAmount;
            if (!PvpLevelTableData.CheckAllowBuy(levelData, pvp.Data, rank, product.Type, product.ElementTypeId.ToString(), out amount, out allowAmount))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "SHOP_BUY_RUN_OUT");
            }

            PvpObjectPlace place = new PvpObjectPlace();
            if (product.Type == EPvpObjectType.ElementContainer || product.Type == EPvpObjectType.SeedContainer)
            {
                place = objects.FindFirstFreePlace(levelData);
                if (place == null)
                {
                    throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_MAP_FULL");
                }
            }
            Spend(account.Player, product.Price);

            PvpObjectData newObject = new PvpObjectData();
            switch (product.Type)
            {
                case EPvpObjectType.Role:
                    pvp.Data.ExtendRolePlaceCount++;
                    break;
                case EPvpObjectType.MainCastle:
                    rank.SetShieldProtect(product.ShieldSeconds);
                    rank.SetShieldBuyCD(product.ShieldBuyCDSeconds);
                    break;
                case EPvpObjectType.ElementContainer:
                    newObject = pvp.Data.AddNewObject(product.Type, product.ElementTypeId.ToString(), place);
                    break;
                case EPvpObjectType.SeedContainer:
                    newObject = pvp.Data.AddNewObject(product.Type, "0", place);
                    break;
                default:
                    newObject = pvp.Data.AddNewObject(product.Type, string.Empty, place);
                    break;
            }
            return Answer(new ResponseBuyObject
            {
                RolePalceCount = pvp.Data.ExtendRolePlaceCount,
                NewObject = newObject,
                UpdateCurrency = account.Player.Currency,
                RankData = rank,
            });
        }

        /// <summary>
        /// Levels an object up, paying the LevelUpCost of its level: a block at once; the castle and containers after their
        /// level's LevelUpSeconds (status LevelUp). Limits: the tables' last level; the castle up to the player's
        /// PvpLevelTableData.MainCastleLevelMax; blocks and containers up to the castle's MaxBlockLevel / MaxContainerLevel;
        /// nothing while it levels up or produces.
        /// </summary>
        private JsonObject LevelUpObject(JsonObject inJson)
        {
            RequestLevelUpObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestLevelUpObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            PvpObjectData data = GetObject(pvp, request.ObjectIndex);
            if (data.Status != EPvpObjectStatus.None)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, data.Status == EPvpObjectStatus.LevelUp ? "PVP_LEVEL_UP" : "PVP_IN_PRODUCTION");
            }

            PvpMainCastleTableData castle = CastleData(pvp.Data.MainCastleLevel);
            Currency cost;
            int seconds;
            int limit;
            bool hasNext;
            switch (data.Type)
            {
                case EPvpObjectType.MainCastle:
                    cost = castle.LevelUpCost;
                    seconds = castle.LevelUpSeconds;
                    limit = LevelData(account.Player.Level).MainCastleLevelMax;
                    hasNext = CastleData(data.Level + 1) != null;
                    break;
                case EPvpObjectType.Block:
                    cost = BlockData(data.Level).LevelUpCost;
                    seconds = 0;
                    limit = castle.MaxBlockLevel;
                    hasNext = BlockData(data.Level + 1) != null;
                    break;
                case EPvpObjectType.ElementContainer:
                case EPvpObjectType.SeedContainer:
                    PvpContainerTableData container = ContainerData(data.ElementType, data.Level);
                    cost = container.LevelUpCost;
                    seconds = container.LevelUpSeconds;
                    limit = castle.MaxContainerLevel;
                    hasNext = ContainerData(data.ElementType, data.Level + 1) != null;
                    break;
                default:
                    throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_MAX_LEVEL");
            }
            if (!hasNext || data.Level >= limit)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, !hasNext ? "PVP_MAX_LEVEL"
                    : data.Type == EPvpObjectType.MainCastle ? "PVP_PLAYER_LEVEL_REQUIRE" : "PVP_MAINCASTLE_LEVLE_REQUIRE");
            }
            Spend(account.Player, cost);
            if (seconds > 0)
            {
                data.Status = EPvpObjectStatus.LevelUp;
                data.SetFinishedTime(seconds);
            }
            else
            {
                data.Level++;
            }
            return Answer(new ResponseLevelUpObject { UpdateDatas = new List<PvpObjectData> { data }, UpdateCurrency = account.Player.Currency });
        }

        /// <summary>
        /// Ends a level-up or a production now for GlobalSetting.TimeToCurrency of the seconds left.
        /// </summary>
        private JsonObject FinishNowObject(JsonObject inJson)
        {
            RequestFinishNowObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestFinishNowObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpObjectData data = GetObject(GetPvp(account), request.ObjectIndex);
            if (data.Status != EPvpObjectStatus.LevelUp && data.Status != EPvpObjectStatus.InProduction)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_NOTHING_TO_FINISH");
            }
            DateTime now = DateTimeHelper.GetLocalTime();
            Spend(account.Player, GlobalSetting.Setting.TimeToCurrency(data.LeftSeconds(now)));
            data.FinishedTime = now.ToString("yyyy/MM/dd HH:mm:ss");
            data.CheckFinishedTime(now);
            return Answer(new ResponseFinishNowObject { UpdateDatas = new List<PvpObjectData> { data }, UpdateCurrency = account.Player.Currency });
        }

        /// <summary>
        /// Starts a production in an idle container: an element container takes a seed row without SeedItemId, a seed container
        /// a row whose SeedItemId the player holds (one is used). Count and time as the container's level changes them.
        /// </summary>
        private JsonObject SeedObject(JsonObject inJson)
        {
            RequestSeedObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSeedObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpObjectData data = GetObject(GetPvp(account), request.ObjectIndex);
            PvpSeedTableData seed = SeedData(request.SeedId);
            bool isSeedContainer = data.Type == EPvpObjectType.SeedContainer;
            if (data.Status != EPvpObjectStatus.None || seed == null
                || isSeedContainer == string.IsNullOrEmpty(seed.SeedItemId)
                || data.Type != EPvpObjectType.SeedContainer && data.Type != EPvpObjectType.ElementContainer)
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PVP_SEED_NOT_ALLOWED");
            }
            ResponseSeedObject response = new ResponseSeedObject();
            if (isSeedContainer)
            {
                ItemData item = account.Data.ItemDatas.Find(x => x.Id == seed.SeedItemId);
                if (item == null || item.Count <= 0)
                {
                    throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "NOT_ENOUGH_MATERIAL");
                }
                item.Count--;
                response.UpdateItemDatas.Add(item);
            }
            data.ProductInfo = new ProductionInfo(seed, ContainerData(data.ElementType, data.Level));
            data.Status = EPvpObjectStatus.InProduction;
            data.SetFinishedTime(data.ProductInfo.ProductSeconds);
            response.UpdateDatas.Add(data);
            return Answer(response);
        }

        /// <summary>
        /// Harvests finished productions (the given containers, or all waiting ones): what was produced less what raiders took.
        /// </summary>
        private JsonObject CollectObject(JsonObject inJson)
        {
            RequestCollectObject request = JsonSerializer.s_JsonSerializer.Deserialize<RequestCollectObject>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            List<PvpObjectData> containers = request.ObjectIndexs.Count > 0
                ? request.ObjectIndexs.Select(x => GetObject(pvp, x)).ToList()
                : pvp.Data.MapData.GetAllContainers();

            ResponseCollectObject response = new ResponseCollectObject();
            foreach (PvpObjectData data in containers.Where(x => x.Status == EPvpObjectStatus.WaitForHarvest))
            {
                int count = data.ProductInfo.AllowHarvestCount();
                if (data.Type == EPvpObjectType.ElementContainer)
                {
                    response.CollectCurrency += new Currency(data.ElementType, count);
                }
                else if (count > 0)
                {
                    string itemId = SeedData(data.ProductInfo.SeedId).ProductItemId;
                    account.Give(_server.Tables, MailSystem.EMailAttachmentType.Item, itemId, count);
                    response.CollectItemDatas.Add(new ItemData(itemId, count));
                    response.UpdateItemDatas.Add(account.Data.ItemDatas.Find(x => x.Id == itemId));
                }
                data.Status = EPvpObjectStatus.None;
                data.FinishedTime = string.Empty;
                data.ProductInfo = ProductionInfo.Default;
                response.UpdateDatas.Add(data);
            }
            account.Player.Currency = account.Player.Currency + response.CollectCurrency;
            response.UpdateCurrency = account.Player.Currency;
            return Answer(response);
        }

        #endregion

        #region PvpMatchHandler

        /// <summary>
        /// Finds a defender: another account that is neither shielded nor just searched (it is then protected for
        /// PvpRankData.SearchedProtectedSeconds), else a plain one (a new map with one hero). After the tutorial a search
        /// needs a challenge left and costs the castle's SearchCost.
        /// </summary>
        private JsonObject SearchEnemy(JsonObject inJson)
        {
            RequestPvpSearchEnemy request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPvpSearchEnemy>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            if (account.Data.Tutorial.PvpTutorialFinished)
            {
                account.Data.PvpProfileData.CheckRecharge();
                if (account.Data.PvpProfileData.AllowChallengeNum <= 0)
                {
                    throw new ServerError(NetworkErrorCode.ERR_JOIN_BATTLE_FAILED, "PVP_OUT_OF_CHALLENGE_NUM_CONFIRM");
                }
                Spend(account.Player, CastleData(pvp.Data.MainCastleLevel).SearchCost);
            }

            List<Account> others = _server.Accounts.Values.Where(x => x != account && x.Data.PvpRankData.IsAllowMatch()).ToList();
            PvpMatchData match = new PvpMatchData { AttackerInfo = account.Player };
            if (others.Count > 0)
            {
                Account defender = others[_random.Next(others.Count)];
                PvpAccount defenderPvp = GetPvp(defender);
                PvpLevelTableData levelData = LevelData(defender.Player.Level);
                RankData(defender).SetSearchedEndTime(PvpRankData.SearchedProtectedSeconds);
                match.DefenderInfo = defender.Player;
                match.DefenderPvpData = defenderPvp.Data;
                match.DefenderRankData = defender.Data.PvpRankData;
                match.DefenderRoles = defender.Data.Roles.FindAll(x => defenderPvp.Data.MapData.AllObjects.GetPlacedRoles(levelData).Exists(y => y.Id == x.Type));
                pvp.MatchDefenderId = defender.Player._id;
            }
            else
            {
                PlayerPvpData map = new PlayerPvpData();
                map.Reset();
                map.MapData.AllObjects.PlaceRole(DummyRoleType, new PvpObjectPlace(3, 2));
                match.DummuyDefender = true;
                match.DefenderInfo = new PlayerInfo { _id = string.Empty, Name = DummyName, Level = 1, Icon = "0" };
                match.DefenderPvpData = map;
                match.DefenderRankData = new PvpRankData { Name = DummyName, Icon = "0" };
                match.DefenderRoles = new List<RoleInfo> { Account.NewRole(_server.Tables, DummyRoleType) };
                pvp.MatchDefenderId = null;
            }
            match.LootableInfo = Lootable(match.DefenderPvpData, match.DefenderInfo.Level);
            pvp.Match = Copy(match);
            return Answer(new ResponsePvpSearchEnemy { MatchData = pvp.Match, UpdateCurrency = account.Player.Currency });
        }

        // What a raid can take at most now: the castle's Reward, the lootable part of each production.
        private PvpLootableInfo Lootable(PlayerPvpData inMap, int inLevel)
        {
            DateTime now = DateTimeHelper.GetLocalTime();
            PvpLootableInfo info = new PvpLootableInfo { MainCastleCurrency = CastleData(inMap.MainCastleLevel).Reward };
            foreach (PvpObjectData container in inMap.MapData.GetElementContainers())
            {
                info.ElementCurrencys.Add(new Currency(container.ElementType, container.LootableCount(now)));
            }
            foreach (PvpObjectData container in inMap.MapData.GetSeedContainers())
            {
                int count = container.LootableCount(now);
                if (count > 0)
                {
                    info.ItemDatas.Add(new ItemData(SeedData(container.ProductInfo.SeedId).ProductItemId, count));
                }
            }
            return info;
        }

        /// <summary>
        /// Starts the searched match with the attacking team: it takes a challenge (after the tutorial) and drops the
        /// attacker's own shield.
        /// </summary>
        private JsonObject StartMatch(JsonObject inJson)
        {
            RequestPvpStartMatch request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPvpStartMatch>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            if (pvp.Match == null || request.AttackTeamRoles.Count == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_JOIN_BATTLE_FAILED, "PVP_NO_MATCH");
            }
            PvpProfile profile = account.Data.PvpProfileData;
            if (account.Data.Tutorial.PvpTutorialFinished)
            {
                profile.CheckRecharge();
                if (profile.AllowChallengeNum <= 0)
                {
                    throw new ServerError(NetworkErrorCode.ERR_JOIN_BATTLE_FAILED, "PVP_OUT_OF_CHALLENGE_NUM_CONFIRM");
                }
                profile.AllowChallengeNum--;
            }
            pvp.Match.AttackTeamInfo = account.Data.Roles.FindAll(x => request.AttackTeamRoles.Contains(x.Type));
            PvpRankData rank = RankData(account);
            rank.ShieldEndTime = string.Empty;
            return Answer(new ResponsePvpStartMatch { Profile = profile, RankData = rank });
        }

        /// <summary>
        /// Ends the match: scores change by PvpScoreRuleTableData; the attacker loots the castle's Reward and the containers'
        /// lootable parts, each by the damage done to it (all of it when destroyed); a real defender loses what was taken from
        /// its productions; each side gets a record.
        /// </summary>
        private JsonObject EndMatch(JsonObject inJson)
        {
            RequestPvpEndMatch request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPvpEndMatch>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpAccount pvp = GetPvp(account);
            PvpMatchData match = pvp.Match;
            if (match == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_INVALID_BATTLE, "PVP_NO_MATCH");
            }
            pvp.Match = null;
            Account defender = pvp.MatchDefenderId != null ? _server.GetAccount(pvp.MatchDefenderId) : null;
            PlayerPvpData defenderMap = defender != null ? GetPvp(defender).Data : match.DefenderPvpData;
            PvpRankData attackerRank = RankData(account);
            PvpRankData defenderRank = defender != null ? defender.Data.PvpRankData : match.DefenderRankData;
            PvpMatchResultData result = request.ResultData;

            ResponsePvpEndMatch response = new ResponsePvpEndMatch { OldRank = RankTier(attackerRank.Score).Id, ResultData = result };
            if (result.AttackerWin)
            {
                PvpScoreRuleTableData rule = ScoreRule(attackerRank.Score, defenderRank.Score);
                result.AttackScoreChange = rule.WinnerScore;
                result.DefenderScoreChange = -rule.LoserScore;
                attackerRank.WinCount++;
                defenderRank.LoseCount++;
            }
            else
            {
                PvpScoreRuleTableData rule = ScoreRule(defenderRank.Score, attackerRank.Score);
                result.AttackScoreChange = -rule.LoserScore;
                result.DefenderScoreChange = rule.WinnerScore;
                attackerRank.LoseCount++;
                defenderRank.WinCount++;
            }
            attackerRank.Score = Math.Max(0, attackerRank.Score + result.AttackScoreChange);
            if (defender != null)
            {
                defenderRank.Score = Math.Max(0, defenderRank.Score + result.DefenderScoreChange);
                RankData(defender).SetLastDefenseTime(DateTimeHelper.GetLocalTime());
            }
            attackerRank.SetLastAttckTime(DateTimeHelper.GetLocalTime());
            response.NewRank = RankTier(attackerRank.Score).Id;

            // loot, by the damage done
            DateTime now = DateTimeHelper.GetLocalTime();
            Currency loot = CastleData(defenderMap.MainCastleLevel).Reward;
            loot.Rate(result.DestroyedResults.Contains(defenderMap.MapData.MainCastleData.Index) ? 1f : Math.Min(1f, Math.Max(0f, result.MainCastleResult.DamgeRate)));
            foreach (PvpRobbedResult robbed in result.ContainerMatchResults)
            {
                PvpObjectData container = defenderMap.MapData.AllObjects.GetExistObject(robbed.Index);
                if (container == null || container.Type != EPvpObjectType.ElementContainer && container.Type != EPvpObjectType.SeedContainer)
                {
                    continue;
                }
                float rate = result.DestroyedResults.Contains(robbed.Index) ? 1f : Math.Min(1f, Math.Max(0f, robbed.DamgeRate));
                robbed.RobbedCount = (int)(container.LootableCount(now) * rate);
                if (robbed.RobbedCount <= 0)
                {
                    continue;
                }
                container.ProductInfo.AddRobbedCount(robbed.RobbedCount);
                if (container.Type == EPvpObjectType.ElementContainer)
                {
                    loot += new Currency(container.ElementType, robbed.RobbedCount);
                }
                else
                {
                    string itemId = SeedData(container.ProductInfo.SeedId).ProductItemId;
                    account.Give(_server.Tables, MailSystem.EMailAttachmentType.Item, itemId, robbed.RobbedCount);
                    result.LootItems.Add(new ItemData(itemId, robbed.RobbedCount));
                    response.UpdateItemDatas.Add(account.Data.ItemDatas.Find(x => x.Id == itemId));
                }
            }
            result.LootCurrency = loot;
            account.Player.Currency = account.Player.Currency + loot;
            result.AttackerRankData = attackerRank;
            result.DefenderRankData = defenderRank;
            response.UpdateCurrency = account.Player.Currency;

            AddRecord(pvp.AttackBox, match, result);
            if (defender != null)
            {
                AddRecord(GetPvp(defender).DefenseBox, match, result);
            }
            return Answer(response);
        }

        private static void AddRecord(PvpRecordBox inBox, PvpMatchData inMatch, PvpMatchResultData inResult)
        {
            inBox.LastId++;
            inBox.Records.Add(Copy(new PvpMatchRecord
            {
                Id = inBox.LastId,
                MatchData = inMatch,
                ResultData = inResult,
                RecordTime = DateTimeHelper.GetLocalTime().ToString("yyyy/MM/dd HH:mm:ss"),
            }));
        }

        private JsonObject ShieldBreak(JsonObject inJson)
        {
            RequestPvpShieldBreak request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPvpShieldBreak>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpRankData rank = RankData(account);
            rank.ShieldEndTime = string.Empty;
            return Answer(new ResponsePvpShieldBreak { RankData = rank });
        }

        /// <summary>
        /// Refills the day's challenges for the PvpRechargeTableData cost of the refills bought today; none past the table.
        /// </summary>
        private JsonObject RechargeChallengeNum(JsonObject inJson)
        {
            RequestPvpRechargeChallengeNum request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPvpRechargeChallengeNum>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpProfile profile = account.Data.PvpProfileData;
            profile.CheckRecharge();
            PvpRechargeTableData recharge;
            if (!_server.Tables.Get<PvpRechargeTableData>("PvpRechargeTableData", PvpRechargeTableData.GetKey).DataMaps.TryGetValue(profile.RechargedTimes.ToString(), out recharge))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "SHOP_BUY_RUN_OUT");
            }
            Spend(account.Player, recharge.Cost);
            profile.ForceRecharge();
            return Answer(new ResponsePvpRechargeChallengeNum { Profile = profile, UpdateCurrency = account.Player.Currency });
        }

        #endregion

        #region PvpRankHandler, PvpRecordHandler

        // All accounts by score, best first (at most 100).
        private JsonObject RankDataSync(JsonObject inJson)
        {
            Pvp.RequestRankDataSync request = JsonSerializer.s_JsonSerializer.Deserialize<Pvp.RequestRankDataSync>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PvpRankingDatas rankings = new PvpRankingDatas
            {
                PlayerRankData = RankData(account),
                LastUpdateTimeString = DateTimeHelper.GetCurrentDateTime(),
                Rankings = _server.Accounts.Values.Select(RankData).OrderBy(x => x.Ranking).Take(100).ToList(),
            };
            return Answer(new ResponseRankDataSync { IsUpdated = true, Rankings = rankings });
        }

        private JsonObject RecordBoxSync(JsonObject inJson)
        {
            Pvp.RequestRecordBoxSync request = JsonSerializer.s_JsonSerializer.Deserialize<Pvp.RequestRecordBoxSync>(inJson);
            PvpAccount pvp = GetPvp(_server.GetAccount(request.PlayerId));
            return Answer(new ResponseRecordBoxSync { AttackBox = pvp.AttackBox, DefenseBox = pvp.DefenseBox });
        }

        #endregion
    }
}
