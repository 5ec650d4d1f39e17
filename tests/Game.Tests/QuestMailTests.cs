/*
 * Checks quests, the mailbox and present codes through Play sessions, and through the server's
 * handlers directly. Count feeds quest events straight into QuestHandler.CountEvent, so a test
 * sets progress without playing for it, then looks at the quest panel. One test runs a bare server
 * without a client to pin down how each quest kind counts and how a new day resets daily quests.
 * The mail tests compare three copies of the mailbox: the server account, the client's MailManager
 * and the URL-escaped copy in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using GameServer;
using MailSystem;
using Player;
using Quest;
using SyreVik.Framework;
using SyreVik.Util;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs Q1–Q5, L1–L5, P1: quests, the mailbox and present codes; and the quest kinds, mail and present rules they rest on.
    public class QuestMailTests
    {
        private static void Count(Play inPlay, EQuestEvent inEvent, int inValue)
        {
            // An empty target is used, so only quests that need no target are counted.
            QuestHandler.CountEvent(inPlay.Server.Tables, inPlay.Account, inEvent, string.Empty, inValue);
        }

        [Fact]
        public void TheQuestPanelShowsItsPagesAndTabsCompletedFirstWithTheResetCountdown()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Count(play, EQuestEvent.Summon, 1);
                Count(play, EQuestEvent.Summon, 1);
                // After three summon events, the Summoner quest is complete.
                Count(play, EQuestEvent.Summon, 1);

                string main = play.Type("MainPanel.OpenQuestPanel", "QuestPanel.OnQuestButtonClicked", "screen");
                Assert.Contains("NameLabel: Summoner", main);
                // Completed quests are listed above unfinished ones.
                Assert.True(main.IndexOf("NameLabel: Summoner") < main.IndexOf("NameLabel: A New Friend"));
                // Main quests show no reset countdown; the daily tab below does.
                Assert.DoesNotContain("LeftTimeText", main);

                // The toggle is set and the tab handler is called with true, as a click on the tab
                // would do.
                string daily = play.Type("Toggle#1.set_isOn true", "QuestPanel.OnTabValueChanged true", "screen");
                Assert.Contains("NameLabel: Daily Dig", daily);
                Assert.Contains("LeftTimeText: Time left: ", daily);

                string achievements = play.Type("QuestPanel.OnBackButtonClicked", "QuestPanel.OnAchievementButtonClicked", "screen");
                Assert.Contains("NameLabel: Tunnel Runner", achievements);
                // The achievements list holds no daily quests.
                Assert.DoesNotContain("Daily Dig", achievements);
            }
        }

        [Fact]
        public void CollectingACompletedQuestGivesItsRewardsAndALevelUp()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Account account = play.Account;
                // The HeroGetNew event completes "A New Friend" (Main quest 1), which becomes row
                // #0.
                Count(play, EQuestEvent.HeroGetNew, 1);

                // Clicking a completed row collects its rewards.
                string shown = play.Type("MainPanel.OpenQuestPanel", "QuestPanel.OnQuestButtonClicked", "QuestUI#0.OnClicked", "screen");

                Assert.Contains("[PlayerLevelUpPanel(Clone)]", shown);
                Assert.Contains("LevelNewText: 2", shown);
                Assert.Equal(2, account.Player.Level);
                // Both server and client show level 2. Cash is 110, and item "301" reaches 7.
                Assert.Equal(110, account.Player.Cash);
                Assert.Equal(2, GameManager.GetFramework<PlayerManager>().PlayerInfo.Level);
                Assert.Equal(7, account.Data.ItemDatas.Find(x => x.Id == "301").Count);
                // A non-empty RewardCollectedTime marks the reward as collected.
                Assert.NotEqual(string.Empty, account.Quests.Query((int)EQuestCategory.Main, 1).RewardCollectedTime);
                Assert.DoesNotContain("A New Friend", shown);
                Assert.Contains("ProgressText: 2/2", shown); // the level quest, counted by the level-up
            }
        }

        [Fact]
        public void AnUnfinishedQuestLeadsToItsScreenAndALockedOneTellsItsLevel()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                play.Type("MainPanel.OpenQuestPanel", "QuestPanel.OnQuestButtonClicked");

                // Unfinished rows lead to their screens: row #3 to summoning, row #2 to stage
                // info.
                Assert.Contains("[SummonPanel(Clone)]", play.Type("QuestUI#3.OnClicked", "screen"));
                Assert.Contains("[StageInfoPanel(Clone)]", play.Type("QuestUI#2.OnClicked", "screen"));

                play.Type("QuestPanel.OnBackButtonClicked", "QuestPanel.OnAchievementButtonClicked");
                Assert.Contains("[ChaosShrinePanel(Clone)]", play.Type("QuestUI#1.OnClicked", "screen"));
                Assert.Contains("[HeroicTrialPanel(Clone)]", play.Type("QuestUI#2.OnClicked", "screen"));
                Assert.Contains("[RoleDetailPanel(Clone)]", play.Type("Toggle#1.set_isOn true", "QuestPanel.OnTabValueChanged true", "QuestUI#0.OnClicked", "screen"));
                // Locked tabs only show their unlock level: 3 for tab 2, 5 for tab 3. Each message
                // box is closed before the next click.
                Assert.Contains("MessageBox: Unlocks at level 3.", play.Type("Toggle#2.set_isOn true", "QuestPanel.OnTabValueChanged true", "QuestUI#0.OnClicked"));
                Assert.Contains("MessageBox: Unlocks at level 5.", play.Type("MessageBox.OnOkButtonClicked", "Toggle#3.set_isOn true", "QuestPanel.OnTabValueChanged true", "QuestUI#0.OnClicked"));
            }
        }

        [Fact]
        public void AQuestDetailShowsItsRewards()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                string detail = play.Type("MainPanel.OpenQuestPanel", "QuestPanel.OnQuestButtonClicked", "QuestUI#0.OnDetailClicked", "screen");

                Assert.Contains("QuestNameLabel: A New Friend", detail);
                // The reward detail shows three attachment rows.
                Assert.Equal(3, TypedInput.Active("MailAttachmentUI").Count);
                Assert.DoesNotContain("[QuestRewardDetailUI(Clone)]", play.Type("QuestRewardDetailUI.OnCloseButtonClicked", "screen"));
            }
        }

        [Fact]
        public void ProgressCarriedByAResponseCompletesAQuestWithAPrompt()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Collecting the welcome mail gives a role. The reply carries the quest progress,
                // and the client shows a prompt for the completed quest.
                string shown = play.Type("MainPanel.OpenMailBoxPanel", "MailUI#0.OnMailClicked", "MailContentUI.OnCollectButtonClicked");

                Assert.Contains("MessageBox: Quest complete: A New Friend", shown);
                Assert.True(GameManager.GetFramework<QuestManager>().GetQuest(EQuestCategory.Main, 1).IsCompleted());
                // The value is read from the client's QuestManager, so it shows that the progress
                // reached the client through the reply.
                Assert.Equal("4", GameManager.GetFramework<QuestManager>().GetQuest(EQuestCategory.HeroAchievement, 2).CurrentValue);
            }
        }

        [Fact]
        public void ASkillLevelUpCountsTowardsItsAchievementOnTheQuestPanel()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Role 0 is set to level 3 on the account before the skill level-up.
                play.ChangeAccount(account => account.Data.Roles[0].Level = 3);
                play.Type("MainPanel.OpenRolePanel", "RolePanel.SelectRole 1", "RolePanel.ShowCurrentRoleDetail", "RoleDetailPanel.SkillLevelup SkillUI#0");

                Assert.Equal("1", GameManager.GetFramework<QuestManager>().GetQuest(EQuestCategory.HeroAchievement, 3).CurrentValue);
                // Client and server count the same single level-up.
                Assert.Equal("1", play.Account.Quests.Query((int)EQuestCategory.HeroAchievement, 3).CurrentValue);
                string shown = play.Type("RoleDetailPanel.OnCloseButtonClicked", "MainPanel.OpenQuestPanel", "QuestPanel.OnAchievementButtonClicked", "Toggle#1.set_isOn true", "QuestPanel.OnTabValueChanged true", "screen");
                Assert.Contains("ProgressText: 1/3", shown);
            }
        }

        [Fact]
        public void TheFourQuestKindsCountTheirEventsAndPeriodicQuestsStartAgain()
        {
            // A bare server without a client. It is stopped in finally, even when an assertion
            // fails.
            Server server = Server.Start(0);
            try
            {
                Account account = Account.Create(server.Tables, "p", "p", "P");
                Func<EQuestEvent, string, int, List<QuestProgress>> count = (e, target, value) => QuestHandler.CountEvent(server.Tables, account, e, target, value);

                // counter: +1 an event, capped at the goal
                for (int i = 0; i < 3; i++)
                    count(EQuestEvent.Summon, string.Empty, 7);
                // Each counter event adds 1, so three events with value 7 give "3", not 21.
                Assert.Equal("3", account.Quests.Query((int)EQuestCategory.Main, 4).CurrentValue);
                // A fourth event returns no Main progress, because the quest is already capped at
                // its goal.
                Assert.Empty(count(EQuestEvent.Summon, string.Empty, 1).FindAll(x => x.QuestCategory == (int)EQuestCategory.Main));

                // accumulate: + the event's value, capped
                count(EQuestEvent.CollectElement, string.Empty, 60);
                Assert.Equal("60", account.Quests.Query((int)EQuestCategory.BattleAchievement, 4).CurrentValue);
                count(EQuestEvent.CollectElement, string.Empty, 60);
                // Accumulate adds the event's value: 60, then 60 + 60 = 120, which is capped at
                // 100.
                Assert.Equal("100", account.Quests.Query((int)EQuestCategory.BattleAchievement, 4).CurrentValue);

                // updater: set to the event's value, only for its target
                count(EQuestEvent.HeroLevel, "2", 5);
                // An event for target "2" leaves the quest for target "1" at 0.
                Assert.Equal("0", account.Quests.Query((int)EQuestCategory.HeroAchievement, 1).CurrentValue);
                count(EQuestEvent.HeroLevel, "1", 4);
                // The updater sets the value outright: 4.
                Assert.Equal("4", account.Quests.Query((int)EQuestCategory.HeroAchievement, 1).CurrentValue);

                // time period: complete only inside its hours
                DateTime now = DateTime.Now;
                // The window "[0:0]" never completes.
                Assert.False(QuestCreator.Create(EQuestEvent.EnergyTime, new DailyQuestTableData { GoalValue = "[0:0]" }).IsCompleted());
                // A window from the current hour to 23 completes only if the hour is below 23, so
                // the expected value follows the clock.
                Assert.Equal(now.Hour < 23, QuestCreator.Create(EQuestEvent.EnergyTime, new DailyQuestTableData { GoalValue = "[" + now.Hour + ":23]" }).IsCompleted());

                // a new day starts the daily quests again, not the others
                Assert.Equal("1", account.Quests.Query((int)EQuestCategory.Daily, 2).CurrentValue);
                // Moving the last check back a day makes the next event reset the daily quests.
                account.QuestsCheckedTime = now.AddDays(-1);
                count(EQuestEvent.PvpStartBattle, string.Empty, 1);
                // The daily quest goes back to 0, while Main quest 4 keeps its 3.
                Assert.Equal("0", account.Quests.Query((int)EQuestCategory.Daily, 2).CurrentValue);
                Assert.Equal("3", account.Quests.Query((int)EQuestCategory.Main, 4).CurrentValue);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TheMailboxListsMailsNewestFirstAndKeepsACopyInPlayerPrefs()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Mail news = new Mail { Type = EMailType.GroupMail };
                // The text is stored under "English", and that is the text the mailbox shows.
                news.MailDatas["English"] = new MailData { Subject = "Mine news", Sender = "The Guild", Content = "The deep caves are open." };
                MailHandler.SendMail(play.Account, news);

                string box = play.Type("MainPanel.OpenMailBoxPanel", "screen");

                // The new mail is listed above the welcome mail.
                Assert.True(box.IndexOf("SubjectText: Mine news") < box.IndexOf("SubjectText: Welcome!"));
                Assert.Equal(2, GameManager.GetFramework<MailManager>().NewMailCount);
                // PlayerPrefs holds the mailbox URL-escaped, so it is unescaped before it is
                // searched.
                Assert.Contains("Mine news", WWW.UnEscapeURL(PlayerPrefs.GetString(MailManager.LocalMailBoxKey, string.Empty)));
            }
        }

        [Fact]
        public void ReadingAMailShowsItsTextAndCountsItViewed()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                string shown = play.Type("MainPanel.OpenMailBoxPanel", "MailUI#0.OnMailClicked", "screen");

                Assert.Contains("ContentText: Welcome to the mines! Here is a small gift to help you start.", shown);
                Assert.Contains("CollectionButtonText: Collect", shown);
                // Opening the only mail brings the new-mail count to 0 and saves Viewed in the
                // local copy.
                Assert.Equal(0, GameManager.GetFramework<MailManager>().NewMailCount);
                Assert.Contains("\"Viewed\":true", WWW.UnEscapeURL(PlayerPrefs.GetString(MailManager.LocalMailBoxKey, string.Empty)));
            }
        }

        [Fact]
        public void CollectingAMailGivesItsAttachmentsAndShowsTheNewRole()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Account account = play.Account;
                // Collecting closes the content panel and shows the role that came as an
                // attachment.
                string shown = play.Type("MainPanel.OpenMailBoxPanel", "MailUI#0.OnMailClicked", "MailContentUI.OnCollectButtonClicked", "screen");

                Assert.Contains("HeroNameText: Elementalist", shown);
                Assert.DoesNotContain("[MailContentUI(Clone)]", shown);
                Assert.Contains(account.Data.Roles, x => x.Type == "4");
                Assert.Equal(6000, account.Player.Coin);
                // The client's coins match the server's 6000, so the reply updated both sides.
                Assert.Equal(6000, GameManager.GetFramework<PlayerManager>().PlayerInfo.Coin);
                Assert.Contains(GameManager.GetFramework<PlayerManager>().AccountData.Roles, x => x.Type == "4");
                Assert.True(account.MailBox.Mails[0].IsCollected);
            }
        }

        [Fact]
        public void CollectingAllGivesEveryMailsAttachments()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Account account = play.Account;
                // A second welcome mail with 50 cash attached.
                MailHandler.SendMail(account, new Mail { Type = EMailType.SystemMail, FormatId = "WELCOME", Attachments = { new MailAttachment { AttacmentType = EMailAttachmentType.Cash, Count = 50 } } });

                string shown = play.Type("MainPanel.OpenMailBoxPanel", "MailBoxPanel.OnAllReceiveButtonClicked");

                Assert.Contains("MessageBox: All attachments collected!", shown);
                // Collect all pays both mails: cash reaches 150, and coins reach 6000 from the
                // welcome mail.
                Assert.Equal(150, account.Player.Cash);
                Assert.Equal(6000, account.Player.Coin);
                Assert.True(GameManager.GetFramework<MailManager>().MailBox.Mails.TrueForAll(x => x.IsCollected));
                // Closing the message shows the new hero.
                Assert.Contains("HeroNameText: Elementalist", play.Type("MessageBox.OnOkButtonClicked", "screen"));
            }
        }

        [Fact]
        public void DeletingAReadMailRemovesItsRow()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                Account account = play.Account;
                MailHandler.SendMail(account, new Mail { Type = EMailType.SystemMail, FormatId = "WELCOME" });

                // Row #0 is opened, then closed, then deleted. One mail remains on the server, in
                // the client and on screen.
                string shown = play.Type("MainPanel.OpenMailBoxPanel", "MailUI#0.OnMailClicked", "MailContentUI.OnCloseButtonClicked", "MailUI#0.OnDeleteButtonClicked", "screen");

                Assert.Single(account.MailBox.Mails);
                Assert.Single(GameManager.GetFramework<MailManager>().MailBox.Mails);
                Assert.Single(TypedInput.Active("MailUI"));
                Assert.Contains("SubjectText: Welcome!", shown);
            }
        }

        [Fact]
        public void APresentCodeBringsItsMailOnceAndAnUnknownCodeIsRefused()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // The code is typed into the settings input and sent as a present exchange.
                string first = play.Type("MainPanel.OnSettingClicked", "InputField.set_text WELCOME2026", "SettingPanel.OnPresentExchangeClicked");
                Assert.Contains("MessageBox: Code accepted! Your present is in the mailbox.", first);
                Assert.Contains(GameManager.GetFramework<MailManager>().MailBox.Mails, x => x.Type == EMailType.PresentMail && x.GetLocalizeMailData("English").Subject == "A gift for you");

                // The same code is refused a second time.
                Assert.Contains("MessageBox: You have already used this code.", play.Type("MessageBox.OnOkButtonClicked", "InputField.set_text WELCOME2026", "SettingPanel.OnPresentExchangeClicked"));
                Assert.Contains("MessageBox: This code is not valid.", play.Type("MessageBox.OnOkButtonClicked", "InputField.set_text NOCODE", "SettingPanel.OnPresentExchangeClicked"));
                // Only the welcome mail and the one present are in the box.
                Assert.Equal(2, play.Account.MailBox.Mails.Count);
            }
        }
    }
}
