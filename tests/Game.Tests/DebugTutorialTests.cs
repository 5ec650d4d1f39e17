/*
 * Exercises the IMGUI debug menus and the tutorial's talks. Each test logs in once, presses menu
 * buttons and fills text fields with `gui` commands, and then compares three things: the account
 * the test server holds, the client's managers, and the printed screen. Server refusals are
 * injected by replacing a route in play.Server.Routes with one that throws ServerError. The
 * tutorial's end is triggered by sending "EventTutorialSaveDataToServer" to the GameManager. It is
 * then checked twice: on both sides after a wait, and again after a relaunch.
 */
using GameServer;
using Item;
using Player;
using Role;
using SyreVik.Framework;
using Xunit;

namespace Game.Tests
{
    // Jobs D1 (the IMGUI debug menus, pressed with `gui Label`, typed into with `gui #n text`) and D2 (the tutorial's talks
    // and its end through "PlayerHandler.RequestFinishTutorial").
    public class DebugTutorialTests
    {
        [Fact]
        public void TheTestMenusAddAnItemCurrencyALevelEveryRoleAndShowATalk()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The expected totals are read before the menus run, and an item the player does
                // not own counts as 0. For example, 2 of item 101 plus the 3 added gives 5.
                ItemData had = play.Account.Data.ItemDatas.Find(x => x.Id == "101");
                int count = (had == null ? 0 : had.Count) + 3;
                int coin = play.Account.Player.Coin + 25;
                // The welcome talk that FirstLogin leaves open is skipped first. After that, the
                // fields are filled by index as this test uses them: #0 item id, #1 count, #2
                // currency amount and #3 level, each before its button.
                play.Type("TalkPanel.OnSkipClicked", "gui TestGame", "gui #0 101", "gui #1 3", "gui Add Item",
                    "gui #2 25", "gui Add Currency", "gui #3 5", "gui Player Level", "gui Summon All", "gui Refresh Currency");

                Account account = play.Account;
                Assert.Equal(count, account.Data.ItemDatas.Find(x => x.Id == "101").Count);
                Assert.Equal(count, GameManager.GetFramework<ItemManager>().GetItemCount("101"));
                Assert.Equal(coin, account.Player.Coin);
                Assert.Equal(5, account.Player.Level);
                // Summon All must give the account every role in the server's role table, and the
                // client's role list must match the account.
                Assert.Equal(account.Data.Roles.Count, GameManager.GetFramework<RoleManager>().RoleList.Count);
                Assert.Equal(play.Server.Tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).Datas.Count, account.Data.Roles.Count);
                string screen = play.Type("screen");
                Assert.Contains("LevelText: 5", screen);
                Assert.Contains("CoinText: " + coin, screen);

                // Reopens the test menu and shows the talk whose key is typed into field #0.
                string talk = play.Type("gui TestGame", "gui Tutorial", "gui #0 TutorialStart", "gui ShowTalk", "screen");
                Assert.Contains("MessageText: Welcome, miner! I will show you around.", talk);
            }
        }

        [Fact]
        public void TheTestMenuRefusesAnUnknownItemOrLevelAndHidesAddItemWithoutAnId()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                int items = play.Account.Data.ItemDatas.Count;

                // The first Add Item has a count but no id, so no request may go out. The second
                // uses the unknown id 999, and level 99 is refused as well.
                string shown = play.Type("gui TestGame", "gui #1 3", "gui Add Item", "gui #0 999", "gui #1 3", "gui Add Item",
                    "gui #3 99", "gui Player Level");

                // A count of exactly one request shows that only the attempt with an id reached
                // the server.
                Assert.Equal(1, CountOf(shown, "Request ItemHandler.TestAddItem"));
                Assert.Contains("ITEM_NOT_EXISTS", shown);
                Assert.Contains("PLAYER_LEVEL_NOT_EXISTS", shown);
                Assert.DoesNotContain("Exception", shown);
                // The refusals must leave the item list and the level unchanged on both server and
                // client.
                Assert.Equal(items, play.Account.Data.ItemDatas.Count);
                Assert.Equal(1, play.Account.Player.Level);
                Assert.Equal(1, GameManager.GetFramework<PlayerManager>().PlayerInfo.Level);
            }
        }

        [Fact]
        public void TheTutorialTalksAtItsStartAndOnItsScreensUntilTheServerCountsItFinished()
        {
            using (var play = new Play())
            {
                // FirstLogin's own output is joined with the screen, because the welcome talk may
                // appear in either.
                Assert.Contains("MessageText: Welcome, miner! I will show you around.", play.FirstLogin() + play.Type("screen"));
                Assert.Contains("MessageText: These are your heroes.", play.Type("TalkPanel.OnNextClicked", "screen"));
                // Two presses of Next finish the opening talk, and the talk panel closes.
                Assert.DoesNotContain("[TalkPanel(Clone)]", play.Type("TalkPanel.OnNextClicked", "screen"));
                Assert.Contains("MessageText: Your first dig is the tutorial stage.", play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "screen"));

                // What ResultPanel sends once the tutorial stage's result is saved.
                GameManager.Instance.SendMessage("EventTutorialSaveDataToServer");
                // One game second lets the finish request go out and its answer come back before
                // the flags are read.
                play.Type("wait 1");

                Assert.True(play.Account.Data.Tutorial.TutorialFinished);
                Assert.True(GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
                // Once the finish is counted, a fresh launch shows no tutorial talk.
                Assert.DoesNotContain("[TalkPanel(Clone)]", play.RelaunchAndLogIn() + play.Type("screen"));
            }
        }

        [Fact]
        public void ARefusedFinishKeepsTheTutorialTalking()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The finish route always refuses, so the tutorial must stay unfinished and its
                // stage talk must still show.
                play.Server.Routes["PlayerHandler.RequestFinishTutorial"] = request => { throw new ServerError(SyreVik.Network.NetworkErrorCode.ERR_HANDLER_FAILED, "ERROR"); };

                GameManager.Instance.SendMessage("EventTutorialSaveDataToServer");
                string shown = play.Type("wait 1", "TalkPanel.OnSkipClicked", "MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "screen");

                Assert.False(play.Account.Data.Tutorial.TutorialFinished);
                Assert.False(GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
                Assert.Contains("MessageText: Your first dig is the tutorial stage.", shown);
            }
        }

        private static int CountOf(string inText, string inPart)
        {
            // Splitting on the part yields one more piece than there are non-overlapping matches.
            // For example, "xAyAz" split on "A" gives 3 pieces, so 2.
            return inText.Split(inPart).Length - 1;
        }
    }
}
