// Part of the game-server stand-in: the "SummonHandler.*" route (a summon drawn from the server's summon pool).
using System;
using System.Collections.Generic;
using System.IO;
using Item;
using MailSystem;
using Player;
using Quest;
using Role;
using SimpleJson;
using Summon;
using SyreVik;
using SyreVik.Network;
using SyreVik.Util;
using TableData;

namespace GameServer
{
    public class SummonHandler
    {
        private const int TenDraws = 10;

        private readonly Server _server;
        private readonly Random _random = new Random();

        public SummonHandler(Server inServer)
        {
            _server = inServer;
            // the summon profiles of the accounts read their costs and free rules from this table
            SummonMainTableData.InitByFile(Path.Combine(UnityEngine.Resources.RootPath, "TableData"));
            inServer.Routes["SummonHandler.SummonItem"] = SummonItem;
        }

        /// <summary>
        /// Pays the summon (free by the profile's rules, else its cost; the tutorial's summon too, a free one), then draws from
        /// the pool of that summon type (GameServerData/SummonPool.csv, ten draws for DiamondTen): a role not yet owned joins
        /// the account, an owned one gives its fragments (RoleRarityTableData.Repeat), an item is added; and one additional item.
        /// The first draw is the one the game shows. The quest events it makes are counted (Summon, HeroGetNew, HeroCount).
        /// </summary>
        private JsonObject SummonItem(JsonObject inJson)
        {
            RequestSummonItem request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSummonItem>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            PlayerInfo player = account.Player;
            SummonProfile profile = account.Data.SummonProfiles.GetSummonProfile((ESummonType)request.SummonTypeId);

            profile.FreeCountCheck();
            if (profile.IsFreeNow)
            {
                profile.UseFreeSummon();
                profile.LastFreeTime = DateTimeHelper.GetCurrentDateTime();
            }
            else if (player.Currency < profile.SummonData.Cost)
            {
                throw new ServerError(NetworkErrorCode.ERR_NORMAL_GACHA_FAILED, "NO_CURRENCY");
            }
            else
            {
                player.Currency = player.Currency - profile.SummonData.Cost;
            }

            ResponseSummonItem response = new ResponseSummonItem();
            List<string> changedItems = new List<string>();
            List<SummonPoolRow> pool = _server.Tables.GetOwn<SummonPoolRow>("SummonPool", SummonPoolRow.GetKey).Datas;
            List<SummonPoolRow> draws = pool.FindAll(x => x.SummonTypeId == request.SummonTypeId && x.Part == SummonPoolRow.PartDraw);
            int drawCount = profile.SummonType == ESummonType.DiamondTen ? TenDraws : 1;
            for (int i = 0; i < drawCount; i++)
            {
                SummonPoolRow row = Pick(draws);
                if (row.Type == EMailAttachmentType.Role)
                {
                    RoleInfo role = account.Data.Roles.Find(x => x.Type == row.Value);
                    bool toFragment = role != null;
                    if (toFragment)
                    {
                        RoleTableData roleTable = _server.Tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).DataMaps[row.Value];
                        RoleRarityTableData rarity = _server.Tables.Get<RoleRarityTableData>("RoleRarityTableData", RoleRarityTableData.GetKey).DataMaps[roleTable.SummonRarity + "_" + roleTable.Element];
                        AddItem(account, roleTable.FragmentId, rarity.Repeat, changedItems);
                    }
                    else
                    {
                        role = Account.NewRole(_server.Tables, row.Value);
                        account.Data.Roles.Add(role);
                        response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.HeroGetNew, row.Value, 1));
                        response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.HeroCount, string.Empty, account.Data.Roles.Count));
                    }
                    if (i == 0)
                    {
                        response.SummonRole = true;
                        response.ToFragment = toFragment;
                    }
                    response.AddedRoleInfos.Add(role);
                }
                else
                {
                    AddItem(account, row.Value, row.Count, changedItems);
                    response.AddItemDatas.Add(new ItemData(row.Value, row.Count));
                }
            }

            SummonPoolRow additional = Pick(pool.FindAll(x => x.SummonTypeId == request.SummonTypeId && x.Part == SummonPoolRow.PartAdditional));
            AddItem(account, additional.Value, additional.Count, changedItems);
            response.AdditionalItem = new ItemData(additional.Value, additional.Count);

            foreach (string id in changedItems)
            {
                response.UpdateItemDatas.Add(new ItemData(id, account.Data.ItemDatas.Find(x => x.Id == id).Count));
            }
            response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(_server.Tables, account, EQuestEvent.Summon, request.SummonTypeId.ToString(), drawCount));
            response.UpdateCurrency = player.Currency;
            response.Profile = profile;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // An element item (451-455) is currency; any other goes to the account's items.
        private void AddItem(Account inAccount, string inItemId, int inCount, List<string> outChangedItems)
        {
            if (ItemTableData.IsElementItemId(inItemId))
            {
                Currency currency = inAccount.Player.Currency;
                currency.AddValue(inItemId, inCount);
                inAccount.Player.Currency = currency;
                return;
            }
            inAccount.Give(_server.Tables, EMailAttachmentType.Item, inItemId, inCount);
            if (!outChangedItems.Contains(inItemId))
            {
                outChangedItems.Add(inItemId);
            }
        }

        // One row, by Weight.
        private SummonPoolRow Pick(List<SummonPoolRow> inRows)
        {
            int total = 0;
            inRows.ForEach(x => total += x.Weight);
            int roll = _random.Next(total);
            foreach (SummonPoolRow row in inRows)
            {
                roll -= row.Weight;
                if (roll < 0)
                {
                    return row;
                }
            }
            return inRows[inRows.Count - 1];
        }
    }

    /// <summary>
    /// A row of GameServerData/SummonPool.csv: for a summon type (SummonTypeId), a possible draw (Part "Draw") or additional
    /// item (Part "Additional"): a role (Type Role, Value the role type) or an item (Type Item, Value the item id, Count),
    /// chosen by Weight among the rows of its part.
    /// </summary>
    public class SummonPoolRow
    {
        public const string PartDraw = "Draw";
        public const string PartAdditional = "Additional";

        public int SummonTypeId;
        public string Part = string.Empty;
        public EMailAttachmentType Type;
        public string Value = string.Empty;
        public int Count;
        public int Weight;

        public static string GetKey(SummonPoolRow inRow)
        {
            return inRow.SummonTypeId + "_" + inRow.Part + "_" + inRow.Type + "_" + inRow.Value + "_" + inRow.Count;
        }
    }
}
