// Part of the game-server stand-in: the debug routes of the game's IMGUI test menu (DebugGuiMenuTestGame): add an item,
// add currency, set the player's level.
using Item;
using MailSystem;
using Player;
using SimpleJson;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class DebugHandler
    {
        private readonly Server _server;

        public DebugHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["ItemHandler.TestAddItem"] = TestAddItem;
            inServer.Routes["PlayerHandler.RequestTestAddCurrency"] = RequestTestAddCurrency;
            inServer.Routes["PlayerHandler.RequestTestPlayerLevel"] = RequestTestPlayerLevel;
        }

        /// <summary>
        /// Adds Count of an item of ItemTableData; answers the item with its new count.
        /// </summary>
        private JsonObject TestAddItem(JsonObject inJson)
        {
            RequestTestAddItem request = JsonSerializer.s_JsonSerializer.Deserialize<RequestTestAddItem>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            if (request.ItemId == null || !_server.Tables.Get<ItemTableData>("ItemTableData", ItemTableData.GetKey).DataMaps.ContainsKey(request.ItemId))
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "ITEM_NOT_EXISTS");
            }
            account.Give(_server.Tables, EMailAttachmentType.Item, request.ItemId, request.Count);
            ItemData item = account.Data.ItemDatas.Find(x => x.Id == request.ItemId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseTestAddItem { ModifiedItemData = new ItemData(item.Id, item.Count) });
        }

        /// <summary>
        /// Adds Count to each currency (the five elements, coin and cash); answers the new currency.
        /// </summary>
        private JsonObject RequestTestAddCurrency(JsonObject inJson)
        {
            RequestTestAddCurrency request = JsonSerializer.s_JsonSerializer.Deserialize<RequestTestAddCurrency>(inJson);
            PlayerInfo player = _server.GetAccount(request.PlayerId).Player;
            Currency added = new Currency(request.Count, request.Count, request.Count, request.Count, request.Count, request.Count, request.Count);
            player.Currency = player.Currency + added;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseTestAddCurrency { UpdateCurrency = player.Currency });
        }

        /// <summary>
        /// Sets the player's level, one of PlayerTableData's; answers it.
        /// </summary>
        private JsonObject RequestTestPlayerLevel(JsonObject inJson)
        {
            RequestTestPlayerLevel request = JsonSerializer.s_JsonSerializer.Deserialize<RequestTestPlayerLevel>(inJson);
            PlayerInfo player = _server.GetAccount(request.PlayerId).Player;
            if (!_server.Tables.Get<PlayerTableData>("PlayerTableData", PlayerTableData.GetKey).DataMaps.ContainsKey(request.Level.ToString()))
            {
                throw new ServerError(NetworkErrorCode.ERR_UPDATE_USER_FAILED, "PLAYER_LEVEL_NOT_EXISTS");
            }
            player.Level = request.Level;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseTestPlayerLevel { Level = player.Level });
        }
    }
}
