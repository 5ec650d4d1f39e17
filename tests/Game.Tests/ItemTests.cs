/*
 * Drives the game's panels through Play. Each string passed to Type names a handler to call, and
 * "screen" returns a text dump of what is shown. After each step the tests check both the dumped
 * text and the account state held by GameServer, whose bag is read through Count. The last two
 * tests skip the panels and call ItemComposeHelper and ItemEquipped directly. A Play is still
 * created there, since those helpers read the game's item tables.
 */
using System.Collections.Generic;
using Item;
using MailSystem;
using Player;
using SyreVik.Framework;
using Xunit;

namespace Game.Tests
{
    // Jobs I1–I6: the bag, the item detail, compose, enhance, use, get item; and the compose, enhance and equip rules they rest on.
    public class ItemTests
    {
        /// <summary>
        /// Gives 0 when the bag has no entry for the id, so an item that has been used up can be
        /// asserted the same way as one that is still held.
        /// </summary>
        private static int Count(GameServer.Account inAccount, string inItemId)
        {
            ItemData item = inAccount.Data.ItemDatas.Find(x => x.Id == inItemId);
            return item == null ? 0 : item.Count;
        }

        // From the main menu: the first hero's detail, its first slot's item equipped, back to the main menu.
        private static void EquipFirstSlot(Play inPlay)
        {
            // The steps run in the order given. An entry such as RoleIconUI#0 names one instance
            // of that component by its index.
            inPlay.Type("MainPanel.OpenRolePanel", "RoleIconUI#0.OnButtonClicked", "EquipSlotUI#0.OnSlotClicked",
                "ItemAttribPanel.OnButtonEquipClicked", "RoleDetailPanel.OnCloseButtonClicked", "RolePanel.OnCloseButtonClicked");
        }

        [Fact]
        public void TheBagShowsTheItemsOfEachPageAndAnItemsDetail()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();

                // The bag opens on its equipment filter, so fragments are not listed until their
                // filter is picked.
                string equipment = play.Type("MainPanel.OpenItemPanel", "screen");
                Assert.Contains("NameText: Iron Helmet", equipment);
                Assert.DoesNotContain("Armor Fragment", equipment);
                string fragments = play.Type("ItemFilterButtonsUI.OnButtonFragmentClicked", "screen");
                // Carriage returns are removed so the two-line match holds whatever line ending
                // the dump uses.
                Assert.Contains("NameText: Armor Fragment\n  CountText: x6", fragments.Replace("\r", ""));
                Assert.DoesNotContain("Iron Helmet", fragments);
                Assert.Contains("NameText: Crusader Soulstone", play.Type("ItemFilterButtonsUI.OnButtonSoulstoneClicked", "screen"));
                Assert.Contains("NameText: Enhance Stone", play.Type("ItemFilterButtonsUI.OnButtonConsumablesClicked", "screen"));
                Assert.Contains("NameText: Bomb Seed", play.Type("ItemFilterButtonsUI.OnButtonSeedClicked", "screen"));
                string all = play.Type("ItemFilterButtonsUI.OnButtonAllClicked", "screen");
                Assert.Contains("NameText: Bronze Sword", all);
                Assert.Contains("NameText: Hero Potion", all);

