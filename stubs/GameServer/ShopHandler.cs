// Part of the game-server stand-in: the "ShopHandler.*" routes (the player's shops, buying coins and energy).
using System;
using System.Collections.Generic;
using System.IO;
using Item;
using MailSystem;
using Player;
using Shop;
using SimpleJson;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class ShopHandler
    {
        private readonly Server _server;
        private readonly Random _random = new Random();

        public ShopHandler(Server inServer)
        {
            _server = inServer;
            ProductTableData.InitByFile(Path.Combine(UnityEngine.Resources.RootPath, "TableData"));
            inServer.Routes["ShopHandler.RequestQueryShopProducts"] = RequestQueryShopProducts;
            inServer.Routes["ShopHandler.RequestBuyShopProduct"] = RequestBuyShopProduct;
            inServer.Routes["ShopHandler.RequestManualRefreshShopProducts"] = RequestManualRefreshShopProducts;
            inServer.Routes["ShopHandler.RequestBuyCoin"] = RequestBuyCoin;
            inServer.Routes["ShopHandler.RequestBuyEnergy"] = RequestBuyEnergy;
        }

        private JsonObject RequestQueryShopProducts(JsonObject inJson)
        {
            RequestQueryShopProducts request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQueryShopProducts>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseQueryShopProducts { Info = GetShop(account, request.ShopTypeId) });
        }

        // The product at DataIndex, if not sold out and affordable: paid, its items given, then sold out.
        private JsonObject RequestBuyShopProduct(JsonObject inJson)
        {
            RequestBuyShopProduct request = JsonSerializer.s_JsonSerializer.Deserialize<RequestBuyShopProduct>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ShopProductInfo info = GetShop(account, request.ShopTypeId);
            PlayerProduct product = info.Products.Find(x => x.DataIndex == request.DataIndex);
            if (product == null || product.SoldOut)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "SHOP_PRODUCT_SOLD_OUT");
            }
            ProductTableData data = ProductTableData.GetTableData(product.ProductId);
            Pay(account, data.Price);
            product.SoldOut = true;

            ResponseBuyShopProduct response = new ResponseBuyShopProduct { Info = info };
            if (ItemTableData.IsElementItemId(data.ItemId))
            {
                Currency currency = account.Player.Currency;
                currency.AddValue(data.ItemId, data.Count);
                account.Player.Currency = currency;
            }
            else
            {
                account.Give(_server.Tables, EMailAttachmentType.Item, data.ItemId, data.Count);
                response.UpdateItemDatas.Add(new ItemData(data.ItemId, account.Data.ItemDatas.Find(x => x.Id == data.ItemId).Count));
            }
            response.UpdateCurrency = account.Player.Currency;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // New products, paid with the shop's refresh cost, while today's refreshes last.
        private JsonObject RequestManualRefreshShopProducts(JsonObject inJson)
        {
            RequestManualRefreshShopProducts request = JsonSerializer.s_JsonSerializer.Deserialize<RequestManualRefreshShopProducts>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ShopProductInfo info = GetShop(account, request.ShopTypeId);
            if (!info.IsAllowManualRefresh())
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "SHOP_REFRESH_RUN_OUT");
            }
            Pay(account, info.GetManulRefreshCost());
            info.ManualRefreshCount++;
            info.Products = RandomProducts(request.ShopTypeId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseManualRefreshShopProducts { Info = info, UpdateCurrency = account.Player.Currency });
        }

        // The coins of the BuyCoin product, for its price.
        private JsonObject RequestBuyCoin(JsonObject inJson)
        {
            RequestBuyCoin request = JsonSerializer.s_JsonSerializer.Deserialize<RequestBuyCoin>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ProductTableData data = ProductTableData.GetDataByCatelog((int)EShopType.BuyCoin)[0];
            Pay(account, data.Price);
            account.Player.Coin += data.Count;
            ResponseBuyCoin response = new ResponseBuyCoin { Info = GetShop(account, (int)EShopType.BuyCoin), UpdateCurrency = account.Player.Currency };
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        // The energy of the BuyEnergy product, for its price; the recovery time is kept.
        private JsonObject RequestBuyEnergy(JsonObject inJson)
        {
            RequestBuyEnergy request = JsonSerializer.s_JsonSerializer.Deserialize<RequestBuyEnergy>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            ProductTableData data = ProductTableData.GetDataByCatelog((int)EShopType.BuyEnergy)[0];
            Pay(account, data.Price);
            account.Player.Energy += data.Count;
            ResponseBuyEnergy response = new ResponseBuyEnergy
            {
                Info = GetShop(account, (int)EShopType.BuyEnergy),
                UpdateCurrency = account.Player.Currency,
                UpdateEnergy = account.Player.Energy,
                EnergyTime = account.Player.EnergyTime,
            };
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        private static void Pay(Account inAccount, Currency inPrice)
        {
            if (inAccount.Player.Currency < inPrice)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "SHOP_CURRENCY_NOT_ENOUGH");
            }
            inAccount.Player.Currency = inAccount.Player.Currency - inPrice;
        }

        // The account's shop of that type, opened with random products on first sight; today's refresh count renewed.
        private ShopProductInfo GetShop(Account inAccount, int inShopTypeId)
        {
            ShopProductInfo info = inAccount.Data.ShopInfo.GetShopProductInfo((EShopType)inShopTypeId);
            if (info == null)
            {
                ShopRow row = _server.Tables.GetOwn<ShopRow>("Shop", ShopRow.GetKey).DataMaps.GetValueOrDefault(inShopTypeId.ToString()) ?? new ShopRow();
                info = new ShopProductInfo
                {
                    ShopTypeId = inShopTypeId,
                    MaxManualRefreshCount = row.MaxManualRefreshCount,
                    ManualRefreshCost = new Currency(0, 0, 0, 0, 0, row.RefreshCostCoin, row.RefreshCostCash),
                    Products = RandomProducts(inShopTypeId),
                };
                inAccount.Data.ShopInfo.SetShopProductInfo(info);
            }
            info.RefreshManualRefreshCount();
            return info;
        }

        // RandomCount different products of each group of the shop (ProductTableData), numbered in order.
        private List<PlayerProduct> RandomProducts(int inShopTypeId)
        {
            List<PlayerProduct> products = new List<PlayerProduct>();
            ShopProductTableData shop = ProductTableData.GetShopTableData(inShopTypeId);
            if (shop == null)
            {
                return products;
            }
            foreach (ProductGroupTableData group in shop.Groups)
            {
                List<ProductTableData> left = new List<ProductTableData>(group.Products);
                for (int i = 0; i < group.RandomCount && left.Count > 0; i++)
                {
                    ProductTableData picked = left[_random.Next(left.Count)];
                    left.Remove(picked);
                    products.Add(new PlayerProduct { DataIndex = products.Count, ProductId = picked.Id });
                }
            }
            return products;
        }
    }

    /// <summary>
    /// A row of GameServerData/Shop.csv: a shop's manual refreshes a day and the cost of one.
    /// </summary>
    public class ShopRow
    {
        public int ShopTypeId;
        public int MaxManualRefreshCount;
        public int RefreshCostCoin;
        public int RefreshCostCash;

        public static string GetKey(ShopRow inRow)
        {
            return inRow.ShopTypeId.ToString();
        }
    }
}
