/*
 * Runs the role screens through typed UI commands and checks both the dump text and the server
 * account behind Play. Each test logs in, shapes the account with ChangeAccount and walks a panel
 * sequence. It then compares server data with client state such as RoleManager, ItemManager or
 * PlayerManager, which catches a response the client fails to apply. Refusals are told apart by
 * where they stop: server error codes appear in the returned text, while client-side checks show a
 * message and leave no request line. SetItem sets or adds a bag entry by id.
 */
using System;
using System.Linq;
using Item;
using Player;
using Role;
using SyreVik.Framework;
using Xunit;

namespace Game.Tests
{
    // Jobs R1–R8: the role list and detail, skill, rank and rarity up, equipment, the team and the role select before a stage.
    public class RoleTests
    {
        /// <summary>
        /// Selects role type "1", the Crusader, so each detail test starts from the same hero.
        /// </summary>
        private const string OpenCrusader = "RolePanel.SelectRole 1";

        [Fact]
        public void TheRoleListHandsTheRoleToTheEnhanceScreenOrOpensItsDetail()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // From the enhance screen, a role icon opens ItemEnhancePanel for that role
                // instead of the detail. Icon #1 is the Thief.
                string enhance = play.Type("MainPanel.OpenEnhance", "RoleIconUI#1.OnButtonClicked", "screen");
                Assert.Contains("[ItemEnhancePanel(Clone)]", enhance);
                Assert.Contains("RoleNameText: Thief", enhance);
                // The enhance screen is left first so the role list can be opened from the main
                // panel.
                play.Type("ItemEnhancePanel.OnBackButtonClicked");

                string list = play.Type("MainPanel.OpenRolePanel", "screen");
                Assert.Contains("[RolePanel(Clone)]", list);
                Assert.Contains("NameText: Crusader", list);
                Assert.Contains("NameText: Mage", list);

