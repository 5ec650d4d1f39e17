// Part of the game-server stand-in: the "ItemHandler.*" routes (compose, enhance equipment, use an item on a role).
using System;
using System.Collections.Generic;
using System.Linq;
using Item;
using Player;
using Role;
using SimpleJson;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class ItemHandler
    {
        private readonly Server _server;

        public ItemHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["ItemHandler.ComposeItem"] = ComposeItem;
            inServer.Routes["ItemHandler.EnhanceItem"] = EnhanceItem;
            inServer.Routes["ItemHandler.UseItem"] = UseItem;
        }

        private Dictionary<string, ItemTableData> Items
        {
            get { return _server.Tables.Get<ItemTableData>("ItemTableData", ItemTableData.GetKey).DataMaps; }
        }

        /// <summary>
        /// What composing that item takes, by part id: a single part ComposeNum of it, several parts one each (an id listed twice takes two).
        /// </summary>
        public static Dictionary<string, int> ComposeNeeds(ItemTableData inItem, Dictionary<string, ItemTableData> inItems)
        {
            List<string> parts = inItem.Type == EItemType.RoleFragment ? new List<string>()
                : inItem.ComposeParts.Split(';').Select(x => x.Trim()).Where(inItems.ContainsKey).ToList();
            if (parts.Count == 1)
            {
                return new Dictionary<string, int> { { parts[0], inItems[parts[0]].ComposeNum } };
            }
            return parts.GroupBy(x => x).ToDictionary(x => x.Key, x => x.Count());
        }

        /// <summary>
        /// Adds exp to an equipped item: each level takes the exp of its quality's LevelExpString entry; it stops at the last level.
        /// </summary>
        public static void AddExp(ItemEquipped inEquipped, ItemEnhanceTableData inEnhance, int inExp)
        {
            List<int> levelExps = inEnhance.LevelExpString.Split(';').Select(int.Parse).ToList();
            inEquipped.Exp += inExp;
            while (inEquipped.Level < levelExps.Count && inEquipped.Exp >= levelExps[inEquipped.Level])
            {
                inEquipped.Exp -= levelExps[inEquipped.Level];
                inEquipped.Level++;
            }
            if (inEquipped.Level >= levelExps.Count)
            {
                inEquipped.Exp = 0;
            }
        }

        // Takes the parts and the cost, gives one of the item.
        private JsonObject ComposeItem(JsonObject inJson)
        {
            RequestComposeItem request = JsonSerializer.s_JsonSerializer.Deserialize<RequestComposeItem>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ItemTableData item = Items[request.ItemId];
            Dictionary<string, int> needs = ComposeNeeds(item, Items);
            if (needs.Count == 0 || needs.Any(x => Count(account, x.Key) < x.Value))
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            Pay(account, item.ComposeCost);

            ResponseComposeItem response = new ResponseComposeItem();
            foreach (KeyValuePair<string, int> need in needs)
            {
                response.ModifyItemList.Add(AddItem(account, need.Key, -need.Value));
            }
            response.ModifyItemList.Add(AddItem(account, item.Id, 1));
            response.UpdateCurrency = account.Player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // Feeds the materials to the item equipped at that slot: their Value as exp, at the cost per exp of the item's quality.
        private JsonObject EnhanceItem(JsonObject inJson)
        {
            RequestEnhanceItem request = JsonSerializer.s_JsonSerializer.Deserialize<RequestEnhanceItem>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            RoleInfo role = account.Data.Roles.Find(x => x.Type == request.RoleType);
            ItemEquipped equipped = role == null ? null : role.GetEquippedAtSlot(request.EquipSlot);
            if (equipped == null || request.MaterialList == null || request.MaterialList.Count == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            int exp = 0;
            foreach (ItemData material in request.MaterialList)
            {
                if (material.Count <= 0 || Count(account, material.Id) < material.Count)
                {
                    throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "NOT_ENOUGH_MATERIAL");
                }
                exp += Items[material.Id].Value * material.Count;
            }
            ItemEnhanceTableData enhance = _server.Tables.Get<ItemEnhanceTableData>("ItemEnhanceTableData", ItemEnhanceTableData.GetKey)
                .DataMaps[Items[equipped.ItemId].Qualty.ToString()];
            Pay(account, enhance.CostPerExp * exp);

            ResponseEnhanceItem response = new ResponseEnhanceItem { RoleType = role.Type, EquipSlot = request.EquipSlot, UpdateItemDatas = new List<ItemData>() };
            foreach (ItemData material in request.MaterialList)
            {
                response.UpdateItemDatas.Add(AddItem(account, material.Id, -material.Count));
            }
            AddExp(equipped, enhance, exp);
            response.UpdateEquipped = new ItemEquipped { ItemId = equipped.ItemId, SlotId = equipped.SlotId, Level = equipped.Level, Exp = equipped.Exp };
            response.UpdateCurrency = account.Player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // A hero exp potion: its Value goes to the role's exp (the role levels up on its own request).
        private JsonObject UseItem(JsonObject inJson)
        {
            Account account = _server.GetAccount(inJson["PlayerId"] as string);
            string itemId = inJson["ItemId"] as string;
            RoleInfo role = account.Data.Roles.Find(x => x.Type == inJson["RoleType"] as string);
            ItemTableData item = Items[itemId];
            if (role == null || item.Type != EItemType.RoleExpPotion || Count(account, itemId) <= 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "NOT_ENOUGH_MATERIAL");
            }
            ItemData left = AddItem(account, itemId, -1);
            role.Exp += item.Value;

            JsonObject response = new JsonObject();
            response["RoleType"] = role.Type;
            response["Level"] = role.Level;
            response["Exp"] = role.Exp;
            response["ItemId"] = left.Id;
            response["ItemCount"] = left.Count;
            return response;
        }

        private static int Count(Account inAccount, string inItemId)
        {
            ItemData item = inAccount.Data.ItemDatas.Find(x => x.Id == inItemId);
            return item == null ? 0 : item.Count;
        }

        // Changes the count of an item the account holds; answers the item with its new count.
        private static ItemData AddItem(Account inAccount, string inItemId, int inCount)
        {
            ItemData item = inAccount.Data.ItemDatas.Find(x => x.Id == inItemId);
            if (item == null)
            {
                item = new ItemData(inItemId, 0);
                inAccount.Data.ItemDatas.Add(item);
            }
            item.Count += inCount;
            return new ItemData(item.Id, item.Count);
        }

        private static void Pay(Account inAccount, Currency inCost)
        {
            PlayerInfo player = inAccount.Player;
            if (player.Currency < inCost)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "NO_CURRENCY");
            }
            player.Currency = player.Currency - inCost;
        }
    }
}
