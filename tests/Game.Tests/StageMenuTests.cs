/*
 * Walks the stage menus: the chapter and stage lists, the stage detail, the Chaos Shrine and
 * Heroic Trial panels and the endless recharge. It reads both the dump text and live UI components
 * found through CanvasControl. Tests that depend on the weekday compute the expected result with
 * IsOpenToday, so they pass on any day. The account is shaped before or between steps through
 * ChangeAccount or PastTheTutorial, and the menu is typed open again after such a change.
 */
using System;
using System.Linq;
using Player;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using Xunit;

namespace Game.Tests
{
    // Jobs S1–S6: the chapters and their stages, the stage detail, the trials (Chaos Shrine, Heroic Trial), the endless recharge.
    public class StageMenuTests
    {
        [Fact]
        public void TheChaptersOpenTheTutorialStageBeforeTheTutorialIsDone()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // Before the tutorial is done, both chapters are listed, but chapter 1 offers only
                // the tutorial stage, Training Mine.
                string chapters = play.Type("MainPanel.StartGame", "screen");
                Assert.Contains("Label: Chapter 1: The Old Mine", chapters);
                Assert.Contains("Label: Chapter 2: The Deep Caves", chapters);

                string stages = play.Type("StageSelectPanel.OnSelect 1", "screen");
                Assert.Contains("StageName: Training Mine", stages);
                Assert.DoesNotContain("Mossy Tunnel", stages);
                Assert.Single(StageItems());
            }
        }

        [Fact]
        public void AfterTheTutorialTheStagesShowBossesClearMarksAndLocksByTheLastPassedStage()
        {
            // PassedAdventureStageId 1 makes Mossy Tunnel the last passed stage.
            using (var play = Play.PastTheTutorial(account => account.Player.PassedAdventureStageId = 1))
            {

                string stages = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "screen");
                Assert.DoesNotContain("Training Mine", stages);
                StageListItemUI[] items = StageItems();
                Assert.Equal(new[] { "Mossy Tunnel", "Deep Tunnel", "Goblin Den" }, items.Select(x => x.StageName.text));
                // With stage 1 passed, stages 1 and 2 can be entered and stage 3 stays locked.
                // Only the passed stage shows its clear mark.
                Assert.Equal(new[] { true, true, false }, items.Select(x => x.EnterButton.interactable));
                Assert.Equal(new[] { true, false, false }, items.Select(x => x.ClearImage.gameObject.activeSelf));
                // Goblin Den, the third entry, shows at least one active enemy icon.
                Assert.Contains(items[2].EnemyIconList, x => x.gameObject.activeSelf);

                // Chapter 2 opens only once the last stage of chapter 1 is passed.
                play.Type("StageSelectPanel.OnSelect 2");
                // Chapter 2 is still closed, so the list keeps showing chapter 1.
                Assert.Equal("Mossy Tunnel", StageItems()[0].StageName.text);
                // Passing stage 3, the last of chapter 1, opens chapter 2. Its first stage can be
                // entered and the second is locked.
                play.ChangeAccount(account => account.Player.PassedAdventureStageId = 3);
                play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 2");
                Assert.Equal(new[] { "Frozen Cavern", "Dragon Lair" }, StageItems().Select(x => x.StageName.text));
                Assert.Equal(new[] { true, false }, StageItems().Select(x => x.EnterButton.interactable));
            }
        }

        [Fact]
        public void TheStageDetailShowsTheStageAndItsDropsAndStartsOrCloses()
        {
            using (var play = Play.PastTheTutorial())
            {

                string detail = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnStageDetail StageListItemUI#0", "screen");
                Assert.Contains("[StageDetailPanel(Clone)]", detail);
                Assert.Contains("StageDescription: Dig through soft earth and clear the slimes.", detail);
                Assert.Contains("EnergyCost: 4", detail);
                // The drop list is checked on the panel's ItemContent children rather than in the
                // text.
                Assert.NotEmpty(CanvasControl.Instance.FindPanel<StageDetailPanel>().ItemContent.GetComponentsInChildren<ItemUI>());

                // Closing removes the detail. Opening it again and starting goes on to the role
                // select for the same stage.
                Assert.DoesNotContain("[StageDetailPanel(Clone)]", play.Type("StageDetailPanel.OnCloseButtonClick", "screen"));
                string started = play.Type("StageInfoPanel.OnStageDetail StageListItemUI#0", "StageDetailPanel.OnStartGame", "screen");
                Assert.DoesNotContain("[StageDetailPanel(Clone)]", started);
                Assert.Contains("StageNameLabel: Mossy Tunnel", started);
            }
        }

        [Fact]
        public void EnteringAStageOpensTheRoleSelect()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                // Before the tutorial, entering the first stage opens the role select for Training
                // Mine with its mission text.
                string shown = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnEnter StageListItemUI#0", "screen");
                Assert.Contains("[RoleSelectPanel(Clone)]", shown);
                Assert.Contains("StageNameLabel: Training Mine", shown);
                Assert.Contains("MissionContentLabel: Dig through to the Goblin King and defeat it.", shown);
            }
        }

        [Fact]
        public void TheChaosShrineOpensTodaysDungeonAtTheDifficultiesOfThePlayersLevel()
        {
            using (var play = new Play())
            {
                play.FirstLogin();

                string shown = play.Type("MainPanel.OpenChaosShrine", "screen");
                Assert.Contains("DungeonNameText: Fire Shrine", shown);
                // The days Mon, Wed, Fri and Sun match IsOpenToday(1, 3, 5, 0) when Sunday counts
                // as 0, and that result predicts whether the Fire Shrine button is interactable
                // today.
                Assert.Contains("DayOfWeekText: Open: Mon、Wed、Fri、Sun", shown);
                Assert.Contains("ChallengeNumText: Challenges: 3/3", shown);
                Assert.Equal(IsOpenToday(1, 3, 5, 0), FindPanel<ChaosShrinePanel>().DungeonUIs[0].Button.interactable);
                // The second dungeon is open on 2, 4, 6 and 0, so on a Sunday both buttons are
                // interactable.
                Assert.Equal(IsOpenToday(2, 4, 6, 0), FindPanel<ChaosShrinePanel>().DungeonUIs[1].Button.interactable);

                // Level 1: "Hard" (level 10) is locked, so picking it keeps "Normal".
                string started = play.Type("ChaosShrinePanel.OnDifficultyUIClicked ChaosShrineDifficultyUI#1", "ChaosShrinePanel.OnStageButtonClicked", "screen");
                Assert.Contains("StageNameLabel: " + (IsOpenToday(1, 3, 5, 0) ? "Fire Shrine I" : "Water Shrine I"), started);

                // Level 10 opens "Hard"; a dungeon closed today cannot be picked.
                play.ChangeAccount(account => account.Player.Level = 10);
                string hard = play.Type("MainPanel.OpenChaosShrine", "ChaosShrinePanel.OnDungeonUIClicked ChaosShrineDungeonUI#1",
                    "ChaosShrinePanel.OnDifficultyUIClicked ChaosShrineDifficultyUI#1", "ChaosShrinePanel.OnStageButtonClicked", "screen");
                // Dungeon #1 can be picked only on its open days. On other days the pick has no
                // effect and Hard starts Fire Shrine II.
                Assert.Contains("StageNameLabel: " + (IsOpenToday(2, 4, 6, 0) ? "Water Shrine II" : "Fire Shrine II"), hard);
            }
        }

        [Fact]
        public void AfterATrialStageTheChaosShrineComesBack()
        {
            using (var play = Play.PastTheTutorial())
            {

                // Spends one challenge by starting a trial stage with the first hero.
                play.Type("MainPanel.OpenChaosShrine", "ChaosShrinePanel.OnStageButtonClicked", "RoleSelectPanel.OnEditorTeam",
                    "EditorialTeamPanel.OnRoleSelect RoleIconUI#0", "EditorialTeamPanel.OnConfirmClicked", "RoleSelectPanel.GameStart", "wait 5");
                // Quitting through the pause and failure pages returns to the Chaos Shrine rather
                // than the main panel, with challenges down from 3 to 2.
                string back = play.Type("GameHUD.Pause", "PausePanel.BackToMain", "wait 3", "ResultFailedPanel.BackToMain", "wait 3", "screen");
                Assert.Contains("[ChaosShrinePanel(Clone)]", back);
                Assert.Contains("ChallengeNumText: Challenges: 2/3", back);
            }
        }

        [Fact]
        public void TrialChallengesRunOutForTheDayAndComeBackTheNextDay()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                play.ChangeAccount(account => account.Data.ChaosShrineProfileData.AllowChallengeNum = 0);
                // With 0 challenges the stage button is refused and the role select never opens.
                string refused = play.Type("MainPanel.OpenChaosShrine", "ChaosShrinePanel.OnStageButtonClicked", "screen");
                Assert.Contains("ChallengeNumText: Challenges: 0/3", refused);
                Assert.Contains("No challenges left today.", refused);
                Assert.DoesNotContain("[RoleSelectPanel(Clone)]", refused);

                // Moving the profile's Date back one day, in the yyyy/MM/dd form, makes the next
                // opening show the full 3 challenges again.
                play.ChangeAccount(account => account.Data.ChaosShrineProfileData.Date = DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd"));
                Assert.Contains("ChallengeNumText: Challenges: 3/3", play.Type("MainPanel.OpenChaosShrine", "screen"));
            }
        }

        [Fact]
        public void TheHeroicTrialRunsOnItsOwnTableAndChallenges()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Zeroing the Chaos Shrine challenges shows that the Heroic Trial keeps a separate
                // count, still 3/3.
                play.ChangeAccount(account => account.Data.ChaosShrineProfileData.AllowChallengeNum = 0);

                string shown = play.Type("MainPanel.OpenHeroicTrial", "screen");
                Assert.Contains("DungeonNameText: Trial of Light", shown);
                Assert.Contains("ChallengeNumText: Challenges: 3/3", shown);
                string started = play.Type("HeroicTrialPanel.OnStageButtonClicked", "screen");
                Assert.Contains("StageNameLabel: " + (IsOpenToday(1, 3, 5, 0) ? "Hero Trial I" : "Dark Trial I"), started);
            }
        }

        [Fact]
        public void TheEndlessRechargeRefillsTheChaptersChallenges()
        {
            using (var play = new Play())
            {
                play.FirstLogin();
                // Chapter 1's endless challenges are set to 0 before the recharge.
                play.ChangeAccount(account => account.Data.EndlessProfileData.GetAllowData(1).AllowChallengeNum = 0);

                string shown = play.Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.ProcessRecharge 1");
                Assert.Contains("MessageBox: Challenges recharged.", shown);
                EndlessAllow allow = play.Account.Data.EndlessProfileData.GetAllowData(1);
                // The recharge refills to 3 and counts one recharge, and the client's
                // PlayerManager holds the refilled count too.
                Assert.Equal(3, allow.AllowChallengeNum);
                Assert.Equal(1, allow.RechargeCount);
                Assert.Equal(3, GameManager.GetFramework<PlayerManager>().AccountData.EndlessProfileData.GetAllowData(1).AllowChallengeNum);

                // After the message is dismissed, a recharge for chapter 9 brings no success
                // message.
                Assert.DoesNotContain("Challenges recharged.", play.Type("MessageBox.OnOkButtonClicked", "StageInfoPanel.ProcessRecharge 9"));
            }
        }

        /// <summary>
        /// Tests whether today's weekday, cast to int, is among the given numbers.
        /// </summary>
        private static bool IsOpenToday(params int[] days)
        {
            return days.Contains((int)DateTimeHelper.TodayOfWeek);
        }

        /// <summary>
        /// Gets the open panel of type T through CanvasControl.
        /// </summary>
        private static T FindPanel<T>() where T : BaseUiPanel
        {
            return CanvasControl.Instance.FindPanel<T>();
        }

        private static StageListItemUI[] StageItems()
        {
            // GetComponentsInChildren without includeInactive skips inactive objects, so only the
            // stage entries that are shown come back, in hierarchy order.
            return FindPanel<StageInfoPanel>().ListContainer.GetComponentsInChildren<StageListItemUI>();
        }
    }
}