                // SelectRole takes a role type, here "2" for the Thief, and ShowCurrentRoleDetail
                // then opens the detail panel for that role.
                string detail = play.Type("RolePanel.SelectRole 2", "RolePanel.ShowCurrentRoleDetail", "screen");
                Assert.Contains("[RoleDetailPanel(Clone)]", detail);
                Assert.Contains("NameText: Thief Active", detail);
            }
        }

        [Fact]
        public void TheRoleDetailShowsSkillsEquipmentAndStoryAndCyclesThroughTheRoles()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                string detail = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "screen");
                Assert.Contains("NameText: Crusader Aura", detail);
                Assert.Contains("MaxHP: 300", detail);
                Assert.DoesNotContain("Story: ", detail);
                Assert.Contains("TextEquipable: Equip", detail);
                // ProgressText counts fragments held against what the next rarity needs: 3 of 20
                // with the starting bag.
                Assert.Contains("ProgressText: 3/20", detail);

                // The story view replaces the attribute list, so MaxHP is gone from the dump while
                // the story shows.
                string story = play.Type("RoleDetailPanel.OnRoleStoryClicked", "screen");
                Assert.Contains("Story: A hero who came to the mines to seek fortune (hero 1).", story);
                Assert.DoesNotContain("MaxHP: ", story);

                // NextRole from the Crusader lands on the Thief. PreRole twice goes back to the
                // Crusader and then wraps round to the Mage.
                Assert.Contains("NameText: Thief", play.Type("RoleDetailPanel.NextRole", "screen"));
                Assert.Contains("NameText: Mage Active", play.Type("RoleDetailPanel.PreRole", "RoleDetailPanel.PreRole", "screen"));
                // Clicking the background and then closing leaves no detail panel open.
                Assert.DoesNotContain("[RoleDetailPanel(Clone)]", play.Type("RoleDetailPanel.OnRoleBgClicked", "RoleDetailPanel.OnCloseButtonClicked", "screen"));
            }
        }

        [Fact]
        public void ASkillLevelUpSpendsItsCostAndRaisesTheSkill()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Role level 3 lets the first skill rise to level 2 without going past the role's
                // level.
                play.ChangeAccount(account => account.Data.Roles[0].Level = 3);

                string shown = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.SkillLevelup SkillUI#0", "screen");

                Assert.Contains("LevelText: LV:2", shown);
                GameServer.Account account = play.Account;
                // The coin is compared on the server account and in the client's PlayerManager, so
                // the response must be applied on both sides.
                Assert.Equal(2, account.Data.Roles[0].SkillList.Find(x => x.ID == "101").Level);
                Assert.Equal(4500, account.Player.Coin);
                Assert.Equal(4500, GameManager.GetFramework<PlayerManager>().PlayerInfo.Coin);
            }
        }

        // No request when the next skill level is above the role's level, past the table, or costs more than the player holds.
        [Theory]
        [InlineData(1, 1, 5000)]
        [InlineData(10, 3, 5000)]
        [InlineData(3, 1, 100)]
        public void ASkillLevelUpIsRefusedBeforeTheRequest(int roleLevel, int skillLevel, int coin)
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The three cases follow the refusals in order. At role level 1, skill level 2
                // would be above the role. Skill level 3 is the end of the table even at role
                // level 10. At role level 3, 100 coins are too few.
                play.ChangeAccount(account =>
                {
                    account.Data.Roles[0].Level = roleLevel;
                    account.Data.Roles[0].SkillList.Find(x => x.ID == "101").Level = skillLevel;
                    account.Player.Coin = coin;
                });

                // No "screen" command is typed, so the returned text holds only messages and
                // request lines.
                string shown = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.SkillLevelup SkillUI#0");

                // Since neither "input error" nor the SkillLevelup request line appears, the
                // client stopped the click before anything reached the server.
                Assert.DoesNotContain("input error", shown);
                Assert.DoesNotContain("Request RoleHandler.SkillLevelup", shown);
                Assert.Equal(skillLevel, play.Account.Data.Roles[0].SkillList.Find(x => x.ID == "101").Level);
            }
        }

        [Fact]
        public void ARankUpTakesTheFullEquipmentIntoTheNextRank()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                play.ChangeAccount(account =>
                {
                    // Fills every equipment slot with an id built as "10" plus slot+1, so slot 0
                    // gets "101" and slot 3 gets "104".
                    for (int slot = 0; slot < RoleInfo.MaxRoleEquipItmes; slot++)
                    {
                        account.Data.Roles[0].Equippeds.Add(new ItemEquipped { ItemId = "10" + (slot + 1), SlotId = slot });
                    }
                });

                string shown = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.OnButtonRankUpClicked", "screen");

                Assert.Contains("[RoleRankUpPanel(Clone)]", shown);
                Assert.Contains("MaxHP: 360", shown); // rank 1's attributes, above rank 0's 300 with the equipment's 50
                RoleInfo role = play.Account.Data.Roles[0];
                Assert.Equal(1, role.Rank);
                // The rank-up takes all the equipment, leaving no equipped items, and the client's
                // RoleManager reports rank 1 as well.
                Assert.Empty(role.Equippeds);
                Assert.Equal(1, GameManager.GetFramework<RoleManager>().GetRole("1").Rank);
            }
        }

        [Fact]
        public void ARarityUpSpendsTheFragmentsOfTheNextRarity()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // With 25 fragments, the rarity-up spends 20 and leaves 5 against the next
                // rarity's 50, as the last assertion shows.
                play.ChangeAccount(account => account.Data.ItemDatas.Find(x => x.Id == "501").Count = 25);

                string shown = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.OnButtonRarityUpClicked", "screen");

                Assert.Contains("[RoleRarityUpPanel(Clone)]", shown);
                Assert.Equal(2, play.Account.Data.Roles[0].Rarity);
                Assert.Equal(5, GameManager.GetFramework<ItemManager>().GetItemCount("501"));
                Assert.Contains("ProgressText: 5/50", shown);
            }
        }

        [Fact]
        public void TooFewFragmentsOrAMissingSlotLeaveTheRoleAsItIs()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // Both buttons are pressed with the starting 3 fragments and no equipment, so each
                // gets its own server error in the same text.
                string shown = play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.OnButtonRarityUpClicked", "RoleDetailPanel.OnButtonRankUpClicked");

                Assert.Contains("NOT_ENOUGH_MATERIAL", shown);
                Assert.Contains("ROLE_RANK_UP_NEED_EQUIPMENT", shown);
                RoleInfo role = play.Account.Data.Roles[0];
                Assert.Equal(1, role.Rarity);
                Assert.Equal(0, role.Rank);
                // The fragment count still at 3 shows the refused rarity-up took nothing.
                Assert.Equal(3, play.Account.Data.ItemDatas.Find(x => x.Id == "501").Count);
            }
        }

        [Fact]
        public void AnItemIsEquippedFromItsSlotUnlessTheRoleIsTooLow()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // SetItem leaves exactly one "104" in the bag, creating the entry if the login
                // gave none.
                play.ChangeAccount(account => SetItem(account, "104", 1));
                play.Type("MainPanel.OpenRolePanel", OpenCrusader, "RolePanel.ShowCurrentRoleDetail");

                // The item of slot 0 equips. The item offered for slot 3 is refused on the client
                // for the hero's level, so no EquipItem request appears.
                play.Type("EquipSlotUI#0.OnSlotClicked", "ItemAttribPanel.OnButtonEquipClicked");
                string tooLow = play.Type("EquipSlotUI#3.OnSlotClicked", "ItemAttribPanel.OnButtonEquipClicked");

                RoleInfo role = play.Account.Data.Roles[0];
                Assert.Equal("101", role.Equippeds.Single().ItemId);
                // Equipping takes "101" out of the bag, dropping its count to 0, and the client's
                // RoleManager shows it at slot 0.
                Assert.Equal(0, play.Account.Data.ItemDatas.Find(x => x.Id == "101").Count);
                Assert.NotNull(GameManager.GetFramework<RoleManager>().GetRole("1").GetEquippedAtSlot(0));
                Assert.Contains("The hero's level is too low.", tooLow);
                Assert.DoesNotContain("Request ItemHandler.EquipItem", tooLow);
            }
        }

        [Fact]
        public void TheTeamEditorKeepsUpToFourRolesForEachTeam()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                play.ChangeAccount(account =>
                {
                    // NewRole builds roles "4" and "5" from the server tables, giving five icons
                    // so that a fifth pick can be tried.
                    account.Data.Roles.Add(GameServer.Account.NewRole(play.Server.Tables, "4"));
                    account.Data.Roles.Add(GameServer.Account.NewRole(play.Server.Tables, "5"));
                });
                play.Type("MainPanel.OpenTeamPanel");

                // Enumerable.Range builds five OnRoleSelect commands for icons #0 to #4. The fifth
                // is refused with the four-hero message.
                string tooMany = play.Type(Enumerable.Range(0, 5).Select(i => "EditorialTeamPanel.OnRoleSelect RoleIconUI#" + i).ToArray());
                Assert.Contains("A team holds at most 4 heroes.", tooMany);
                // After the message is dismissed, team button #1 switches to the second team,
                // which gets only icon #4 before sort and confirm.
                play.Type("MessageBox.OnOkButtonClicked", "EditorialTeamPanel.OnTeamChange GroupButtonElement#1", "EditorialTeamPanel.OnRoleSelect RoleIconUI#4",
                    "EditorialTeamPanel.OnSortButtonClicked", "EditorialTeamPanel.OnConfirmClicked");

                // Confirm leaves team 1 selected with its one role. Switching to team 0 shows the
                // four picked earlier, and Pvp mode keeps its own empty selection.
                Assert.Equal(1, RoleManager.GetSelectTeam(ERoleSelectMode.Normal));
                Assert.Single(RoleManager.GetSelectTeamRoles(ERoleSelectMode.Normal));
                RoleManager.SetSelectTeam(0, ERoleSelectMode.Normal);
                Assert.Equal(4, RoleManager.GetSelectTeamRoles(ERoleSelectMode.Normal).Count);
                Assert.Empty(RoleManager.GetSelectTeamRoles(ERoleSelectMode.Pvp));
            }
        }

        [Fact]
        public void TheRoleTipShowsTheLeaderOfTheTeam()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // Icon #2 becomes the only member, so RoleUI#0 is that hero and its tip shows its
                // MaxHP of 200.
                string shown = play.Type("MainPanel.OpenTeamPanel", "EditorialTeamPanel.OnRoleSelect RoleIconUI#2", "EditorialTeamPanel.OnShowRoleDetail RoleUI#0", "screen");

                Assert.Contains("[RoleTipPanel(Clone)]", shown);
                Assert.Contains("MaxHP: 200", shown);
            }
        }

        [Fact]
        public void TheRoleSelectStartsTheStageWithTheChosenTeam()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                SimpleJson.JsonObject sent = null;
                // The real route handler is saved and wrapped, so the request body is captured
                // while the normal response still comes back.
                Func<SimpleJson.JsonObject, SimpleJson.JsonObject> start = play.Server.Routes["StageHandler.RequestStartGameStage"];
                play.Server.Routes["StageHandler.RequestStartGameStage"] = request => { sent = request; return start(request); };
                play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnEnter StageListItemUI#0");

                // With no hero picked, GameStart shows a message and the captured request stays
                // null.
                Assert.Contains("Please select at least one hero.", play.Type("RoleSelectPanel.GameStart"));
                Assert.Null(sent);

                // Icon #2, the Mage, goes into team 0. Switching to team 1 and back to team 0
                // checks that the pick survives a team change.
                string team = play.Type("MessageBox.OnOkButtonClicked", "RoleSelectPanel.OnEditorTeam", "EditorialTeamPanel.OnRoleSelect RoleIconUI#2",
                    "EditorialTeamPanel.OnConfirmClicked", "RoleSelectPanel.OnTeamChange GroupButtonElement#1", "RoleSelectPanel.OnTeamChange GroupButtonElement#0", "screen");
                Assert.Contains("NameText: Mage", team);
                // The wait gives the start request time to go out before the captured body is
                // read.
                play.Type("RoleSelectPanel.GameStart", "wait 2");

                Assert.NotNull(sent);
                // TeamRoleList holds only the Mage's type, "3".
                Assert.Equal("3", ((SimpleJson.JsonArray)sent["TeamRoleList"]).Single().ToString());
            }
        }

        [Fact]
        public void AStageIsNotStartedWithoutTheEnergyItTakes()
        {
            // The account starts with Energy 0 and EnergyTime at the current time, while the stage
            // costs 4 energy, as its detail panel shows.
            using (var play = Play.PastTheTutorial(account =>
            {
                account.Player.Energy = 0;
                account.Player.EnergyTime = SyreVik.DateTimeHelper.GetCurrentDateTime();
            }))
            {

                string shown = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnEnter StageListItemUI#0",
                    "RoleSelectPanel.OnEditorTeam", "EditorialTeamPanel.OnRoleSelect RoleIconUI#0", "EditorialTeamPanel.OnConfirmClicked", "RoleSelectPanel.GameStart");

                Assert.Contains("Not enough energy.", shown);
                // The refusal happens on the client, so no start request line appears.
                Assert.DoesNotContain("StageHandler.RequestStartGameStage", shown);
            }
        }

        /// <summary>
        /// Sets the count of an existing bag entry, or adds one when no entry has the id, so this
        /// helper never adds a second entry for an id.
        /// </summary>
        private static void SetItem(GameServer.Account account, string id, int count)
        {
            ItemData item = account.Data.ItemDatas.Find(x => x.Id == id);
            if (item == null)
            {
                account.Data.ItemDatas.Add(new ItemData(id, count));
                return;
            }
            item.Count = count;
        }
    }
}
