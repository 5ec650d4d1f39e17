/*
 * Drives the title screen and the main menu through Play, from the settings and the walking heroes
 * to purchases, the ad gift, the daily login, the news, the profile, the report mail, the ranking
 * and a level-up. The tests read the typed output, the live components that TypedInput lists and
 * the GameServer account. Play.PastTheTutorial starts a session whose tutorial is already done,
 * and RelaunchAndLogIn starts the client again against the same server, so a test can check what
 * lasts between sessions. Server routes and tables can be replaced before a relaunch to shape what
 * the client gets.
 */
using System.Linq;
using Evvovex;
using GameServer;
using Main;
using MailSystem;
using Quest;
using SyreVik.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs B6 and M1–M11: the settings, the main menu and the player's profile.
    public class MainMenuTests
    {
        [Fact]
        public void TheSettingsShowTheirMainMenuPartOnlyFromTheMainMenu()
        {
            using (var play = new Play())
            {
                // Before login, the settings opened from the title screen leave out the report
                // entry.
                string title = play.Type("InitialPanel.OnSettingClicked", "screen");
                Assert.Contains("[SettingPanel(Clone)]", title);
                Assert.DoesNotContain("Report a problem", title);

                play.Type("SettingPanel.OnCloseButtonClicked");
                play.FirstLogin();
                Assert.Contains("Label: Report a problem", play.Type("MainPanel.OnSettingClicked", "screen"));
            }
        }

        [Fact]
        public void TheMainMenuWalksTheAccountsRolesAndLocksWhatTheLevelHasNotReached()
        {
            using (var play = new Play())
            {
                // The output of FirstLogin is kept as well, since it also logs the requests sent
                // on entering the menu.
                string shown = play.FirstLogin() + play.Type("screen");

                // Both lists are sorted, so only which heroes walk is compared and not the order
                // they were made in.
                var walkers = TypedInput.Active("WalkingRole").Select(x => ((WalkingRole)x).ID).OrderBy(x => x);
                Assert.Equal(play.Account.Data.Roles.Select(x => x.Type).OrderBy(x => x), walkers);
                Assert.Contains("LockText: Unlocks at level 5", shown);
                // A locked function shows its level text and its button can't be pressed.
                Assert.False(LockUI().Button.interactable);
                Assert.Contains("Request MailHandler.RequestMailBoxSync", shown);
            }
        }

        [Fact]
        public void AnUnpaidPurchaseIsReportedAndTheCurrencyRefreshed()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // A purchase is unpaid by default. It is reported, and pressing OK asks the server
                // for the currency again.
                Assert.Contains("The purchase did not go through.", play.Type("MainPanel.OpenShop"));
                Assert.Contains("PlayerHandler.RequestRefreshCurrency", play.Type("MessageBox.OnOkButtonClicked"));
            }
        }

        [Fact]
        public void APaidPurchaseShowsTheCashTheAccountWasCredited()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The paid flag is static. It is reset in the finally block so that later tests
                // start with unpaid purchases again.
                EvvovexStandInSdk.PurchasePaid = true;
                try
                {
                    Assert.Contains("Purchase complete.", play.Type("MainPanel.OpenShop"));
                    // The cash is raised on the server between the purchase and the OK, so the 600
                    // shown proves that the refresh read the new balance.
                    play.Account.Player.Cash += 500; // the billing side credits the account
                    Assert.Contains("CashText: 600", play.Type("MessageBox.OnOkButtonClicked", "screen"));
                }
                finally
                {
                    EvvovexStandInSdk.PurchasePaid = false;
                }
            }
        }

        [Fact]
        public void AWatchedAdSendsAGiftMailAndACancelledOneNothing()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                MailBox mailBox = play.Account.MailBox;

                // The mailbox already holds one mail. A cancelled ad adds none.
                play.Type("MainPanel.OnGetFreeGift", "MessageBox.OnCancelButtonClicked");
                Assert.Single(mailBox.Mails);

                string shown = play.Type("MainPanel.OnGetFreeGift", "MessageBox.OnOkButtonClicked");
                Assert.Contains("Your gift has been sent to your mailbox.", shown);
                // The gift is the newest mail. It carries 300 coins and has also reached the
                // client's MailManager.
                Mail gift = mailBox.Mails.Last();
                Assert.Equal("AD_REWARD", gift.FormatId);
                Assert.Contains(gift.Attachments, x => x.AttacmentType == EMailAttachmentType.Coin && x.Count == 300);
                Assert.Contains(GameManager.GetFramework<MailManager>().MailBox.Mails, x => x.Id == gift.Id);
            }
        }

        [Fact]
        public void TheAdBannerOpensTheFacebookPage()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The banner click is checked through the OpenURL line in the typed output.
                Assert.Contains("OpenURL: https://www.facebook.com/examplegamefans", play.Type("MainPanel.OnAdBannerClicked"));
            }
        }

        [Fact]
        public void TheDaysFirstEntryShowsTheDailyLoginThenTheNewsAndALaterOneOnlyTheNews()
        {
            using (var play = Play.PastTheTutorial())
            {

                // The end of the menu's show animation opens the daily login, but only on the
                // first entry of the day.
                string daily = play.Type("MainPanel.OnShowAnimationEnd", "screen");
                Assert.Contains("[DailyLoginPanel(Clone)]", daily);
                // The day is taken from the local clock, so the test passes on whatever day it
                // runs.
                Assert.Contains("LastLoginDayText: " + System.DateTime.Now.Day, daily);
                Assert.Contains("[BulletinPanel(Clone)]", play.Type("DailyLoginPanel.OnCloseButtonClicked", "screen"));

                // A relaunch on the same day skips the daily login and goes straight to the news.
                play.RelaunchAndLogIn();
                string again = play.Type("MainPanel.OnShowAnimationEnd", "screen");
                Assert.DoesNotContain("[DailyLoginPanel(Clone)]", again);
                Assert.Contains("[BulletinPanel(Clone)]", again);
            }
        }

        [Fact]
        public void TheNewsListNewestFirstMarkedNewUntilRead()
        {
            using (var play = Play.PastTheTutorial())
            {
                play.Type("MainPanel.OnShowAnimationEnd", "DailyLoginPanel.OnCloseButtonClicked");

                string first = play.Type("screen");
                // The newer summon event is listed above the older welcome news.
                Assert.True(first.IndexOf("TitleLabel: Summon event") < first.IndexOf("TitleLabel: Welcome to the mines!"));
                Assert.Equal(2, CountOf(first, "NEW"));

                // BulletinListUI#1 is the second entry. Opening it shows its text and clears its
                // NEW mark.
                string read = play.Type("BulletinListUI#1.OnClicked", "screen");
                Assert.Contains("ContentLabel: Dig deep, gather your heroes", read);
                Assert.Equal(1, CountOf(read, "NEW"));

                play.RelaunchAndLogIn();
                // The read mark is still there after a relaunch.
                Assert.Equal(1, CountOf(play.Type("MainPanel.OnShowAnimationEnd", "screen"), "NEW"));
            }
        }

        [Fact]
        public void NoNewsIsSaidSo()
        {
            using (var play = Play.PastTheTutorial())
            {
                // The news route answers with an empty list from now on. The relaunch makes the
                // client fetch news again through it.
                play.Server.Routes["BulletinHandler.RequestNewsSync"] = request => new SimpleJson.JsonObject { { "NewsList", new SimpleJson.JsonArray() } };
                play.RelaunchAndLogIn();

                string shown = play.Type("MainPanel.OnShowAnimationEnd", "DailyLoginPanel.OnCloseButtonClicked", "screen");
                Assert.Contains("There is no news.", shown);
                Assert.DoesNotContain("[BulletinPanel(Clone)]", shown);
            }
        }

        [Fact]
        public void TheInfoBarChangesTheNameAndTheIcon()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // The new name typed into the input field is saved on the server and shown on the
                // info bar.
                string renamed = play.Type("PlayerInfoHUD.OnNameClicked", "type InputField Digger Joe", "EnterPlayerInfoPanel.OnOk", "MessageBox.OnOkButtonClicked", "screen");
                Assert.Contains("Your name has been changed.", renamed);
                Assert.Contains("NameText: Digger Joe", renamed);
                Assert.Equal("Digger Joe", play.Account.Player.Name);

                // Picking a head image and then cancelling leaves the icon empty.
                play.Type("MessageBox.OnOkButtonClicked", "PlayerInfoHUD.OnIconClicked", "RoleHeadImage#2.OnClicked", "ChangePlayerImagePanel.OnCancel");
                Assert.Equal(string.Empty, play.Account.Player.Icon);
                play.Type("PlayerInfoHUD.OnIconClicked", "RoleHeadImage#2.OnClicked");
                // The Id is read before OK, so the saved icon can be compared with the image that
                // was picked.
                int chosen = ((RoleHeadImage)TypedInput.Active("RoleHeadImage")[2]).Id;
                play.Type("ChangePlayerImagePanel.OnOk");
                Assert.Equal(chosen.ToString(), play.Account.Player.Icon);
                Assert.NotEqual(0, chosen);
            }
        }

        [Fact]
        public void AReportMailIsSentUnlessBlank()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                play.Type("MainPanel.OnSettingClicked", "SettingPanel.OnReportMailClicked");

                // A blank report is refused, and nothing is stored on the account.
                Assert.Contains("Please don't send the blank email.", play.Type("ReportMailPanel.OnSendClicked", "MessageBox.OnOkButtonClicked"));
                Assert.Empty(play.Account.ReportMails);

                // The text typed into the field is stored exactly as typed.
                Assert.Contains("Send Success!", play.Type("type InputField The boss ate my miner", "ReportMailPanel.OnSendClicked"));
                Assert.Equal(new[] { "The boss ate my miner" }, play.Account.ReportMails);
            }
        }

        [Fact]
        public void TheWorldRankingListsThePlayersByScore()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // A rival account with a higher score is added to the server's accounts under its
                // player id, so it takes part in the ranking.
                Account rival = Account.Create(play.Server.Tables, "player-rival", "rival", "Rival");
                rival.Data.PvpRankData.Score = 120;
                play.Server.Accounts[rival.Player._id] = rival;

                string shown = play.Type("MainPanel.OnSettingClicked", "SettingPanel.OnRankingClicked", "screen");
                // The search starts at the ranking panel, so the player's name on the info bar is
                // not found first.
                string list = shown.Substring(shown.IndexOf("[UIRankingPanel(Clone)]"));
                Assert.True(list.IndexOf("Name: Rival") < list.IndexOf("Name: " + play.Account.Player.Name));
                // With the rival scoring higher, the player's own row ranks 2.
                Assert.Equal(2, ((UIRankingPanel)TypedInput.Active("UIRankingPanel").Single()).SelfRankDataUI.RankData.Rank);
            }
        }

        [Fact]
        public void ALevelUpShowsItsPanelAndUnlocksTheMenu()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Account account = play.Account;
                account.Player.Exp = 1100; // with the quest's 100: the exp of levels 1 to 4
                // Counting one HeroGetNew event makes the first quest's reward ready to claim.
                QuestHandler.CountEvent(play.Server.Tables, account, EQuestEvent.HeroGetNew, string.Empty, 1);

                string shown = play.Type("MainPanel.OpenQuestPanel", "QuestPanel.OnQuestButtonClicked", "QuestUI#0.OnClicked", "screen");

                // Claiming the quest raises the level from 1 to 5, which announces PvP and unlocks
                // the function lock's button.
                Assert.Contains("LevelOldText: 1", shown);
                Assert.Contains("LevelNewText: 5", shown);
                Assert.Contains("UnlockText: PvP is now open!", shown);
                Assert.True(LockUI().Button.interactable);
                Assert.DoesNotContain("[PlayerLevelUpPanel(Clone)]", play.Type("PlayerLevelUpPanel.OnCloseButtonClicked", "screen"));
            }
        }

        private static MainFunctionLockUI LockUI()
        {
            // Single throws unless exactly one lock component is active.
            return (MainFunctionLockUI)TypedInput.Active("MainFunctionLockUI").Single();
        }

        // How many lines of the screen show that text.
        private static int CountOf(string inScreen, string inText)
        {
            // Trailing whitespace, \r included, is trimmed before the end of each line is matched.
            // Only lines whose value is exactly the text are counted, not lines that hold it
            // inside a longer value.
            return inScreen.Split('\n').Count(x => x.TrimEnd().EndsWith(": " + inText));
        }
    }
}
