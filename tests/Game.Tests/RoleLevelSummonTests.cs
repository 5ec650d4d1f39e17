/*
 * Drives the client with typed UI commands against the server held by Play, then checks both the
 * returned screen text and the server-side account. Each test starts from FirstLogin and may edit
 * the account with ChangeAccount before the UI reads it. The using block disposes the Play at the
 * end of each test. Level-up and summon results are checked on the server account and also on the
 * client's role icons or RoleManager, so a change that reaches only one side fails.
 */
using System.Linq;
using Item;
using Role;
using SyreVik.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // A hero's level up from its icon in the role list, and the summon of a hero from its soulstones in the bag.
    public class RoleLevelSummonTests
    {
        [Fact]
        public void AHeroPotionFillsTheExpAndTheIconsLevelUpRaisesTheHero()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Opens the consumables, uses item #0 on role icon #0, then opens the role list,
                // where the Crusader icon's level-up button must be showing.
                play.Type("MainPanel.OpenItemPanel", "ItemFilterButtonsUI.OnButtonConsumablesClicked", "ItemUI#0.OnButtonClicked",
                    "ItemAttribPanel.OnButtonUseClicked", "RoleIconUI#0.OnButtonClicked", "MainPanel.OpenRolePanel");
                Assert.True(CrusaderIcon().LevelUpButton.activeSelf);

                // The level-up handler takes the role icon as its argument. The trailing "screen"
                // command adds the panel dump that the next assertion searches.
                string shown = play.Type("RolePanel.OnRoleLevelUpClicked RoleIconUI#0", "screen");

                // Carriage returns are stripped so the multi-line expected text matches whatever
                // line endings the dump uses.
                Assert.Contains("[RolePanel(Clone)]\n  LVText: 2\n  NameText: Crusader", shown.Replace("\r", ""));
                Assert.False(CrusaderIcon().LevelUpButton.activeSelf);
                // Type "1" is the Crusader, as the dump shows. Level 2 with exp 0 is read from the
                // server account, after the icon's button has already hidden on the client.
                RoleInfo role = play.Account.Data.Roles.Find(x => x.Type == "1");
                Assert.Equal(2, role.Level);
                Assert.Equal(0, role.Exp);
            }
        }

        [Fact]
        public void EnoughSoulstonesSummonTheHeroAndShowIt()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Twelve of item "504" are added before the bag opens. The summon leaves 2, so
                // here it spends 10.
                play.ChangeAccount(account => account.Data.ItemDatas.Add(new ItemData("504", 12)));

                // The soulstone filter is applied before ItemUI#1 is picked.
                string shown = play.Type("MainPanel.OpenItemPanel", "ItemFilterButtonsUI.OnButtonSoulstoneClicked", "ItemUI#1.OnButtonClicked",
                    "ItemAttribPanel.OnButtonSummonClicked", "screen");

                Assert.Contains("[GetRolePanel(Clone)]", shown);
                Assert.Contains("HeroNameText: Elementalist", shown);
                Assert.Contains("CountText: x2", shown);
                // The new role "4" must exist both on the server account and in the client's
                // RoleManager.
                Assert.NotNull(play.Account.Data.Roles.Find(x => x.Type == "4"));
                Assert.Equal(2, play.Account.Data.ItemDatas.Find(x => x.Id == "504").Count);
                Assert.NotNull(GameManager.GetFramework<RoleManager>().GetRole("4"));
            }
        }

        // The server refuses a level up short of exp or past the last level row, and a summon of an owned hero or short of soulstones.
        [Fact]
        public void ShortExpTheLastLevelAnOwnedHeroOrTooFewSoulstonesAreRefused()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Role "2" gets level 10 with 6000 exp, and 9 of "504" is one short of the 10 the
                // summon above spends.
                play.ChangeAccount(account =>
                {
                    account.Data.Roles.Find(x => x.Type == "2").Level = 10;
                    account.Data.Roles.Find(x => x.Type == "2").Exp = 6000;
                    account.Data.ItemDatas.Add(new ItemData("504", 9));
                });

                // Icon #1 is role "2" at level 10, which gets ROLE_LEVEL_MAX. Icon #0 is the
                // Crusader, given no exp here, which gets NOT_ENOUGH_EXP.
                string levels = play.Type("MainPanel.OpenRolePanel", "RolePanel.OnRoleLevelUpClicked RoleIconUI#1", "RolePanel.OnRoleLevelUpClicked RoleIconUI#0",
                    "RolePanel.OnCloseButtonClicked");
                string summons = play.Type("MainPanel.OpenItemPanel", "ItemFilterButtonsUI.OnButtonSoulstoneClicked", "ItemUI#0.OnButtonClicked",
                    "ItemAttribPanel.OnButtonSummonClicked", "ItemUI#1.OnButtonClicked", "ItemAttribPanel.OnButtonSummonClicked", "screen");

                Assert.Contains("ROLE_LEVEL_MAX", levels);
                Assert.Contains("NOT_ENOUGH_EXP", levels);
                Assert.Contains("ROLE_SUMMON_NOT_ALLOWED", summons);
                Assert.Contains("NOT_ENOUGH_MATERIAL", summons);
                Assert.DoesNotContain("[GetRolePanel(Clone)]", summons);
                GameServer.Account account = play.Account;
                // The levels, read in account order, stay 1, 10 and 1, and both item counts keep
                // their starting values, so neither refusal changed the account.
                Assert.Equal(new[] { 1, 10, 1 }, account.Data.Roles.Select(x => x.Level));
                Assert.Equal(3, account.Data.ItemDatas.Find(x => x.Id == "501").Count);
                Assert.Equal(9, account.Data.ItemDatas.Find(x => x.Id == "504").Count);
                Assert.DoesNotContain(account.Data.Roles, x => x.Type == "4");
            }
        }

        /// <summary>
        /// Finds the one active role icon of type "1". Single throws when none or several are
        /// active, which fails the test.
        /// </summary>
        private static RoleIconUI CrusaderIcon()
        {
            return TypedInput.Active("RoleIconUI").Cast<RoleIconUI>().Single(x => x.Role.Type == "1");
        }
    }
}
