/*
 * Keeps the player's item inventory and runs the item and shop requests that change it. The
 * inventory lives on the account data, which is fetched from PlayerManager on first use and then
 * cached. The list methods filter that inventory by item type and require a positive count. The
 * request methods share one shape. They check local conditions such as item count, role level or
 * currency, and may show a message box or confirmation. They then serialize a request and send it
 * through WWWManager under a handler name. In the reply, an error reports failure to the caller.
 * Otherwise the response's currency, item counts, shop info, role stats and quest progress are
 * written back before the caller's callback runs. Several also send a HeroUpdate prompt so UI
 * listeners can refresh.
 */
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Util;
using System;
using System.Collections.Generic;


namespace Item
{
    /// <summary>
    /// Derives from GameFramework, so other code gets it through
    /// GameManager.GetFramework&lt;ItemManager&gt;(), as the response handlers below do.
    /// </summary>
    public class ItemManager : GameFramework
    {
        /// <summary>
        /// Null until AccountData is first read, when the getter fills it from PlayerManager. This
        /// class never assigns it again, so later reads keep returning that same object.
        /// </summary>
        Player.AccountData _accountData;

        //////////////////  Profiles  //////////////////
        // 帳號資訊
        public Player.AccountData AccountData
            => _accountData ?? (_accountData = GameManager.GetFramework<Player.PlayerManager>().AccountData);
        // 道具資訊
        public List<ItemData> ItemDatas => AccountData.ItemDatas;

        //////////////////  Methods  //////////////////