                // ItemUI#0 is the first item under the All filter.
                string detail = play.Type("ItemUI#0.OnButtonClicked", "screen");
                Assert.Contains("[ItemAttribPanel(Clone)]", detail);
                Assert.Contains("CountText: Owned: 1", detail);
                Assert.DoesNotContain("[ItemAttribPanel(Clone)]", play.Type("ItemAttribPanel.OnButtonCancelClicked", "screen"));
            }
        }

        [Fact]
        public void TheDetailOfAnEmptySlotComposesAndEquipsAndRefusesAnItemAboveTheHerosLevel()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;

                // Slot 2 of the first hero is empty. Its detail opens in EquipEmpty mode and shows
                // the item that fits the slot.
                string empty = play.Type("MainPanel.OpenRolePanel", "RoleIconUI#0.OnButtonClicked", "EquipSlotUI#2.OnSlotClicked", "screen");
                Assert.Contains("ItemAttribPanel SetMode :EquipEmpty", empty);
                Assert.Contains("NameText: Leather Armor", empty);
                // The item is composed from the empty slot's detail: compose, confirm the cost, go
                // back, then equip it.
                play.Type("ItemAttribPanel.OnButtonEquipComposeClicked", "ItemComposePanel.OnButtonComposeClicked", "MessageBox.OnOkButtonClicked",
                    "ItemComposePanel.OnButtonBackClicked", "ItemAttribPanel.OnButtonEquipClicked");
                // The hero of role type "1" now holds the composed "103" in slot 2, and one "201"
                // is left in the bag.
                Assert.Equal("103", account.Data.Roles.Find(x => x.Type == "1").GetEquippedAtSlot(2).ItemId);
                Assert.Equal(1, Count(account, "201"));

                // Slot 3 needs level 5. The equip is refused, the slot stays empty and the "104"
                // stays in the bag.
                string limited = play.Type("EquipSlotUI#3.OnSlotClicked", "screen");
                Assert.Contains("TextNonEquipable: Level too low", limited);
                Assert.Contains("RequireLvText: Required level: <color=#ff0000>5</color>", limited);
                Assert.Contains("MessageBox: The hero's level is too low.", play.Type("ItemAttribPanel.OnButtonEquipClicked"));
                Assert.Null(account.Data.Roles.Find(x => x.Type == "1").GetEquippedAtSlot(3));
                Assert.Equal(1, Count(account, "104"));
            }
        }

        [Fact]
        public void ComposingADrilledPartThenTheItemSpendsPartsAndCostUntilPartsRunShort()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;

                // Each amount line reads owned/needed, with the owned count shown in red when it
                // is zero.
                string formula = play.Type("MainPanel.OpenItemPanel", "ItemUI#2.OnButtonClicked", "ItemAttribPanel.OnButtonEquipComposeClicked", "screen");
                Assert.Contains("TextItemAmounts0: 2/1", formula);
                Assert.Contains("TextItemAmounts1: <color=#FF0000>0</color>/1", formula);

                // Clicking the part ItemUI#6 inside the formula opens that part's own formula: 4
                // owned of the 3 it needs.
                Assert.Contains("TextItemAmounts0: 4/3", play.Type("ItemUI#6.OnButtonClicked", "screen"));
                Assert.Contains("MessageBox: Compose Enhance Scroll for this cost? [cost Coins 100]", play.Type("ItemComposePanel.OnButtonComposeClicked"));
                // The first OK composes the drilled part. Clicking it again, composing and
                // pressing OK then makes the item from the parts now held.
                play.Type("MessageBox.OnOkButtonClicked", "ItemUI#6.OnButtonClicked", "ItemComposePanel.OnButtonComposeClicked", "MessageBox.OnOkButtonClicked");

                Assert.Equal(2, Count(account, "104"));
                Assert.Equal(0, Count(account, "211"));
                Assert.Equal(1, Count(account, "202"));
                Assert.Equal(1, Count(account, "221"));
                // The server's coin and fire balances after both composes.
                Assert.Equal(4400, account.Player.Coin);
                Assert.Equal(40, account.Player.Fire);
                // The client's currency must match the server's after the compose replies.
                Assert.Equal(account.Player.Currency, GameManager.GetFramework<PlayerManager>().PlayerInfo.Currency);
                // The detail that is still open now counts two of the item.
                Assert.Contains("CountText: Owned: 2", play.Type("screen"));

                // A third compose finds too few parts, and nothing is spent.
                Assert.Contains("MessageBox: Not enough materials.", play.Type("ItemComposePanel.OnButtonComposeClicked"));
                Assert.Equal(2, Count(account, "104"));
            }
        }

        [Fact]
        public void EnhancingAnEquippedItemPreviewsTheExpAndCostThenFeedsTheMaterials()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;
                // The enhance panel needs an equipped item to select.
                EquipFirstSlot(play);

                play.Type("MainPanel.OpenEnhance", "RoleIconUI#0.OnButtonClicked", "ItemUI#0.OnButtonClicked");
                // Two adds and one reduce leave one material picked: 1 of the 5 owned, previewing
                // 50/100 progress at a cost of 100 coins.
                string preview = play.Type("ItemUI#5.OnEnhanceAddButtonClicked", "ItemUI#5.OnEnhanceAddButtonClicked", "ItemUI#5.OnEnhanceReduceButtonClicked", "screen");
                Assert.Contains("EnhanceCountText: 1/5", preview);
                Assert.Contains("ProgressText: 50/100", preview);
                Assert.Contains("Coin:100 ", preview);

                string enhanced = play.Type("ItemEnhancePanel.OnEnhanceButtonClicked", "screen");
                Assert.Contains("EquipEnhanceText: +1", enhanced);
                // Enhancing the equipped item in slot 0 brought it to level 1 with 50 exp, and
                // used one "311".
                Item.ItemEquipped equipped = account.Data.Roles.Find(x => x.Type == "1").GetEquippedAtSlot(0);
                Assert.Equal(1, equipped.Level);
                Assert.Equal(50, equipped.Exp);
                Assert.Equal(4, Count(account, "311"));
                Assert.Equal(4900, account.Player.Coin);

                // A refused enhance leaves the panel as it was, its material still picked.
                play.Server.Routes["ItemHandler.EnhanceItem"] = request => { throw new GameServer.ServerError(SyreVik.Network.NetworkErrorCode.ERR_HANDLER_FAILED, "ENHANCE_FAILED"); };
                string refused = play.Type("ItemUI#5.OnEnhanceAddButtonClicked", "ItemEnhancePanel.OnEnhanceButtonClicked", "screen");
                // After the refusal the panel keeps the picked material, shown as 1 of the 4 still
                // owned.
                Assert.Contains("EnhanceCountText: 1/4", refused);

                // The next and previous buttons step through the heroes in order.
                Assert.Contains("RoleNameText: Thief", play.Type("ItemEnhancePanel.OnNextRoleButtonClicked", "screen"));
                Assert.Contains("RoleNameText: Crusader", play.Type("ItemEnhancePanel.OnPrevRoleButtonClicked", "screen"));
                Assert.DoesNotContain("[ItemEnhancePanel(Clone)]", play.Type("ItemEnhancePanel.OnBackButtonClicked", "screen"));
            }
        }

        [Fact]
        public void UsingAHeroPotionFromTheBagGivesThePickedHeroItsExp()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                GameServer.Account account = play.Account;

                // The first consumable is used on the hero picked with RoleIconUI#1, which is role
                // type "2".
                string bag = play.Type("MainPanel.OpenItemPanel", "ItemFilterButtonsUI.OnButtonConsumablesClicked", "ItemUI#0.OnButtonClicked",
                    "ItemAttribPanel.OnButtonUseClicked", "RoleIconUI#1.OnButtonClicked", "screen");

                // One potion was spent, and the bag and the server both show 4 left.
                Assert.Contains("CountText: x4", bag);
                Assert.Equal(4, Count(account, "301"));
                Assert.Equal(50, account.Data.Roles.Find(x => x.Type == "2").Exp);
                // The client's copy of the role must match the server's exp.
                Assert.Equal(50, GameManager.GetFramework<PlayerManager>().AccountData.Roles.Find(x => x.Type == "2").Exp);
            }
        }

        [Fact]
        public void TheItemOfASummonIsShownAndItsBonusToldOnClose()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                // Role entries are removed from the summon pool the server reads, so the summon
                // can only give an item.
                play.Server.Tables.GetOwn<GameServer.SummonPoolRow>("SummonPool", GameServer.SummonPoolRow.GetKey).Datas
                    .RemoveAll(x => x.Type == EMailAttachmentType.Role);
                // The tutorial is marked finished before the summon.
                play.ChangeAccount(account => account.Data.Tutorial.TutorialFinished = true);

                string shown = play.Type("MainPanel.OpenSummon", "SummonPanel.OnSummonUIClicked SummonUI#0", "MessageBox.OnOkButtonClicked", "screen");
                // The carriage returns are removed so the panel header and the count line can be
                // matched together.
                Assert.Contains("[GetItemPanel(Clone)]\n  CountText: x", shown.Replace("\r", ""));
                // Closing the reward panel reports the bonus in a message box.
                Assert.Contains("MessageBox: Bonus:", play.Type("GetItemPanel.ClosePanel"));
            }
        }

        [Fact]
        public void ComposeAmountsTakeComposeNumOfASinglePartAndOneOfEachListedPart()
        {
            using (new Play())
            {
                // Three entries of the bag, as (id, count).
                List<ItemData> items = new List<ItemData> { new ItemData("201", 4), new ItemData("202", 1), new ItemData("221", 3) };
                // "103" takes one part, "201", many times over: 4 owned is short and 5 is enough.
                Assert.False(ItemComposeHelper.IsComposeEnough("103", items));
                items[0].Count = 5;
                Assert.True(ItemComposeHelper.IsComposeEnough("103", items));

                // Silver Ring: 202;202;211 — the second 202 is short, and 211 is only there through its own formula
                List<ItemComposeAmount> amounts = ItemComposeHelper.GetComposePartAmounts(ItemTableData.GetTableData("105"), items);
                // With one "202" owned, the first slot for it reports 1 and the second reports 0.
                // "211" reports 0 because none is owned.
                Assert.Equal(new[] { 1, 0, 0 }, amounts.ConvertAll(x => x.ComposeAmount));
                Assert.False(ItemComposeHelper.IsComposeEnough("104", items));
                // With the third argument true, the result is enough even though false was given
                // for the same bag without it.
                Assert.True(ItemComposeHelper.IsComposeEnough("104", items, true));
                items[1].Count = 2;
                // With two "202" owned, both of its slots report 2.
                Assert.Equal(new[] { 2, 2, 0 }, ItemComposeHelper.GetComposePartAmounts(ItemTableData.GetTableData("105"), items).ConvertAll(x => x.ComposeAmount));
            }
        }

        [Fact]
        public void EnhanceExpCarriesOverALevelAndComesBackDownAcrossIt()
        {
            using (new Play())
            {
                // Bronze Sword, quality 0: 50 exp to level 1, 100 more to level 2
                ItemEquipped sword = new ItemEquipped { ItemId = "101" };
                // Adding 120 spends 50 on reaching level 1 and keeps 70 toward the next 100. The
                // call returns true because the level changed.
                Assert.True(sword.AddExp(120));
                Assert.Equal(1, sword.Level);
                Assert.Equal(70, sword.Exp);
                // 70 + 29 = 99 stays below 100, so the level does not change and the call returns
                // false.
                Assert.False(sword.AddExp(29));
                // One more reaches 100, which gives level 2 with 0 exp left over.
                Assert.True(sword.AddExp(1));
                Assert.Equal(2, sword.Level);
                Assert.Equal(0, sword.Exp);

                // Taking away 30 crosses back below level 2: level 1 with 100 - 30 = 70 exp.
                Assert.True(sword.ReduceExp(30));
                Assert.Equal(1, sword.Level);
                Assert.Equal(70, sword.Exp);
                Assert.True(sword.LessThan(new ItemEquipped { ItemId = "101", Level = 1, Exp = 70 }));
                // Taking away more than has been gained stops at level 0 with 0 exp.
                Assert.True(sword.ReduceExp(500));
                Assert.Equal(0, sword.Level);
                Assert.Equal(0, sword.Exp);
            }
        }
    }
}
