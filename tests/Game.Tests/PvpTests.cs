/*
 * Drives the PvP feature end to end through a scripted Play session. Each test opens the PvP main
 * panel after a first login, types UI calls and drags as text commands, and then checks both the
 * rendered screen text and the server's copy of the account. OpenPvp, FinishTutorialSteps and
 * SearchToMatchPanel build on one another as shared prefixes, so a test starts where its job
 * begins. TapBlock turns board coordinates into a screen tap. Call skips the UI and sends a
 * serialized request straight to a server route, which shows the server refusing what the UI
 * hides.
 */
using System;
using System.Globalization;
using System.Linq;
using GameServer;
using Player;
using Pvp;
using SimpleJson;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs V1–V10: PvP defence map, shop, search and match, rank, records and team, from the main menu.
    public class PvpTests
    {
        // Map slots as typed: PvpMapSlotUI#0 is the castle, #(1 + col * 5 + row) the grid cell (col, row).
        private const string FreeSlot = "PvpMapSlotUI#12";         // (2,1), the first free cell of a new map
        /// <summary>
        /// By the slot formula, 1 + 1 * 5 + 0 = 6, which is cell (1,0). FreeSlot works the same
        /// way: 1 + 2 * 5 + 1 = 12, which is cell (2,1).
        /// </summary>
        private const string FireContainerSlot = "PvpMapSlotUI#6"; // (1,0)
        /// <summary>
        /// 1 + 2 * 5 + 0 = 11, which is cell (2,0). The V4 test uses this cell for the seed
        /// container.
        /// </summary>
        private const string SeedContainerSlot = "PvpMapSlotUI#11";// (2,0)

        // From the title to the PvP main panel.
        private static Play OpenPvp()
        {
            Play play = new Play();
            // The PvP editor is opened from the main menu, so the login comes before it.
            play.FirstLogin();
            play.Type("MainPanel.OpenPVPEditor");
            return play;
        }

        // The PvP tutorial done: a hero placed (the tutorial lets only that cell take it), editor closed, PvP and normal teams.
        private static void FinishTutorialSteps(Play inPlay)
        {
            // The order follows the tutorial: open the team editor, skip its talk, pick role icon
            // #1 and confirm. Then open the map editor, drop editor object #0 onto FreeSlot and
            // close the editor. Editor object #0 is the hero that V2 drags to (2,1).
            inPlay.Type("PvpMainPanel.OnTeamEditorButtonClicked", "TalkPanel.OnSkipClicked", "EditorialTeamPanel.OnRoleSelect RoleIconUI#1", "EditorialTeamPanel.OnConfirmClicked",
                "PvpMainPanel.OnMapEditorButtonClicked", "drag PvpEditorObjectUI#0 " + FreeSlot, "PvpEditorPanel.OnButtonCloseClicked");
        }

        private static JsonObject Call(Play inPlay, string inRoute, object inRequest)
        {
            // The route handler is looked up by name and invoked with the request serialized to
            // JSON, and its JSON reply is returned. A refusal reaches the test as a
            // GameServer.ServerError thrown from the handler, which is what the Assert.Throws
            // checks rely on.
            return inPlay.Server.Routes[inRoute](JsonSerializer.s_JsonSerializer.SerializeToJson(inRequest));
        }

        [Fact]
        public void V1_ThePvpMainPanelShowsTheNewMapsCastleSearchAndRank()
        {
            using (Play play = OpenPvp())
            {
                // "screen" returns the visible UI as text: "[Panel(Clone)]" headers followed by
                // "Name: value" lines. The assertions match substrings of that text.
                string screen = play.Type("screen");
                Assert.Contains("[PvpMainPanel(Clone)]", screen);
                Assert.Contains("MainCastleLevelText: 1", screen);
                Assert.Contains("ChallengeNumText: 10/10", screen);
                Assert.Contains("Ranking: 1", screen);
                // The server's copy is checked as well as the screen, so a display that is correct
                // but unsaved still fails.
                PlayerPvpData map = play.Account.Pvp.Data;
                Assert.Equal(10, map.MapData.AllObjects.QueryByType(EPvpObjectType.Block).Count);
                Assert.Equal(6, map.MapData.GetAllContainers().Count);
                Assert.Equal(1, map.MainCastleLevel);
            }
        }

        [Fact]
        public void V2_AHeroIsDraggedOntoTheMapSwappedAndDraggedOffAndTheServerKeepsEachPlace()
        {
            using (Play play = OpenPvp())
            {
                // Editor object #0 is dropped on slot 12, which is cell (2,1) by the slot formula.
                play.Type("PvpMainPanel.OnMapEditorButtonClicked", "drag PvpEditorObjectUI#0 " + FreeSlot);
                // Single fails if the drag placed no hero or more than one.
                PvpObjectData hero = play.Account.Pvp.Data.MapData.AllObjects.QueryByType(EPvpObjectType.Role).Single();
                Assert.True(hero.Place.IsEqual(2, 1));
                Assert.Contains("RolePlacedCountText: 1/5", play.Type("screen"));

                // Slot 13 is 1 + 2 * 5 + 2, so the hero moves to (2,2). The same hero object shows
                // the new place, so it is updated in place rather than replaced.
                play.Type("drag PvpMapSlotUI#12 PvpMapSlotUI#13");
                Assert.True(hero.Place.IsEqual(2, 2));

                // Dropping the hero on the role container takes it off the map. X = -1 marks "not
                // placed", and the placed count falls back to 0/5.
                play.Type("drag PvpMapSlotUI#13 PvpEditorRoleContainerUI#0");
                Assert.Equal(-1, hero.Place.X);
                Assert.Contains("RolePlacedCountText: 0/5", play.Type("screen"));
            }
        }

        [Fact]
        public void V2_ContainersStayOnTheMap()
        {
            using (Play play = OpenPvp())
            {
                FinishTutorialSteps(play);
                Assert.Contains("[PvpEditorPanel(Clone)]", play.Type("PvpMainPanel.OnMapEditorButtonClicked", "screen"));
                // Both containers are dragged towards the role container. The client sends no
                // RequestPlaceObject for either drag, so neither leaves the map.
                string shown = play.Type("drag " + SeedContainerSlot + " PvpEditorRoleContainerUI#0", "drag " + FireContainerSlot + " PvpEditorRoleContainerUI#0");
                Assert.DoesNotContain("RequestPlaceObject", shown);
                // Every container still has a non-negative X, which means none was taken off the
                // map.
                Assert.All(play.Account.Pvp.Data.MapData.GetAllContainers(), x => Assert.True(x.Place.X >= 0));
                // The server refuses too: a direct request that moves the first seed container to
                // a default PvpObjectPlace throws a ServerError.
                Assert.Throws<GameServer.ServerError>(() => Call(play, "PvpEditorHandler.RequestPlaceObject", new RequestPlaceObject
                {
                    PlayerId = play.Account.Player._id,
                    UpdateDatas = { new PvpObjectData { Index = play.Account.Pvp.Data.MapData.GetSeedContainers()[0].Index, Place = new PvpObjectPlace() } },
                }));
            }
        }

        [Fact]
        public void V3_TheCastleLevelsUpOverTimeOrAtOnceForCashABlockAtOnce()
        {
            using (Play play = OpenPvp())
            {
                Account account = play.Account;
                // Slot #0 is the castle. Its level-up starts a timed upgrade once the cost prompt
                // is confirmed.
                string shown = play.Type("PvpMainPanel.OnMapEditorButtonClicked", "PvpEditorPanel.OnSlotSelected PvpMapSlotUI#0",
                    "PvpEditorDetailMainCastleUI.OnButtonBlockLevelUpClicked", "MessageBox.OnOkButtonClicked", "screen");
                Assert.Contains("Level it up for the price shown? [cost Coins 1000]", shown);
                Assert.Contains("LevelLimitText: Levelling up", shown);
                Assert.Equal(EPvpObjectStatus.LevelUp, account.Pvp.Data.MapData.MainCastleData.Status);
                // A 1000-coin cost that leaves 4000 means the account started with 5000. V5 and V6
                // count from that same amount.
                Assert.Equal(4000, account.Player.Coin);

                // Finishing now costs 2 diamonds: the castle reaches level 2 at once and cash goes
                // from 100 to 98.
                Assert.Contains("[cost Diamonds 2]", play.Type("PvpEditorDetailMainCastleUI.OnButtonFinishedNowClicked", "MessageBox.OnOkButtonClicked"));
                Assert.Equal(2, account.Pvp.Data.MainCastleLevel);
                Assert.Equal(98, account.Player.Cash);

                // Slot #1 is 1 + 0 * 5 + 0, which is cell (0,0), a block. The block's level-up has
                // no finish-now step, and it is paid in Fire.
                play.Type("PvpEditorPanel.OnSlotSelected PvpMapSlotUI#1", "PvpEditorDetailBlockUI.OnButtonBlockLevelUpClicked", "MessageBox.OnOkButtonClicked");
                // The block is found by its place (0,0), the cell behind slot #1.
                Assert.Equal(2, account.Pvp.Data.MapData.AllObjects.Datas.Find(x => x.Place.IsEqual(0, 0)).Level);
                Assert.Equal(40, account.Player.Fire);
            }
        }

        [Fact]
        public void V4_AnElementContainerProducesAndIsHarvestedAndASeedContainerUsesASeed()
        {
            using (Play play = OpenPvp())
            {
                Account account = play.Account;
                // Seed UI #0 is set into the fire container on slot 6 and confirmed. The container
                // then shows an empty store of 0/20.
                string shown = play.Type("PvpMainPanel.OnMapEditorButtonClicked", "PvpEditorPanel.OnSlotSelected " + FireContainerSlot,
                    "PvpContainerDetailStatusUI.OnSeedUIClicked PvpEditorSeedUI#0", "MessageBox.OnOkButtonClicked", "screen");
                Assert.Contains("ProductCountText: 0/20", shown);
                // Collect all with nothing ready only shows a message.
                Assert.Contains("There is nothing to collect.", play.Type("PvpEditorPanel.OnButtonCollectAllClicked"));

                // The message is closed, production is finished at once (confirmed), and the store
                // is harvested. Fire goes from 50 to 70 with the 20 collected.
                shown = play.Type("MessageBox.OnOkButtonClicked", "PvpContainerDetailStatusUI.OnHarvestNowButtonClicked", "MessageBox.OnOkButtonClicked",
                    "PvpContainerDetailStatusUI.OnHarvestButtonClicked");
                Assert.Contains("Collected:\nFire 20", shown);
                Assert.Equal(70, account.Player.Fire);

                // The seed container on slot 11 takes seed UI #0. This uses one of the item "401",
                // leaving 1.
                play.Type("MessageBox.OnOkButtonClicked", "PvpEditorPanel.OnSlotSelected " + SeedContainerSlot,
                    "PvpContainerDetailStatusUI.OnSeedUIClicked PvpEditorSeedUI#0", "MessageBox.OnOkButtonClicked");
                Assert.Equal(1, account.Data.GetItemCount("401"));
                PvpObjectData seed = account.Pvp.Data.MapData.GetSeedContainers()[0];
                Assert.Equal(EPvpObjectStatus.InProduction, seed.Status);
                // A range is checked rather than an exact value because time passes between the
                // start and the check.
                Assert.InRange(seed.LeftSeconds(DateTimeHelper.GetLocalTime()), 110, 120);
            }
        }

        [Fact]
        public void V5_TheShopSellsABlockForTheMapUpToTheLevelsAmount()
        {
            using (Play play = OpenPvp())
            {
                Account account = play.Account;
                // The count is blocks owned / blocks allowed: 10 of 12 for the new map.
                string shown = play.Type("PvpMainPanel.OnMapEditorButtonClicked", "PvpEditorPanel.OnButtonShopClicked", "screen");
                Assert.Contains("ProductNameText: Defence Block", shown);
                Assert.Contains("CountText: 10/12", shown);

                shown = play.Type("PvpShopPanel.OnBuyButtonClicked PvpProductUI#0", "MessageBox.OnOkButtonClicked", "screen");
                Assert.Contains("CountText: 11/12", shown);
                Assert.Equal(11, account.Pvp.Data.MapData.AllObjects.QueryByType(EPvpObjectType.Block).Count);
                // From the 5000 start implied by V3, 4800 means one block costs 200 coins.
                Assert.Equal(4800, account.Player.Coin);

                // Product #1 is a fire container. It lands on the first free cell, (2,1), with Id
                // "1".
                play.Type("PvpShopPanel.OnBuyButtonClicked PvpProductUI#1", "MessageBox.OnOkButtonClicked");
                PvpObjectData fire = account.Pvp.Data.MapData.GetElementContainers().Last();
                Assert.Equal("1", fire.Id);
                Assert.True(fire.Place.IsEqual(2, 1));
                // A direct request for product "2" is refused with the message code
                // SHOP_BUY_RUN_OUT.
                Assert.Equal("SHOP_BUY_RUN_OUT", Assert.Throws<GameServer.ServerError>(() => Call(play, "PvpEditorHandler.RequestBuyObject",
                    new RequestBuyObject { PlayerId = account.Player._id, PvpProductId = "2" })).Message);
            }
        }

        // Up to the match panel against the plain defender: the tutorial's hero placed, PvP and normal teams chosen.
        private static string SearchToMatchPanel(Play inPlay)
        {
            FinishTutorialSteps(inPlay);
            // The normal team is picked on the main menu's team panel, so PvP is closed and opened
            // again around that step.
            inPlay.Type("PvpMainPanel.OnCloseButtonClicked", "MainPanel.OpenTeamPanel", "EditorialTeamPanel.OnRoleSelect RoleIconUI#1",
                "EditorialTeamPanel.OnConfirmClicked", "MainPanel.OpenPVPEditor");
            return inPlay.Type("PvpMainPanel.OnMatchButtonClicked", "screen");
        }

        [Fact]
        public void V6_V7_ASearchFindsAPlainDefenderAndTheStageIsLostWhenTheLeaderFallsBehind()
        {
            using (Play play = OpenPvp())
            {
                string shown = SearchToMatchPanel(play);
                Assert.Contains("[PvpMatchPanel(Clone)]", shown);
                Assert.Contains("NameText: Guard", shown);
                // The match panel previews the score a win would add.
                Assert.Contains("PreWinScoreText: +30", shown);

                // Starting the first battle marks the PvP tutorial finished on the account.
                shown = play.Type("PvpMatchPanel.OnBattleButtonClicked", "screen");
                Assert.Contains("PvpEnemyNameText: Guard", shown);
                Assert.Contains("PvpLeftTimeText: 02:00", shown);
                Assert.True(play.Account.Data.Tutorial.PvpTutorialFinished);

                // With no taps the leader falls behind, and the stage is lost within the wait. The
                // loss is stored as one LoseCount and one attack record.
                Assert.Contains("[ResultFailedPanel(Clone)]", play.Type("wait 5", "screen"));
                Assert.Equal(1, play.Account.Data.PvpRankData.LoseCount);
                Assert.Single(play.Account.Pvp.AttackBox.Records);
            }
        }

        // Taps block (x, y) of the PvP board where it is now (the board scrolls left until its end is on screen).
        private static string TapBlock(Play inPlay, int inX, int inY)
        {
            // The position is read at every call because the board scrolls. A position stored
            // earlier would tap the wrong place.
            Vector3 at = Map.Instance.GetBlock(new Vector2(inX, inY)).transform.position;
            // The invariant culture keeps the decimal separator "." whatever the machine's locale.
            return inPlay.Type(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y));
        }

        [Fact]
        public void V7_TheAttackerDigsToTheCastleBreaksItWinsAndSeesTheRankUp()
        {
            using (Play play = OpenPvp())
            {
                SearchToMatchPanel(play);
                // The score is set on the server before the battle. The +20 for a win brings it to
                // exactly 1000.
                play.Account.Data.PvpRankData.Score = 980;
                // The short wait lets the board appear before its blocks are looked up.
                play.Type("PvpMatchPanel.OnBattleButtonClicked", "wait 1");
                // Bottom row: the defender's stone block at column 6 (two digs), a container at 7, open cells up to the castle at (12, 2).
                string shown = TapBlock(play, 6, 0) + TapBlock(play, 6, 0) + TapBlock(play, 7, 0) + TapBlock(play, 7, 0);
                // The castle may need several hits. Tapping stops as soon as the end-match request
                // appears in the output, or after five taps.
                for (int i = 0; i < 5 && !shown.Contains("PvpMatchHandler.RequestPvpEndMatch"); i++)
                {
                    shown += TapBlock(play, 12, 2);
                }
                // The wait lets the result panel come up before the screen is read.
                shown += play.Type("wait 3", "screen");
                Assert.Contains("PvpMatchHandler.RequestPvpEndMatch", shown);
                Assert.Contains("[ResultPanel(Clone)]", shown);
                Assert.Equal(1000, play.Account.Data.PvpRankData.Score); // the stronger side wins: +20
                Assert.Equal(5200, play.Account.Player.Coin); // the castle's whole reward

                shown = play.Type("ResultPanel.BackToMain", "wait 2", "screen");
                Assert.Contains("[PvpMainPanel(Clone)]", shown);
                // The screen is passed as the failure message, so a failed check prints what was
                // shown.
                Assert.True(shown.Contains("RankText: Your rank is now 2!"), shown);
            }
        }

        [Fact]
        public void V6_AfterTheTutorialASearchCostsAndNeedsAChallengeWhichCanBeRefilled()
        {
            using (Play play = OpenPvp())
            {
                Account account = play.Account;
                // The flag is set on both the server account and the client's PlayerManager copy,
                // so each side treats the tutorial as done. After that, a search costs coins.
                account.Data.Tutorial.PvpTutorialFinished = true;
                GameManager.GetFramework<PlayerManager>().AccountData.Tutorial.PvpTutorialFinished = true;
                FinishTutorialSteps(play);
                play.Type("PvpMainPanel.OnMatchButtonClicked", "PvpMatchPanel.OnCloseButtonClicked");
                // 5000 − 4900: a search costs 100 coins.
                Assert.Equal(4900, account.Player.Coin);

                account.Data.PvpProfileData.AllowChallengeNum = 0;
                // The challenge count is zeroed on both sides for the same reason as the tutorial
                // flag.
                GameManager.GetFramework<PlayerManager>().AccountData.PvpProfileData.AllowChallengeNum = 0;
                // Confirming the refill prompt buys 10 challenges for 10 diamonds and counts one
                // recharge. Cash goes from 100 to 90.
                string shown = play.Type("PvpMainPanel.OnMatchButtonClicked", "MessageBox.OnOkButtonClicked");
                Assert.Contains("No challenges left today. Refill them for the price shown? [cost Diamonds 10]", shown);
                Assert.Equal(10, account.Data.PvpProfileData.AllowChallengeNum);
                Assert.Equal(1, account.Data.PvpProfileData.RechargedTimes);
                Assert.Equal(90, account.Player.Cash);

                // With the recharge count at 3, the server route refuses another refill.
                account.Data.PvpProfileData.RechargedTimes = 3;
                Assert.Equal("SHOP_BUY_RUN_OUT", Assert.Throws<GameServer.ServerError>(() => Call(play, "PvpMatchHandler.RequestPvpRechargeChallengeNum",
                    new RequestPvpRechargeChallengeNum { PlayerId = account.Player._id })).Message);

                // The shield is set on both sides. Attacking warns about the shield, and after
                // confirming, the shield is gone.
                GameManager.GetFramework<PlayerManager>().AccountData.PvpRankData.SetShieldProtect(600);
                account.Data.PvpRankData.SetShieldProtect(600);
                Assert.Contains("Attacking drops your shield", play.Type("PvpMainPanel.OnMatchButtonClicked", "MessageBox.OnOkButtonClicked"));
                Assert.False(account.Data.PvpRankData.IsShieldProtected);
            }
        }

        [Fact]
        public void V8_V9_TheRankPanelListsThePlayersAndTheRecordPanelTheLostMatch()
        {
            using (Play play = OpenPvp())
            {
                // The rival is stored in the server's account table with a score of 1200, so it
                // shows up in the ranking.
                Account other = Account.Create(play.Server.Tables, "player-other", "other", "Rival");
                other.Data.PvpRankData.Score = 1200;
                play.Server.Accounts[other.Player._id] = other;

                string shown = play.Type("PvpMainPanel.OnRankButtonClicked", "screen");
                Assert.Contains("[PvpRankPanel(Clone)]", shown);
                // Only the text from the rank panel's header on is searched, so NameText lines of
                // earlier panels cannot spoil the order check.
                string rows = shown.Substring(shown.IndexOf("[PvpRankPanel(Clone)]"));
                // The higher score, 1200, is listed above the player.
                Assert.True(rows.IndexOf("NameText: Rival") < rows.IndexOf("NameText: " + play.Account.Player.Name));
                Assert.Contains("PageText: 1/1", shown);

                Account account = play.Account;
                // Search, start and end are sent straight to the routes. The search finds the
                // rival, whose name then shows in the record.
                Call(play, "PvpMatchHandler.RequestPvpSearchEnemy", new RequestPvpSearchEnemy { PlayerId = account.Player._id });
                Call(play, "PvpMatchHandler.ReqeustPvpStartMatch", new RequestPvpStartMatch { PlayerId = account.Player._id, AttackTeamRoles = { "1" } });
                // The match is ended without a win, so it is stored as a loss of 10 points.
                Call(play, "PvpMatchHandler.RequestPvpEndMatch", new RequestPvpEndMatch { PlayerId = account.Player._id });
                shown = play.Type("PvpRankPanel.OnCloseButtonClicked", "PvpMainPanel.OnRecordButtonClicked", "screen");
                Assert.Contains("[PvpRecordPanel(Clone)]", shown);
                Assert.Contains("NameText: Rival", shown.Substring(shown.IndexOf("[PvpRecordPanel(Clone)]")));
                Assert.Contains("RankDownText: -10", shown);
            }
        }

        [Fact]
        public void V10_ThePvpTeamIsEditedAndShownOnThePvpMainPanel()
        {
            using (Play play = OpenPvp())
            {
                // The team editor here edits the PvP team: role icon #1 is picked and confirmed.
                string shown = play.Type("PvpMainPanel.OnTeamEditorButtonClicked", "TalkPanel.OnSkipClicked", "EditorialTeamPanel.OnRoleSelect RoleIconUI#1",
                    "EditorialTeamPanel.OnConfirmClicked", "screen");
                Assert.Single(Role.RoleManager.GetSelectTeamRoles(ERoleSelectMode.Pvp));
                // Back on the PvP main panel, the first lines show the chosen team's level and
                // name.
                Assert.StartsWith("[PvpMainPanel(Clone)]\n  LVText: 1\n  NameText: ", shown.Substring(shown.IndexOf("[PvpMainPanel(Clone)]")));
                // Editing the PvP team leaves the normal team empty.
                Assert.Empty(Role.RoleManager.GetSelectTeamRoles(ERoleSelectMode.Normal));
            }
        }
    }
}