        // 取得道具資料(by id)
        public ItemData GetItemData(string inId)
            => AccountData.GetItemData(inId);
        // 取得道具數量(by id)
        public int GetItemCount(string inId)
            => AccountData.GetItemCount(inId);
        // 設定道具數量(by id)
        public void SetItemCount(string inId, int inCount)
        {
            // Overwrites the count rather than adding to it. The id must resolve to an entry
            // through AccountData.GetItemData, because the result is dereferenced without a null
            // check.
            var itemData = GetItemData(inId);
            itemData.Count = inCount;
        }
        // 更新道具資料
        public void UpdateItemDatas(List<ItemData> inDatas)
        {
            // Each entry's count replaces the local count for its id, and null entries are
            // skipped. The list itself must not be null for the foreach. The HeroUpdate prompt
            // below is sent once after the loop, even when the list is empty.
            foreach (var data in inDatas)
            {
                if (data == null)
                    continue;

                // Absolute assignment: a local count of 5 and a server count of 3 leave 3, not 8.
                SetItemCount(data.Id, data.Count);
            }

            // 通知UI更新
            Prompt.PromptDispatcher.Send(Prompt.EPromptType.HeroUpdate, null);
        }
        // 增加道具數量(by id)
        public void AddItemCount(string inId, int inAddCount)
        {
            // Adds a signed delta: 5 plus -2 leaves 3. No lower bound is applied here, so the
            // result depends entirely on the caller's value.
            var itemData = GetItemData(inId);
            itemData.Count += inAddCount;
        }
        // 更新所有貨幣類道具數量
        public void RenewAllCurrencyItem()
        {
            var currencyIds = ItemTableData.ElementItemIds;
            foreach (var id in currencyIds)
            {
                var data = GetItemData(id);
            }
        }
        // 取得指定類型的道具力表
        public List<ItemData> GetItemDatas(EItemType inItemType)
        {
            // The type filtering itself is done by AccountData.GetItemDatas.
            return AccountData.GetItemDatas(inItemType);
        }
        // 取得包含所有類型(可顯示的)的道具列表
        public List<ItemData> GetItemDatasAllType()
        {
            // Zero-count entries are hidden. The eight accepted types are the backpack set below
            // plus RoleFragment.
            return AccountData.ItemDatas.FindAll(
                x => x.Count > 0
                && (
                    x.ItemTableData.Type == EItemType.Equipment
                    || x.ItemTableData.Type == EItemType.EquipmentFragment
                    || x.ItemTableData.Type == EItemType.ScrollFragment
                    || x.ItemTableData.Type == EItemType.Scroll
                    || x.ItemTableData.Type == EItemType.RoleFragment
                    || x.ItemTableData.Type == EItemType.RoleExpPotion
                    || x.ItemTableData.Type == EItemType.ItemExpMatrial
                    || x.ItemTableData.Type == EItemType.Seed
                )
            );
        }
        // 取得指定道具欄位列表
        public List<ItemData> GetItemDatasByPage(EItemPanelPage inPage)
        {
            // Every page keeps only entries with Count > 0. The Fragment page merges
            // EquipmentFragment with ScrollFragment, and the Consumables page merges RoleExpPotion
            // with ItemExpMatrial.
            switch (inPage)
            {
            case EItemPanelPage.Equipment:
                return AccountData.ItemDatas.FindAll(x => x.ItemTableData.Type == EItemType.Equipment && x.Count > 0);
            case EItemPanelPage.Fragment:
                return AccountData.ItemDatas.FindAll(x =>
                    (x.ItemTableData.Type == EItemType.EquipmentFragment || x.ItemTableData.Type == EItemType.ScrollFragment) && x.Count > 0);
            case EItemPanelPage.Scroll:
                return AccountData.ItemDatas.FindAll(x => x.ItemTableData.Type == EItemType.Scroll && x.Count > 0);
            case EItemPanelPage.Soulstone:
                return AccountData.ItemDatas.FindAll(x => x.ItemTableData.Type == EItemType.RoleFragment && x.Count > 0);
            case EItemPanelPage.Seed:
                return AccountData.ItemDatas.FindAll(x => x.ItemTableData.Type == EItemType.Seed && x.Count > 0);
            case EItemPanelPage.Consumables:
                return AccountData.ItemDatas.FindAll(x =>
                    (x.ItemTableData.Type == EItemType.RoleExpPotion || x.ItemTableData.Type == EItemType.ItemExpMatrial) && x.Count > 0);
            }
            // A page value with no case above gets a fresh empty list rather than null, so callers
            // can iterate the result without a null check.
            return new List<ItemData>();
        }
        // 取得所有背包材料
        public List<ItemData> GetItemDatasBackpackType()
        {
            // Same filter as GetItemDatasAllType but without RoleFragment, giving seven types.
            return AccountData.ItemDatas.FindAll(
                x => (
                     x.ItemTableData.Type == EItemType.Equipment
                     || x.ItemTableData.Type == EItemType.EquipmentFragment
                     || x.ItemTableData.Type == EItemType.Scroll
                     || x.ItemTableData.Type == EItemType.ScrollFragment
                     || x.ItemTableData.Type == EItemType.RoleExpPotion
                     || x.ItemTableData.Type == EItemType.ItemExpMatrial
                     || x.ItemTableData.Type == EItemType.Seed
                 )
                && x.Count > 0
            );
        }
        // 取得所有可用來強化英雄裝備的消耗道具
        public List<ItemData> GetItemDatasEnhanceMaterial()
        {
            // Six types: the backpack set minus RoleExpPotion. Entries with no remaining count are
            // excluded.
            return AccountData.ItemDatas.FindAll(
                x => (
                    x.ItemTableData.Type == EItemType.Equipment
                    || x.ItemTableData.Type == EItemType.EquipmentFragment
                    || x.ItemTableData.Type == EItemType.ItemExpMatrial
                    || x.ItemTableData.Type == EItemType.Scroll
                    || x.ItemTableData.Type == EItemType.ScrollFragment
                    || x.ItemTableData.Type == EItemType.Seed
                )
                && x.Count > 0
            );
        }
        // 取得是否已有足夠的合成材料
        public bool IsComposeEnough(string inItemId, bool inRecursive = false)
        {
            // Passes the whole inventory to ItemComposeHelper; inRecursive is forwarded unchanged
            // and defaults to false.
            var itemDatas = AccountData.ItemDatas;
            return ItemComposeHelper.IsComposeEnough(inItemId, itemDatas, inRecursive);
        }
        // 取得是否已有足夠的合成材料
        public bool IsComposeEnough(ItemTableData inTableData, bool inRecursive = false)
        {
            // Same as the id overload, but starts from an already resolved table entry.
            var itemDatas = AccountData.ItemDatas;
            return ItemComposeHelper.IsComposeEnough(inTableData, itemDatas, inRecursive);
        }
        // 取得合成部分資料
        public List<ItemComposeAmount> GetComposePartAmounts(ItemTableData inTableData)
        {
            // The inventory is supplied so the helper can pair each compose part with what the
            // player currently holds.
            var itemDatas = AccountData.ItemDatas;
            return ItemComposeHelper.GetComposePartAmounts(inTableData, itemDatas);
        }


