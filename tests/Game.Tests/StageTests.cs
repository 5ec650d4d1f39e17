/*
 * Plays stages through Play: EnterStage builds a board, taps dig or walk, and timed waits let the
 * stage's own updates move the boss, the scrolling screen and the result pages. State is read from
 * the live stage, the Map singleton, GameStageManager and framework managers, and from the server
 * account for energy, coin, exp and progress. Tunnel and BeatTheTutorialBoss are the shared moves,
 * and the boss helper relies on the tutorial board described above. A fresh login runs the
 * tutorial stage, while PastTheTutorial runs normal stage 1 on the same board.
 */
using GameServer;
using GameStage;
using SyreVik.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Jobs G1–G3, G7–G13: a stage played from RoleSelectPanel's GameStart to its result pages and back.
    // The tutorial stage (0) and stage 1 begin with the same board (Patterns.csv p1, bottom row first): column 0 open,
    // (1,0) dirt, (1,1) coal mine, (1,2) open, (2,0) stamina spring, (2,1) chest; the tutorial's boss stands at (9,1).
    // Partner skills, which dig by themselves, stay still in the tutorial stage.
    public class StageTests
    {
        // Digs a tunnel along row y from column x0 to x1 (a block that holds out is tapped again), ending next to x1.
        private static void Tunnel(Play play, int inY, int inFromX, int inToX)
        {
            // Goes column by column from inFromX to inToX. A cell with no block or an open one is
            // skipped, and a block gets at most five taps, so one that never breaks cannot stall
            // the test.
            for (int x = inFromX; x <= inToX; x++)
            {
                for (int tries = 0; tries < 5 && play.BlockAt(x, inY) != null && play.BlockAt(x, inY).GridNode.IsBlocked; tries++)
                {
                    play.Tap(x, inY);
                }
            }
        }

        // In the tutorial stage: along row 3 until the boss (column 9) comes forward, then taps until it falls.
        private static void BeatTheTutorialBoss(Play play)
        {
            // Row 3 is dug up to column 6, after which the boss comes forward during the
            // five-second wait.
            Tunnel(play, 3, 1, 6);
            play.Type("wait 5");
            // Taps up to 120 times at one fixed screen point and stops as soon as the boss is
            // dead. The eight-second wait lets the result pages appear.
            for (int i = 0; i < 120 && !play.Stage.BossRole.IsDead; i++)
            {
                play.Type("tap 540 -60");
            }
            play.Type("wait 8");
        }

        [Fact]
        public void StartingAStageBuildsTheBoardSpawnsThePartyAndShowsTheHud()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");

                // A login past the tutorial gets NormalGameStage here, while a fresh login gets
                // TutorialGameStage for the same entry.
                Assert.IsType<NormalGameStage>(play.Stage);
                // The board holds 32 × 5 = 160 real blocks, and (1,0) is the dirt block with table
                // id "2".
                Assert.Equal(32 * 5, Map.Instance.Generator.RealBlocksMap.Count);
                Assert.Equal("2", play.BlockAt(1, 0).BlockTableData.Id);
                Assert.Equal(Map.GameState.RUNNING, Map.Instance.State);
                // The leader is role type "1" with one partner, and the party starts at column 0,
                // row 0.
                Assert.Equal("1", play.Stage.LeaderRole.RoleData.RoleInfo.Type);
                Assert.Single(play.Stage.PartnerRoles);
                Assert.Equal(new Vector2(0, 0), play.Stage.NowNode.Coordinate);
                string screen = play.Type("screen");
                Assert.Contains("StageText: Mossy Tunnel 1-1", screen);
                Assert.Contains("NameText: Thief", screen);
                // Entering charges the stage's energy, leaving 30 − 4 = 26.
                Assert.Equal(30 - 4, play.Account.Data.Player.Energy);
            }
        }

        [Fact]
        public void TappingABlockWalksNextToItAndDigsItForItsStaminaCost()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                int stamina = play.Stage.CurrentDigSta;

                // The party walks next to (1,0) and digs it. Dirt costs 2 stamina, and breaking it
                // lifts the mist from (2,0) behind it.
                play.Tap(1, 0);

                Assert.True(play.BlockAt(1, 0).IsBroken);
                Assert.False(play.BlockAt(1, 0).GridNode.IsBlocked);
                Assert.Equal(stamina - 2, play.Stage.CurrentDigSta);
                Assert.False(play.BlockAt(2, 0).Mist);
            }
        }

        [Fact]
        public void ANuggetOfABrokenMineIsPickedUpIntoTheRunsCoins()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");

                // Tapping the coal mine at (1,1) moves the party to (0,1) beside it, and the
                // nugget adds 10 coins to the run's Currency.
                play.Tap(1, 1);

                Assert.Equal(new Vector2(0, 1), play.Stage.NowNode.Coordinate);
                Assert.Equal(10, GameStageManager.Instance.Currency.Coin);
            }
        }
    
        [Fact]
        public void LeavingThroughThePausePanelShowsTheFailurePageWithTwoTipsAndItsExitsWork()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");

                // Pausing sets Time.timeScale to 0.
                string paused = play.Type("GameHUD.Pause", "screen");
                Assert.Contains("[PausePanel(Clone)]", paused);
                Assert.Equal(0f, Time.timeScale);
                string failed = play.Type("PausePanel.BackToMain", "wait 3", "screen");

                Assert.Contains("[ResultFailedPanel(Clone)]", failed);
                Assert.Contains("LeftTipTitle: ", failed);
                // The tip title must be looked-up text, not the raw TIPS_NAME key.
                Assert.DoesNotContain("LeftTipTitle: TIPS_NAME", failed);
                BaseGameStage failedStage = play.Stage;
                // Restart builds a new stage instance and charges energy again: 30 − 4 − 4 = 22.
                play.Type("ResultFailedPanel.Restart", "wait 5");
                Assert.NotSame(failedStage, play.Stage);
                Assert.Equal(30 - 4 - 4, play.Account.Player.Energy);
                // BackToMain on the failure page leads to MainPanel.
                string main = play.Type("GameHUD.Pause", "PausePanel.BackToMain", "wait 3", "ResultFailedPanel.BackToMain", "wait 3", "screen");
                Assert.Contains("[MainPanel(Clone)]", main);
            }
        }
    
        [Fact]
        public void TheBossComesForwardIsBeatenWithinItsTimeAndDropsItsChest()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                // The tutorial's first message is on screen from the start.
                Assert.Contains("MessageText: Tap a block next to your hero to dig it.", play.Type("screen"));
                // Digging row 3 to column 6 brings the Goblin King forward, and the five-second
                // wait lets the boss fight start.
                Tunnel(play, 3, 1, 6);
                string boss = play.Type("wait 5", "screen");
                Assert.Contains("NameText: Goblin King  LV:5", boss);
                Assert.Contains("MessageText: Tap the boss to attack it before the time runs out.", boss);
                Assert.True(play.Stage.IsBossFightStart);

                BeatTheTutorialBoss(play);

                Assert.True(play.Stage.BossRole.IsDead);
                // The beaten boss leaves one gold box in DropManager, and the victory and box
                // panels open.
                Assert.Equal(1, GameManager.GetFramework<Drop.DropManager>().GoldBoxCount);
                string victory = play.Type("screen");
                Assert.Contains("[ResultVictory(Clone)]", victory);
                Assert.Contains("[OpenBoxPanel(Clone)]", victory);
            }
        }

        [Fact]
        public void AVictoryOpensAChestClearsTheStageSavesTheRunAndFinishesTheTutorial()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                // A fresh login enters the tutorial stage.
                Assert.IsType<TutorialGameStage>(play.Stage);
                BeatTheTutorialBoss(play);
                Account account = play.Account;
                int coin = account.Player.Coin;

                // Box #0 is opened and the message after it is confirmed, and the wait lets the
                // item panel show.
                play.Type("OpenBoxPanel.OnBoxClicked BoxUI#0", "MessageBox.OnOkButtonClicked", "wait 2");
                Assert.Contains("[GetItemPanel(Clone)]", play.Type("screen"));
                string clear = play.Type("GetItemPanel.ClosePanel", "OpenBoxPanel.OnCloseButtonClicked", "wait 2", "screen");
                Assert.Contains("[ClearStagePanel(Clone)]", clear);
                play.Type("ClearStagePanel.OnCloseButtonClicked", "wait 5");

                // The expected cash is written as 100 − 30, and coin only has to rise by at least
                // 50. PassedAdventureStageId 0 records the tutorial stage, and the tutorial is
                // marked finished.
                Assert.Equal(100 - 30, account.Player.Cash);
                Assert.True(account.Player.Coin >= coin + 50);
                Assert.Equal(0, account.Player.PassedAdventureStageId);
                Assert.True(account.Data.Tutorial.TutorialFinished);
                Assert.Contains("[MainPanel(Clone)]", play.Type("ResultPanel.BackToMain", "wait 3", "screen"));
            }
        }

        [Fact]
        public void FallingBehindTheScrollingScreenInTheTutorialPausesAndRestartsIt()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                BaseGameStage first = play.Stage;

                // Fifteen seconds without digging pause the tutorial stage with timeScale 0.
                string paused = play.Type("wait 15", "screen");

                Assert.Contains("[TutorialPausePanel(Clone)]", paused);
                Assert.Contains("Do not fall behind!", paused);
                Assert.Equal(0f, Time.timeScale);
                // Confirming restarts the stage, giving a new instance with timeScale back at 1.
                play.Type("TutorialPausePanel.OnConfirmClicked", "wait 5");
                Assert.NotSame(first, play.Stage);
                Assert.Equal(1f, Time.timeScale);
            }
        }
    
        [Fact]
        public void ThePausePanelMutesTheMusicAndContinues()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");

                play.Type("GameHUD.Pause");
                SyreVik.UUI.CanvasControl.Instance.FindPanel<PausePanel>().BgmToggle.isOn = false; // the touch on the music toggle, then its handler
                play.Type("PausePanel.ToggleMusic");
                // The mute reaches the framework's AudioPlayer, and Continue closes the pause and
                // restores timeScale 1.
                Assert.True(GameManager.GetFramework<AudioPlayer>().IsMusicMute);
                string resumed = play.Type("PausePanel.Continue", "screen");

                Assert.DoesNotContain("[PausePanel(Clone)]", resumed);
                Assert.Equal(1f, Time.timeScale);
            }
        }

        [Fact]
        public void APortalLeadsToTheNextSectionAndTheExitPortalAsksBeforeLeaving()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");
                // Row 3 is dug to column 14 and then row 4 at column 14, bringing the party next
                // to the portals at (15,4) and (15,3).
                Tunnel(play, 3, 1, 14);
                Tunnel(play, 4, 14, 14);

                // The portal at (15,4) asks before leaving. After a cancel, the portal at (15,3)
                // moves the run to section 2 once the wait is over.
                string asked = play.Tap(15, 4);

                Assert.Contains("Leave the stage now?", asked);
                play.Type("MessageBox.OnCancelButtonClicked");
                play.Tap(15, 3);
                string changed = play.Type("wait 5", "screen");

                Assert.Contains("StageText: Mossy Tunnel 2-1", changed);
                Assert.Equal("2", Map.Instance.GameStartDatas.StageBlockData.NowSection);
                Assert.Equal(Map.GameState.RUNNING, Map.Instance.State);
            }
        }

        [Fact]
        public void TheExitPortalEndsTheRunAsQuitWhichStillGivesTheStagesExperience()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");
                Tunnel(play, 3, 1, 14);
                Tunnel(play, 4, 14, 14);
                int exp = play.Account.Player.Exp;

                // LengthText reads 13 after the tunnels, and the result later shows NowLengthText
                // 14.
                Assert.Contains("\n  LengthText: 13", play.Type("screen"));
                play.Tap(15, 4);
                // Confirming the leave stops the map.
                play.Type("MessageBox.OnOkButtonClicked", "wait 5");

                Assert.Equal(Map.GameState.STOP, Map.Instance.State);
                // After a quit the pages come in order: the box panel, a message, the clear-stage
                // panel, then the result.
                string result = play.Type("OpenBoxPanel.OnCloseButtonClicked", "MessageBox.OnOkButtonClicked", "wait 3", "ClearStagePanel.OnCloseButtonClicked", "wait 5", "screen");
                Assert.Contains("NowLengthText: 14", result);
                // The quit still adds 4 exp, while PassedAdventureStageId is −1, so the stage is
                // not recorded as passed.
                Assert.Equal(exp + 4, play.Account.Player.Exp);
                Assert.Equal(-1, play.Account.Player.PassedAdventureStageId);
            }
        }
    
        [Fact]
        public void TheRunFailsWhenTheBossOutlastsItsTwentySeconds()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");
                // A tunnel along row 2 to column 22 leads on to the boss, and twelve seconds later
                // the fight has started.
                Tunnel(play, 2, 1, 22);
                play.Type("wait 12");
                Assert.True(play.Stage.IsBossFightStart);

                // Twenty-five more seconds run past the boss's twenty-second limit, so the leader
                // dies and the failure page opens.
                string failed = play.Type("wait 25", "screen");

                Assert.True(play.Stage.LeaderRole.IsDead);
                Assert.Contains("[ResultFailedPanel(Clone)]", failed);
            }
        }

        [Fact]
        public void ACannonBreaksTheRowAheadAndABombTheBlocksAroundIt()
        {
            using (Play play = Play.PastTheTutorial())
            {
                play.EnterStage("1", "2");
                // Row 2 to column 8 and then (8,1) bring the party next to the cannon at (8,0).
                Tunnel(play, 2, 1, 8);
                Tunnel(play, 1, 8, 8);

                play.Tap(8, 0); // Cannon Right
                play.Type("wait 2");
                // The cannon opens columns 9 to 12 of row 0.
                Assert.All(new[] { 9, 10, 11, 12 }, x => Assert.False(play.BlockAt(x, 0).GridNode.IsBlocked));

                play.Tap(13, 0); // Bomb
                play.Type("wait 2");
                // The bomb at (13,0) opens two cells along the row and two up the column.
                Assert.All(new[] { play.BlockAt(14, 0), play.BlockAt(15, 0), play.BlockAt(13, 1), play.BlockAt(13, 2) }, x => Assert.False(x.GridNode.IsBlocked));
            }
        }

        [Fact]
        public void APathLeadsAroundBlockedCellsAndWalkingCostsNoStamina()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                int stamina = play.Stage.CurrentDigSta;

                // (1,2) is open, so the party walks round through column 0 instead of digging
                // (1,0) or (1,1), which stay blocked, and stamina does not change.
                play.Tap(1, 2);

                Assert.Equal(new Vector2(1, 2), play.Stage.NowNode.Coordinate);
                Assert.True(play.BlockAt(1, 0).GridNode.IsBlocked);
                Assert.True(play.BlockAt(1, 1).GridNode.IsBlocked);
                Assert.Equal(stamina, play.Stage.CurrentDigSta);
            }
        }

        [Fact]
        public void ADigNeedsTheStaminaItCostsElseTheBlockHolds()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                // One stamina is below the 2 that a dirt block costs.
                play.Stage.CurrentDigSta = 1;

                play.Tap(1, 0);

                Assert.True(play.BlockAt(1, 0).GridNode.IsBlocked);
                Assert.Equal(1, play.Stage.CurrentDigSta);
                // The not-enough-stamina clip is found on one of the AudioPlayer's AudioSources.
                Assert.Contains(GameManager.GetFramework<AudioPlayer>().GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "rrd_sta_not_enough");
                // the tutorial stage pauses on it
                Assert.Contains("[TutorialPausePanel(Clone)]\n  MessageText: You are out of stamina.", play.Type("screen"));
            }
        }

        [Fact]
        public void AStaminaSpringGivesBackHalfTheTeamsStamina()
        {
            using (Play play = new Play())
            {
                play.FirstLogin();
                play.EnterStage("1", "2");
                // (1,0) is dug first so the spring at (2,0) can be reached, and stamina is read
                // after that dig.
                play.Tap(1, 0);
                int stamina = play.Stage.CurrentDigSta;

                play.Tap(2, 0);

                // The spring adds half of TotalDigSta with integer division, so a total of 25
                // would add 25 × 50 / 100 = 12. The spring's cell is open afterwards.
                Assert.Equal(stamina + play.Stage.TotalDigSta * 50 / 100, play.Stage.CurrentDigSta);
                Assert.False(play.BlockAt(2, 0).GridNode.IsBlocked);
            }
        }
    }
}
