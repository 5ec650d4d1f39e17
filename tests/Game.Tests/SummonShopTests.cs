/*
 * These tests drive the summon panel, the mailbox and the mine shop through `Play`, which takes
 * typed UI events and returns the text they produce, and then check both the server-side
 * `GameServer.Account` and the client managers. One test uses `PlayerSummonProfile` directly,
 * without the UI, to pin down free-summon counts and cooldowns. Each UI test first logs in through
 * `Play`, either with `FirstLogin` or with `PastTheTutorial`, and disposes it at the end. Money is
 * often set on both the account and `PlayerManager`, so that the server and the client start from
 * the same numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Player;
using Shop;
using Summon;
using SyreVik.Framework;
using TableData;
using Xunit;

namespace Game.Tests
{
    // Jobs U1–U3: summon, get role, the shop; and the summon profile and shop rules they rest on.
    public class SummonShopTests
    {
        [Fact]
        public void ASummonIsFreeThenPaidAndItsRoleOrItemIsShownAndKept()
        {
            // The setup callback trims `x.Data.Roles` to the entries whose `Type` is "3" before
            // play begins.
            using (Play play = Play.PastTheTutorial(x => x.Data.Roles.RemoveAll(r => r.Type != "3")))
            {
                GameServer.Account account = play.Account;
                PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();
                play.Type("MainPanel.OpenSummon");

                // SummonUI#0 is the Normal summon, which starts with a free use, so its dialog
                // offers it for free instead of naming a price.
                Assert.Contains("MessageBox: Use a free summon: Element Summon? [OK / Cancel]", play.Type("SummonPanel.OnSummonUIClicked SummonUI#0"));
                string shown = play.Type("MessageBox.OnOkButtonClicked", "screen");
                // A summon can produce either a role or an item, so either result panel is
                // accepted.
                Assert.True(shown.Contains("[SummonGetRolePanel(Clone)]") || shown.Contains("[GetItemPanel(Clone)]"), shown);
                Assert.True(shown.Contains("NextFreeTimeText: Free in 00:09:"), shown);
                // The free count starts at 3, as the profile test below also checks, so one free
                // summon leaves 2.
                Assert.Equal(2, account.Data.SummonProfiles.GetSummonProfile(ESummonType.Normal).FreeCount);
                // Either of the two close handlers is typed, whichever panel is open, and the next
                // prompt costs 5 of one element.
                Assert.Matches(@"MessageBox: .*\[cost (Fire|Water|Wood|Light|Dark) 5\] \[OK\]", play.Type("SummonGetRolePanel.OnCloseButtonClicked", "GetItemPanel.ClosePanel"));

                // Confirming the element prompt and then trying SummonUI#2 fails on currency.
                // After that, 270 Diamonds are given on both the server and the client copy, so
                // both checks see the same balance.
                Assert.Contains("MessageBox: You do not have enough currency.", play.Type("MessageBox.OnOkButtonClicked", "SummonPanel.OnSummonUIClicked SummonUI#2"));
                account.Player.Cash = 270;
                playerManager.PlayerInfo.Cash = 270;
                Assert.Contains("MessageBox: Summon: Diamond Summon? [cost Diamonds 270] [OK / Cancel]",
                    play.Type("MessageBox.OnOkButtonClicked", "SummonPanel.OnSummonUIClicked SummonUI#2"));
                play.Type("MessageBox.OnOkButtonClicked");
                // The Diamond summon costs exactly the 270 given, so the balance must end at 0.
                Assert.Equal(0, account.Player.Cash);
                // After the summon, the client's currency and sorted role types must match the
                // server's, which proves the result was synced.
                Assert.Equal(account.Player.Currency, playerManager.PlayerInfo.Currency);
                Assert.Equal(account.Data.Roles.Select(x => x.Type).OrderBy(x => x), playerManager.AccountData.Roles.Select(x => x.Type).OrderBy(x => x));
            }
        }

        [Fact]
        public void TheSummonProfileRulesGiveDailyFreeSummonsAfterACooldownAndNeverAFreeTen()
        {
            SummonMainTableData.InitByFile(Path.Combine(UnityEngine.Resources.RootPath, "TableData"));
            // Both times use the "yyyy/MM/dd HH:mm:ss" invariant format that `LastFreeTime` is
            // compared against. One is the current time and the other is 601 seconds earlier.
            string now = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            string longAgo = DateTime.Now.AddSeconds(-601).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);

            SummonProfile normal = new PlayerSummonProfile().GetSummonProfile(ESummonType.Normal);
            normal.FreeCountCheck();
            Assert.Equal(3, normal.FreeCount);
            Assert.True(normal.IsFreeNow);
            // Just after a free use the countdown reads 00:09:..., and a last use 601 seconds ago
            // makes the Normal summon free again.
            normal.UseFreeSummon();
            normal.LastFreeTime = now;
            Assert.False(normal.IsFreeNow);
            Assert.StartsWith("00:09:", normal.ToNextFreeTime);
            normal.LastFreeTime = longAgo;
            Assert.True(normal.IsFreeNow);
            // With no free uses left, even an old `LastFreeTime` does not make the summon free.
            normal.FreeCount = 0;
            Assert.False(normal.IsFreeNow);
            // A last use on a past day makes `FreeCountCheck` refill the count to 3.
            normal.LastFreeTime = "2000/01/01";
            normal.FreeCountCheck();
            Assert.Equal(3, normal.FreeCount);

            // DiamondOne is free when it has never been used, but 601 seconds after a use it is
            // still not free, so its wait is longer than Normal's.
            SummonProfile one = new PlayerSummonProfile().GetSummonProfile(ESummonType.DiamondOne);
            Assert.True(one.IsFreeNow);
            one.LastFreeTime = longAgo;
            Assert.False(one.IsFreeNow);

            // DiamondTen stays not free even after `FreeCountCheck` has run.
            SummonProfile ten = new PlayerSummonProfile().GetSummonProfile(ESummonType.DiamondTen);
            ten.FreeCountCheck();
            Assert.False(ten.IsFreeNow);
        }

        [Fact]
        public void TheRolesOfAMailAreShownOneAtATimeAnOwnedOneAsSoulstones()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                // The first mail's attachments are replaced by two role attachments, "5" and then
                // "1", so collecting the mail gives exactly these.
                var attachments = play.Account.MailBox.Mails[0].Attachments;
                attachments.Clear();
                attachments.Add(new MailSystem.MailAttachment { AttacmentType = MailSystem.EMailAttachmentType.Role, Value = "5", Count = 1 });
                attachments.Add(new MailSystem.MailAttachment { AttacmentType = MailSystem.EMailAttachmentType.Role, Value = "1", Count = 1 });

                string first = play.Type("MainPanel.OpenMailBoxPanel", "MailUI.OnMailClicked", "MailContentUI.OnCollectButtonClicked", "screen");
                // Line endings are normalised so that the multi-line `Contains` check works on any
                // platform.
                Assert.Contains("[GetRolePanel(Clone)]\n  HeroNameText: Ezalor\n", first.Replace("\r", string.Empty));

                // Closing the first panel shows the next role. Role "1" is already owned, so it
                // turns into soulstones, and closing again leaves no role panel.
                string second = play.Type("GetRolePanel.OnCloseButtonClicked", "screen");
                Assert.Contains("HeroNameText: Crusader", second);
                Assert.Contains("ToFragmentText: Already in your team: turned into 10 soulstones.", second);
                Assert.DoesNotContain("[GetRolePanel(Clone)]", play.Type("GetRolePanel.OnCloseButtonClicked", "screen"));
            }
        }

        [Fact]
        public void TheShopSellsItsProductsCoinsAndEnergy()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;
                int coin = account.Player.Coin;
                int cash = account.Player.Cash;
                int energy = account.Player.Energy;
                // Shop button 5 opens the coin shop. Its first product is looked up on the server
                // so that the test can check the price and item.
                play.Type("MainPanel.OpenMineShop", "MineShopPanel.OnShopButtonClicked 5");
                PlayerProduct product = account.Data.ShopInfo.GetShopProductInfo(EShopType.Coin).Products[0];
                ProductTableData data = ProductTableData.GetTableData(product.ProductId);
                Assert.Contains("NameText: " + data.ItemData.LocalName, play.Type("screen"));

                // Buying the product marks it sold out, takes its `PriceCoin`, and makes the
                // client item count match the server's.
                play.Type("ItemUI#0.OnButtonClicked", "ItemAttribPanel.OnButtonBuyConfrimClicked");
                Assert.True(product.SoldOut);
                Assert.Equal(coin - data.PriceCoin, account.Player.Coin);
                Assert.Equal(account.Data.ItemDatas.Find(x => x.Id == data.ItemId).Count, GameManager.GetFramework<Item.ItemManager>().GetItemCount(data.ItemId));
                Assert.Contains("Product " + data.Id + " is sold out.", play.Type("ItemUI#0.OnButtonClicked"));

                // Buying coins adds 1000, and together with the energy purchase it costs 20
                // Diamonds in total. Energy rises by 10, and the screen shows it.
                Assert.Contains("MessageBox: You bought coins.", play.Type("MineShopPanel.OnBuyCoinClicked"));
                Assert.Contains("MessageBox: You bought energy.", play.Type("MessageBox.OnOkButtonClicked", "MineShopPanel.OnBuyEnergyClicked"));
                Assert.Equal(coin + 1000 - data.PriceCoin, account.Player.Coin);
                Assert.Equal(cash - 20, account.Player.Cash);
                Assert.Equal(energy + 10, account.Player.Energy);
                Assert.Contains("EnergyText: " + (energy + 10) + "/", play.Type("MessageBox.OnOkButtonClicked", "screen"));
            }
        }

        [Fact]
        public void TheShopChecksThePriceAndTheDailyRefreshes()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;
                int cash = account.Player.Cash;
                // Shop button 6 opens the Diamond shop. Each manual refresh costs 10, so two
                // confirmed refreshes take 20 and set the count to 2, and a third is refused.
                play.Type("MainPanel.OpenMineShop", "MineShopPanel.OnShopButtonClicked 6");
                ShopProductInfo shop = account.Data.ShopInfo.GetShopProductInfo(EShopType.Cash);

                Assert.Contains("MessageBox: Refresh the products now? [cost Diamonds 10] [OK / Cancel]", play.Type("MineShopPanel.OnRefreshButtonClicked"));
                play.Type("MessageBox.OnOkButtonClicked", "MineShopPanel.OnRefreshButtonClicked", "MessageBox.OnOkButtonClicked");
                Assert.Equal(cash - 20, account.Player.Cash);
                Assert.Equal(2, shop.ManualRefreshCount);
                Assert.Contains("MessageBox: No refreshes left today.", play.Type("MineShopPanel.OnRefreshButtonClicked"));

                // Rewinding `ManualRefreshDate` to a past day makes the count reset to 0 on the
                // next login. A balance of 9 is below the refresh cost of 10.
                shop.ManualRefreshDate = "2000/01/01";
                account.Player.Cash = 9;
                play.RelaunchAndLogIn();
                play.Type("MainPanel.OpenMineShop", "MineShopPanel.OnShopButtonClicked 6");
                Assert.Equal(0, shop.ManualRefreshCount);
                Assert.Contains("MessageBox: You cannot afford this.", play.Type("MineShopPanel.OnRefreshButtonClicked", "MessageBox.OnOkButtonClicked"));
                // The first product is also too dear at 9. After both refusals the balance is
                // unchanged and nothing is sold out.
                Assert.Contains("MessageBox: You cannot afford this.", play.Type("MessageBox.OnOkButtonClicked", "ItemUI#0.OnButtonClicked", "ItemAttribPanel.OnButtonBuyConfrimClicked"));
                Assert.Equal(9, account.Player.Cash);
                Assert.DoesNotContain(shop.Products, x => x.SoldOut);
            }
        }
    }
}
