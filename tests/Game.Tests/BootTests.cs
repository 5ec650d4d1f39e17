/*
 * Drives the game from its title scene through login by typing commands into a Play session and
 * reading back the text it prints, then checks the client's managers and the test server's
 * accounts against that text. Each test builds its own Play inside a using block, so the session
 * is disposed when the test ends, even when an assertion fails.
 */
using Player;
using SyreVik.Framework;
using Xunit;

namespace Game.Tests
{
    // Jobs B1–B5: from the title scene to the main menu.
    public class BootTests
    {
        [Fact]
        public void TheTitleSceneShowsTheInitialPanel()
        {
            using (var play = new Play())
            {
                Assert.Contains("[InitialPanel(Clone)]", play.Type("screen"));
            }
        }

        [Fact]
        public void AFirstLaunchTellsTheStoryTakesANameAndReachesTheMainMenu()
        {
            using (var play = new Play())
            {
                // On a first launch, logging in and ending the fade-out leads to the story panel
                // rather than the main menu.
                string story = play.Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd", "screen");
                Assert.Contains("[StoryPanel(Clone)]", story);

                play.Type("StoryPanel.OnSkipClicked");
                // Clearing the name field and pressing OK must bring up the empty-name prompt
                // instead of sending a name.
                Assert.Contains("Please enter your name.", play.Type("EnterPlayerInfoPanel.OnClear", "EnterPlayerInfoPanel.OnOk"));
                // Dismisses the prompt, takes a random name, submits it, closes the box the submit
                // opens, and waits two game seconds for the main menu to arrive.
                play.Type("MessageBox.OnOkButtonClicked", "EnterPlayerInfoPanel.OnRandomNameButton", "EnterPlayerInfoPanel.OnOk", "MessageBox.OnOkButtonClicked", "wait 2");

                string name = GameManager.GetFramework<PlayerManager>().InfoHelper.GetName();
                Assert.False(string.IsNullOrEmpty(name));
                // The name the client holds must match the one the test server stored on the
                // account.
                Assert.Equal(name, play.Account.Data.Player.Name);
                string screen = play.Type("screen");
                Assert.Contains("[MainPanel(Clone)]", screen);
                Assert.Contains("NameText: " + name, screen);
            }
        }

        [Fact]
        public void ASecondLaunchGoesStraightToTheMainMenu()
        {
            using (var play = new Play())
            {
                // FirstLogin creates the account and Relaunch starts the game again, so this login
                // reuses the stored account.
                play.FirstLogin();
                play.Relaunch();

                string shown = play.Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd", "wait 2", "screen");

                Assert.DoesNotContain("P3_Story", shown);
                Assert.DoesNotContain("[EnterPlayerInfoPanel(Clone)]", shown);
                Assert.Contains("[MainPanel(Clone)]", shown);
                // Only one account may exist afterwards, which shows the second launch did not
                // register again.
                Assert.Single(play.Server.Accounts);
            }
        }

        [Fact]
        public void ARefusedLoginIsRetriedThenReported()
        {
            using (var play = new Play())
            {
                int tries = 0;
                // The login route now counts each call and always refuses it, so the count shows
                // how often the client asks before it gives up.
                play.Server.Routes["PlayerHandler.Login"] = request => { tries++; throw new GameServer.ServerError(SyreVik.Network.NetworkErrorCode.ERR_ACCOUNT_FAILED, "LOGIN_FAILED_MSG"); };

                string shown = play.Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd", "StoryPanel.OnSkipClicked", "wait 5");

                // Four calls must all fall within the five game seconds waited above; the error
                // text is then shown and the player stays logged out.
                Assert.Equal(4, tries);
                Assert.Contains("Login failed. Please try again.", shown);
                Assert.False(GameManager.GetFramework<PlayerManager>().IsLogin);
            }
        }

        [Fact]
        public void TheTalkTestSceneStartsTheTutorialTalk()
        {
            // This test starts the session in the TalkTest scene instead of the title scene.
            using (var play = new Play(Scenes.TalkTest))
            {
                Assert.Contains("[TalkPanel(Clone)]", play.Type("screen"));
            }
        }
    }
}