        //////////////////  UI Methods  //////////////////


        // 測試用，injection item
        public void TestAddItem(string inItemId, int inCount, Action<bool, ResponseTestAddItem> inCallback = null)
        {
            // Test-only injection: nothing is checked locally, and the server decides what is
            // added.
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();

            // 建請求
            var reqObject = new RequestTestAddItem()
            {
                PlayerId = playerManager.AccountData.Player._id,
                ItemId = inItemId,
                Count = inCount
            };
            // The request is serialized before the log line, and the log uses the same request
            // fields that are sent.
            var docReq = JsonSerializer.s_JsonSerializer.SerializeToJson(reqObject);
            UnityEngine.Debug.Log("Request ItemHandler.TestAddItem\n" +
                                    "PlayerId:" + reqObject.PlayerId + "\n" +
                                    "ItemId:" + reqObject.ItemId + "\n" +
                                    "Count:" + inCount);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // inCallback is optional here, so every call to it is guarded.
            wwwManager.Request("ItemHandler.TestAddItem", docReq, (inError, inResult) =>
            {
                // 檢查連線
                if (inError != null)
                {
                    // A connection error leaves local counts untouched, and the caller receives
                    // false with a null response.
                    UnityEngine.Debug.Log(inError.Message);
                    if (inCallback != null) inCallback(false, null);
                    return;
                }

                // Deserialize
                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseTestAddItem>(inResult);

                // Update item count
                var itemManager = GameManager.GetFramework<ItemManager>();
                // The server's count replaces the local one. The caller's callback then runs
                // before the HeroUpdate prompt, so both see the new count.
                itemManager.SetItemCount(response.ModifiedItemData.Id, response.ModifiedItemData.Count);

                // Callback
                if (inCallback != null)
                {
                    inCallback(true, response);
                }

                // 通知UI更新貨幣
                Prompt.PromptDispatcher.Send(Prompt.EPromptType.HeroUpdate, null);
            });
        }
        // 強化裝備
        public void EnhanceItem(Role.RoleInfo inRole, int inEquipSlot, List<ItemData> inMaterialList, Currency inCost, System.Action<bool, ResponseEnhanceItem> inCallback)
        {
            // Three checks run in order: currency, non-empty materials, then max level. A failing
            // check returns without calling inCallback, so the caller gets no result at all in
            // those cases.
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();

            // 檢查條件，確認可進行強化
            if (playerManager.PlayerInfo.Currency < inCost)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("NO_CURRENCY"), null);
                return;
            }
            // An empty material list only logs a warning; no message box is shown.
            if (inMaterialList.Count == 0)
            {
                UnityEngine.Debug.LogWarning("Request EnhanceItem canceled, MaterialList.Count is 0.");
                return;
            }
            // Reads the item equipped in the given slot so a maxed item is rejected before any
            // request is sent.
            var equipped = inRole.GetEquippedAtSlot(inEquipSlot);
            if (equipped.ReachMaxLevel)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("ITEM_ENHANCE_PANEL_REACH_MAX_LEVEL"), null);
                return;
            }

            // 建請求
            var reqObject = new RequestEnhanceItem()
            {
                PlayerId = playerManager.PlayerInfo._id,
                RoleType = inRole.Type,
                EquipSlot = inEquipSlot,
                MaterialList = inMaterialList
            };
            // The material list is sent exactly as the caller passed it.
            var docReq = JsonSerializer.s_JsonSerializer.SerializeToJson(reqObject);
            UnityEngine.Debug.Log("Request ItemHandler.Enhance\n" +
                                    "PlayerId:" + reqObject.PlayerId + "\n" +
                                    "RoleType:" + inRole.Type + "\n" +
                                    "Slot:" + inEquipSlot);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // In this reply inCallback is called without a null check, so callers must pass one.
            wwwManager.Request("ItemHandler.EnhanceItem", docReq, (inError, inResult) =>
            {
                // 檢查連線
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    inCallback(false, null);
                    return;
                }

                // Deserialize
                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseEnhanceItem>(inResult);

                // Update貨幣
                playerManager.CurrencyUpdate(response.UpdateCurrency);

                // Update item
                var itemManager = GameManager.GetFramework<ItemManager>();
                // UpdateItemDatas overwrites the material counts and sends its own HeroUpdate
                // prompt. That happens before the equipped item's level and exp below are written.
                itemManager.UpdateItemDatas(response.UpdateItemDatas);

                // Update equipped item
                var role = playerManager.AccountData.Roles.Find(x => x.Type == response.RoleType);
                // The role is looked up by the response's RoleType. If it is missing, the
                // equipment update is skipped, but quests and the callback still run.
                if (role != null)
                {
                    // Only Level and Exp are copied from the server; the slot's item is left as it
                    // was.
                    var updateEquipped = role.GetEquippedAtSlot(response.UpdateEquipped.SlotId);
                    updateEquipped.Level = response.UpdateEquipped.Level;
                    updateEquipped.Exp = response.UpdateEquipped.Exp;
                }

                // Update quest
                var questManager = GameManager.GetFramework<Quest.QuestManager>();
                // Quest progress is applied last so the caller's callback sees it too.
                questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                // Callback
                inCallback(true, response);
            });
        }
        // 合成道具
        public void ComposeItem(string inItemId, Action<bool, ResponseComposeItem> inCallback)
        {
            // The table entry supplies ComposeCost and LocalName for the currency check and the
            // confirmation text.
            var itemDataTable = ItemTableData.GetTableData(inItemId);

            // 材料是否充足(確認是否能合成)
            if (ItemComposeHelper.IsComposeEnough(inItemId, AccountData.ItemDatas, false) == false)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("NOT_ENOUGH_MATERIAL"), () => { });
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // 貨幣是否充足
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // Compares the account's currency with the item's ComposeCost; the request is sent
            // only if both this check and the material check pass.
            if (playerManager.AccountData.Player.Currency < itemDataTable.ComposeCost)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("NO_CURRENCY"), () => { });
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // 彈出確認訊息，確認請求
            var message = string.Format(SyreVik.Localization.WelviraLocalization.Localize("CONFIRM_COMPOSE_ITEM_COST"), itemDataTable.LocalName);
            // Gets a box from MessageBox.Cache for the confirmation with the cost attached. If the
            // player cancels, the lambda returns and inCallback is never invoked.
            var messageBox = MessageBox.Cache.Generator();
            messageBox.ShowConfirmMessage(string.Empty, message, itemDataTable.ComposeCost, (isOk) =>
            {
                // 沒有按下確認，則中斷
                if (isOk == false)
                    return;

                // 建請求
                var reqObject = new RequestComposeItem()
                {
                    PlayerId = playerManager.AccountData.Player._id,
                    ItemId = inItemId
                };
                // The request is built only after confirmation, so cancelling sends nothing.
                var docReq = JsonSerializer.s_JsonSerializer.SerializeToJson(reqObject);
                UnityEngine.Debug.Log("Request ItemHandler.ComposeItem\n" +
                                        "PlayerId:" + reqObject.PlayerId + "\n" +
                                        "ItemId:" + reqObject.ItemId);

                // 發送request
                var wwwManager = GameManager.GetFramework<WWWManager>();
                // Unlike the pre-checks above, this reply path calls inCallback without a null
                // check.
                wwwManager.Request("ItemHandler.ComposeItem", docReq, (inError, inResult) =>
                {
                    // 檢查連線
                    if (inError != null)
                    {
                        UnityEngine.Debug.Log(inError.Message);
                        inCallback(false, null);
                        return;
                    }

                    // Deserialize
                    var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseComposeItem>(inResult);

                    // Response成功
                    // 扣除貨幣
                    playerManager.CurrencyUpdate(response.UpdateCurrency);
                    // 更新ItemData
                    var itemManager = GameManager.GetFramework<ItemManager>();
                    // Whatever entries the server lists in ModifyItemList have their counts
                    // overwritten, and a HeroUpdate prompt is sent.
                    itemManager.UpdateItemDatas(response.ModifyItemList);
                    // Update quest
                    var questManager = GameManager.GetFramework<Quest.QuestManager>();
                    // Quest progress is updated after currency and items and before the callback.
                    questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                    // Callback
                    inCallback(true, response);
                });
            });
        }
        // 角色裝備物品
        public void RoleEquipItem(Role.RoleInfo inRole, string inItemId, int inSlotId, Action<bool, ItemEquipped> inCallback)
        {
            // 檢查是否有該道具
            var itemData = GetItemData(inItemId);
            // A missing or zero count returns at once without a message, reporting false only if a
            // callback was given.
            if (itemData.Count <= 0)
            {
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
                return;
            }

            // 判斷英雄等級是否足夠
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // Level must be at least the item's RequestLv, so a level equal to RequestLv passes.
            // On failure, false is reported only after the player closes the message.
            if (inRole.Level < itemData.ItemTableData.RequestLv)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("NOT_ENOUGH_LEVEL"), () => {
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                });
                return;
            }

            // 建立請求
            var request = new RequestEquipItem()
            {
                PlayerId = playerManager.AccountData.Player._id,
                ItemId = inItemId,
                RoleType = inRole.Type,
                SlotId = inSlotId
            };
            // The log line below repeats the fields of this request.
            var docRequest = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            UnityEngine.Debug.Log("Request ItemHandler.EquipItem\n" +
                                    "PlayerId:" + playerManager.AccountData.Player._id + "\n" +
                                    "ItemId:" + inItemId + "\n" +
                                    "RoleType:" + inRole.Type + "\n" +
                                    "SlotId:" + inSlotId);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // The reply path calls inCallback without a null check.
            wwwManager.Request("ItemHandler.EquipItem", docRequest, (inError, inJsonResponse) =>
            {
                // 檢查連線成功
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    inCallback(false, null);
                    return;
                }

                // Deserialize
                var response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseEquipItem>(inJsonResponse);

                // update item count
                var itemManager = GameManager.GetFramework<ItemManager>();
                // The server's remaining count replaces the local one. If it reports 0, the item
                // drops out of every list filter above, since they all require Count > 0.
                itemManager.SetItemCount(response.ItemId, response.ItemCount);

                // 生成equipment
                var equipment = new ItemEquipped()
                {
                    SlotId = response.SlotId,
                    ItemId = response.ItemId,
                    Level = 0,
                    Exp = 0,
                };

                // Update quest
                var questManager = GameManager.GetFramework<Quest.QuestManager>();
                // The ItemEquipped built above starts at Level 0 and Exp 0 and is not written into
                // any role slot by this method. It is only handed to inCallback.
                questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                // Callback
                inCallback(true, equipment);
                // 通知UI更新
                Prompt.PromptDispatcher.Send(Prompt.EPromptType.HeroUpdate, null);
            });
        }
        // 角色使用物品
        public void RoleUseItem(string inRoleType, ItemTableData inItemData, Action<bool, int> inCallback)
        {
            // 檢查是否有道具
            var itemData = GetItemData(inItemData.Id);
            // The inventory entry is found through the table entry's Id, and a count of zero or
            // less reports false with 0.
            if (itemData.Count <= 0)
            {
                if (inCallback != null)
                {
                    inCallback(false, 0);
                }
                return;
            }

            // 建請求
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();

            // A raw JsonObject with three keys is sent directly, without SerializeToJson.
            var request = new SimpleJson.JsonObject();
            request["PlayerId"] = playerManager.AccountData.Player._id;
            request["ItemId"] = inItemData.Id;
            request["RoleType"] = inRoleType;
            UnityEngine.Debug.Log("Request ItemHandler.UseItem\n" +
                                    "PlayerId:" + playerManager.AccountData.Player._id + "\n" +
                                    "ItemId:" + inItemData.Id + "\n" +
                                    "RoleType:" + inRoleType);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // The reply path calls inCallback without a null check.
            wwwManager.Request("ItemHandler.UseItem", request, (inError, inResult) =>
            {
                // 檢查連線成功
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    inCallback(false, 0);
                    return;
                }

                // 解析response
                var roleType = (inResult["RoleType"]).ToString();
                // Each value is read by key, converted with ToString and parsed. int.Parse throws
                // FormatException if the text is not an integer.
                var level = int.Parse(((inResult["Level"]).ToString()));
                var exp = int.Parse(((inResult["Exp"]).ToString()));
                var itemId = (inResult["ItemId"]).ToString();
                var itemCount = int.Parse(((inResult["ItemCount"]).ToString()));

                // update item count
                SetItemCount(itemId, itemCount);
                // Unlike EnhanceItem, a missing role is not skipped here. The response's RoleType
                // must match an entry in AccountData.Roles.
                var role = AccountData.Roles.Find(x => x.Type == roleType);
                // Level and Exp are replaced with the server's values, not incremented. The int
                // later passed to inCallback is inItemData.Value from the item table, not a number
                // from the response.
                role.Level = level;
                role.Exp = exp;

                // response
                inCallback(true, inItemData.Value);
                // 通知UI更新
                Prompt.PromptDispatcher.Send(Prompt.EPromptType.HeroUpdate, null);
            });
        }



        // 請求查詢商店
        public void RequestQueryShopProducts(Shop.EShopType inShopType, Action<bool, Shop.ResponseQueryShopProducts> inCallback)
        {
            // 收集request資訊
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // The shop type is sent as its enum's integer value.
            var request = new Shop.RequestQueryShopProducts()
            {
                PlayerId = playerManager.AccountData.Player._id,
                ShopTypeId = (int)inShopType
            };
            var requestDoc = JsonSerializer.s_JsonSerializer.SerializeToJson(request);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // No local checks are made before querying; the product list comes entirely from the
            // server.
            wwwManager.Request("ShopHandler.RequestQueryShopProducts", requestDoc, (inError, inResult) =>
            {
                // 檢查link錯誤
                if (inError != null)
                {
                    // The error's ID and message are concatenated in the log with no separator.
                    UnityEngine.Debug.Log(inError.ID + inError.Message);
                    inCallback(false, null);
                    return;
                }

                // 解讀response
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Shop.ResponseQueryShopProducts>(inResult);
                // The returned shop info is stored before the callback, so code in the callback
                // sees the fresh products.
                playerManager.AccountData.ShopInfo.SetShopProductInfo(response.Info);

                // Callback
                inCallback(true, response);
            });
        }
        // 請求購買體力
        public void RequestBuyEnergy(Action<bool, Shop.ResponseBuyEnergy> inCallback)
        {
            // 收集request資訊
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // No local currency check is made before buying energy; the server's reply decides the
            // outcome.
            var request = new Shop.RequestBuyEnergy()
            {
                PlayerId = playerManager.AccountData.Player._id
            };

            // 服務器request
            var requestDoc = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            UnityEngine.Debug.Log("Request ShopHandler.RequestBuyEnergy\n" +
                                    "PlayerId:" + playerManager.AccountData.Player._id);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            wwwManager.Request("ShopHandler.RequestBuyEnergy", requestDoc, (inError, inResponseJson) =>
            {
                // 檢查request是否有連線問題
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                // 解析 response
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Shop.ResponseBuyEnergy>(inResponseJson);

                // 更新資料
                playerManager.AccountData.ShopInfo.SetShopProductInfo(response.Info);
                // Currency and energy, including the energy time from the response, are both
                // updated from the server's values.
                playerManager.CurrencyUpdate(response.UpdateCurrency);
                playerManager.EnergyUpdate(response.UpdateEnergy, response.EnergyTime);
                // Update quest
                var questManager = GameManager.GetFramework<Quest.QuestManager>();
                // Quest progress is applied before the result message and the callback.
                questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                // 顯示購買提示
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_BUY_ENERGY_RESULT"), () => { });
                // Callback
                if (inCallback != null)
                {
                    // This runs right after the message box is shown, not when it is closed,
                    // because it is outside the box's close action.
                    inCallback(true, response);
                }
            });
        }
        // 請求購買銅板
        public void RequestBuyCoin(Action<bool, Shop.ResponseBuyCoin> inCallback)
        {
            // 收集request資訊
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // Same flow as RequestBuyEnergy, but without an energy update.
            var request = new Shop.RequestBuyCoin()
            {
                PlayerId = playerManager.AccountData.Player._id
            };

            // request to server
            var requestDoc = JsonSerializer.s_JsonSerializer.SerializeToJson(request);
            UnityEngine.Debug.Log("Request ShopHandler.RequestBuyCoin\n" +
                                    "PlayerId:" + playerManager.AccountData.Player._id);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            wwwManager.Request("ShopHandler.RequestBuyCoin", requestDoc, (inError, inResponseJson) =>
            {
                // 檢查request是否有連線問題
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                // 解析 response
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Shop.ResponseBuyCoin>(inResponseJson);

                // 更新資料
                playerManager.AccountData.ShopInfo.SetShopProductInfo(response.Info);
                // Replaces local currency with the server's amount after the coin purchase.
                playerManager.CurrencyUpdate(response.UpdateCurrency);
                // Update quest
                var questManager = GameManager.GetFramework<Quest.QuestManager>();
                // Quest progress is updated before the result message is shown.
                questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                // 顯示購買提示
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_BUY_COIN_RESULT"), () => { });
                // Callback
                if (inCallback != null)
                {
                    // As with energy, the callback does not wait for the result message to close.
                    inCallback(true, response);
                }
            });
        }
        // 請求購買商城商品
        public void RequestBuyShopProduct(Shop.EShopType inShopType, Shop.PlayerProduct inProductInfo, Action<bool, Shop.ResponseBuyShopProduct> inCallback)
        {
            // 檢查資訊正確性
            var theAccountData = GameManager.GetFramework<Player.PlayerManager>().AccountData;
            // A missing shop or product only logs an error and returns, and inCallback is not
            // invoked in either case.
            var theShopInfo = theAccountData.ShopInfo.GetShopProductInfo(inShopType);
            if (theShopInfo == null)
            {
                UnityEngine.Debug.LogError("ShopInfo:" + inShopType + " not found.");
                return;
            }
            // The price is read from the product table by ProductId, while the request below
            // identifies the product by DataIndex.
            var theProductData = Shop.ProductTableData.GetTableData(inProductInfo.ProductId);
            if (theProductData == null)
            {
                UnityEngine.Debug.LogError("ProductData not found(id:" + inProductInfo.ProductId + ")");
                return;
            }

            // 檢查貨幣是否可以購買
            if (CheckCurrencyEnough(theProductData.Price, true, () =>
            {
                // Runs only when currency is short, after the player closes the shortage message.
                // CheckCurrencyEnough has already returned false, so the method exits before this
                // runs.
                if (inCallback != null)
                {
                    inCallback(false, null);
                }
            }) == false)
                return;

            // 建立request
            var doc = new Shop.RequestBuyShopProduct()
            {
                PlayerId = theAccountData.Player._id,
                ShopTypeId = (int)inShopType,
                DataIndex = inProductInfo.DataIndex
            };
            // DataIndex picks the product's position within the shop's current list, alongside the
            // shop type id.
            var docRequest = JsonSerializer.s_JsonSerializer.SerializeToJson(doc);
            UnityEngine.Debug.Log("Request ShopHandler.RequestBuyShopProduct\n" +
                                    "PlayerId:" + theAccountData.Player._id + "\n" +
                                    "DataIndex:" + inProductInfo.DataIndex);

            // 發送request
            var wwwManager = GameManager.GetFramework<WWWManager>();
            // Each reply-side call to inCallback is guarded, matching the checks above.
            wwwManager.Request("ShopHandler.RequestBuyShopProduct", docRequest, (inError, inResponseJson) =>
            {
                // 檢查request是否有連線問題
                if (inError != null)
                {
                    UnityEngine.Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                    return;
                }

                // 解析 response
                var response = JsonSerializer.s_JsonSerializer.Deserialize<Shop.ResponseBuyShopProduct>(inResponseJson);

                // 更新商品
                theAccountData.ShopInfo.SetShopProductInfo(response.Info);

                // 更新貨幣
                var playerManager = GameManager.GetFramework<Player.PlayerManager>();
                // The server's currency replaces the local amount. UpdateItemDatas then applies
                // purchased items and sends HeroUpdate.
                playerManager.CurrencyUpdate(response.UpdateCurrency);

                // 更新物品
                UpdateItemDatas(response.UpdateItemDatas);

                // Update quest
                var questManager = GameManager.GetFramework<Quest.QuestManager>();
                // Quest progress is the last state change before the callback.
                questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                // Callback
                if (inCallback != null)
                {
                    inCallback(true, response);
                }
            });
        }
        // 請求手動刷新
        public void RequestManualRefreshProduct(Shop.EShopType inShopType, Action<bool, Shop.ResponseManualRefreshShopProducts> inCallback)
        {
            // 建立request
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            // The request is serialized up front, but it is sent only if every check and the
            // confirmation below pass.
            var doc = new Shop.RequestManualRefreshShopProducts()
            {
                PlayerId = playerManager.AccountData.Player._id,
                ShopTypeId = (int)inShopType
            };
            var requestDoc = JsonSerializer.s_JsonSerializer.SerializeToJson(doc);

            // 是否可以手動刷新
            var theShopInfo = playerManager.AccountData.ShopInfo.GetShopProductInfo(inShopType);
            // A missing shop, a refused refresh and a zero cost all show SHOP_REFRESH_RUN_OUT.
            // Each reports false only after the message closes.
            if (theShopInfo == null)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_REFRESH_RUN_OUT"), () => 
                {
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                });
                return;
            }
            // Called before IsAllowManualRefresh, so the allowance check sees the state left by
            // this call.
            theShopInfo.RefreshManualRefreshCount();
            if (theShopInfo.IsAllowManualRefresh() == false)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_REFRESH_RUN_OUT"), () =>
                {
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                });
                return;
            }

            // 取得消耗
            var cost = theShopInfo.GetManulRefreshCost();

            // A zero cost is treated like running out of refreshes rather than as a free refresh.
            if (cost == Currency.Zero)
            {
                MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_REFRESH_RUN_OUT"), () =>
                {
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                });
                return;
            }

            // Confirm
            MessageBox.Instance.ShowConfirmMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_MANUAL_REFRESH_CONFIRM"), cost, (isOk) =>
            {
                // Cancelling returns without calling inCallback.
                if (isOk == false)
                    return;

                // 檢查貨幣是否可以手動刷新
                if (CheckCurrencyEnough(cost, true, () =>
                {
                    // Currency is checked only after confirmation. A shortage reports false once
                    // the shortage message closes.
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }
                }) == false)
                    return;

                // 發送request
                var wwwManager = GameManager.GetFramework<WWWManager>();
                // Sends the requestDoc built at the top of the method.
                wwwManager.Request("ShopHandler.RequestManualRefreshShopProducts", requestDoc, (inError, inResult) =>
                {
                    // 檢查link錯誤
                    if (inError != null)
                    {
                        // The reply path calls inCallback without a null check.
                        UnityEngine.Debug.Log(inError.ID + inError.Message);
                        inCallback(false, null);
                        return;
                    }

                    // deserialize
                    var response = JsonSerializer.s_JsonSerializer.Deserialize<Shop.ResponseManualRefreshShopProducts>(inResult);
                    // 更新商店資訊
                    playerManager.AccountData.ShopInfo.SetShopProductInfo(response.Info);
                    // 更新貨幣
                    playerManager.CurrencyUpdate(response.UpdateCurrency);
                    // update item
                    UpdateItemDatas(response.UpdateItemDatas);
                    // Update quest
                    var questManager = GameManager.GetFramework<Quest.QuestManager>();
                    // Shop info, currency, items and quests are all refreshed before the callback.
                    questManager.UpdateQuestProgress(response.UpdateQuestProgress);

                    // Callback
                    inCallback(true, response);
                });
            });
        }
        // 檢查當前貨幣是否足夠
        public bool CheckCurrencyEnough(Currency inRequireCurrency, bool inShowMessage, Action inMessageCallback)
        {
            // Reads the live currency from AccountData.Player each call, so it reflects any
            // earlier CurrencyUpdate.
            var playerManager = GameManager.GetFramework<Player.PlayerManager>();
            var currency = playerManager.AccountData.Player.Currency;
            // Uses Currency's greater-or-equal operator, so having exactly the required amount
            // passes: 100 against a cost of 100 returns true.
            if (currency >= inRequireCurrency)
            {
                return true;
            }

            // With inShowMessage false, a shortage returns false silently and inMessageCallback is
            // never called.
            if (inShowMessage == false)
                return false;

            // The method returns false immediately. inMessageCallback runs only later, when the
            // player closes the message, so callers must not expect it before this method returns.
            MessageBox.ShowMessage(string.Empty, SyreVik.Localization.WelviraLocalization.Localize("SHOP_CURRENCY_NOT_ENOUGH"), () =>
            {
                if (inMessageCallback != null)
                {
                    inMessageCallback();
                }
            });
            return false;
        }
    }
}
