using System;
using System.Globalization;
using System.IO;
using GameStage;
using Player;
using SyreVik.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
    // A game played from the start, as a player at the console would: a fresh engine, PlayerPrefs and game server,
    // the start's scenes, and typed input. What the game prints (Debug.Log, message boxes, `screen`) is kept in Output.
    public sealed class Play : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public Play(string scene = Scenes.Title)
        {
            // Engine loop and statics are reset first, so nothing from an earlier Play's scenes
            // carries into this one.
            EngineLoop.Reset();
            Engine.FreshStatics();
            Engine.FreshPlayer();
            Time.timeScale = 1f; // the engine keeps it, and a game left paused would stop the next
            Server = GameServer.Server.Start(0);
            // Set before the scene loads, so the title's first requests go to this server.
            WWWManager.ServerAddress = Server.Address;
            // Redirected before the first scene, so boot output lands in Output too. Dispose
            // restores the previous writer.
            Console.SetOut(_output);
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineLoop.RunSeconds(1f);
        }

        public GameServer.Server Server { get; private set; }

        // The game quit and started again: a fresh engine on the same PlayerPrefs and server.
        public void Relaunch()
        {
            // Unlike the constructor, there is no FreshPlayer: the earlier launch's PlayerPrefs
            // stay, and so does the server with its accounts.
            EngineLoop.Reset();
            Engine.FreshStatics();
            WWWManager.ServerAddress = Server.Address;
            SceneManager.LoadScene(Scenes.Title);
            EngineLoop.RunSeconds(1f);
        }

        public string Output
        {
            get { return _output.ToString(); }
        }

        // Each line as typed at the start; returns what the game printed meanwhile.
        public string Type(params string[] lines)
        {
            // The length is taken before the lines run, so only what they print is returned and
            // earlier Output is left out.
            int from = _output.GetStringBuilder().Length;
            foreach (string line in lines)
            {
                TypedInput.Execute(line);
            }
            return Output.Substring(from);
        }

        // The boot of a first launch, from the title to the main menu: login, story, a random name.
        public string FirstLogin()
        {
            return Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd",
                "StoryPanel.OnSkipClicked", "EnterPlayerInfoPanel.OnRandomNameButton", "EnterPlayerInfoPanel.OnOk",
                "MessageBox.OnOkButtonClicked", "wait 2");
        }

        // A first launch, then the tutorial counted done on the server (with any other change a test needs) and the game
        // started again up to the main menu.
        public static Play PastTheTutorial(Action<GameServer.Account> change = null)
        {
            Play play = new Play();
            play.FirstLogin();
            // The change is made on the server, then ChangeAccount relaunches so the client loads
            // it.
            play.ChangeAccount(account =>
            {
                account.Data.Tutorial.TutorialFinished = true;
                change?.Invoke(account);
            });
            return play;
        }

        // The logged-in player's account on the server.
        public GameServer.Account Account
        {
            // Works only once a login has filled PlayerInfo, since the lookup is by that id.
            get { return Server.Accounts[GameManager.GetFramework<PlayerManager>().PlayerInfo._id]; }
        }

        // The game started again, and a player the server knows logs in from the title to the main menu.
        public string RelaunchAndLogIn()
        {
            Relaunch();
            return Type("InitialPanel.OnLoginButtonClicked", "InitialAnimationEventReceiver.OnFadeoutAnimationEnd", "wait 2");
        }

        // The server's copy of the account changed as a test needs, then the game started again and logged in to load it.
        public void ChangeAccount(Action<GameServer.Account> change)
        {
            // Only the server copy changes here. The running client keeps its own data until the
            // relaunch below.
            change(Account);
            RelaunchAndLogIn();
        }

        // The typed name of the active RoleIconUI showing that hero: on the team panel, or on the stage's HUD.
        public string RoleIcon(string roleType, bool onTheHud = false)
        {
            // The index counts every active RoleIconUI, panel and HUD alike, hence the filter.
            // With no match, FindIndex gives -1 and the name ends in #-1.
            int n = TypedInput.Active("RoleIconUI").FindIndex(x => ((RoleIconUI)x).Role != null && ((RoleIconUI)x).Role.Type == roleType
                && (x.GetComponentInParent<GameHUD>() != null) == onTheHud);
            return "RoleIconUI#" + n;
        }

        // From the main menu into the first stage of chapter 1 with these heroes, the first leading, past the party's jump-in.
        public void EnterStage(params string[] roleTypes)
        {
            Type("MainPanel.StartGame", "StageSelectPanel.OnSelect 1", "StageInfoPanel.OnEnter StageListItemUI#0", "RoleSelectPanel.OnEditorTeam");
            if (TypedInput.Active("TalkPanel").Count > 0)
            {
                Type("TalkPanel.OnSkipClicked"); // the tutorial's talk covers the team until it is skipped
            }
            foreach (string roleType in roleTypes)
            {
                Type("EditorialTeamPanel.OnRoleSelect " + RoleIcon(roleType));
            }
            Type("EditorialTeamPanel.OnConfirmClicked", "RoleSelectPanel.GameStart", "wait 5");
        }

        // The stage being played, and a block of its board by column and row.
        public BaseGameStage Stage
        {
            get { return GameStageManager.Instance.GameStage; }
        }

        public Block BlockAt(int x, int y)
        {
            return Map.Instance.GetBlock(new Vector2(x, y));
        }

        // Taps block (x,y) where it is now (the board scrolls) and waits for the walk and the dig.
        public string Tap(int x, int y)
        {
            // Read at each tap: the board scrolls, so a stored position would miss.
            Vector3 at = BlockAt(x, y).transform.position;
            // The invariant culture keeps the decimal point a dot whatever the machine's locale,
            // so the typed line parses the same everywhere.
            return Type(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", at.x, at.y), "wait 1");
        }

        public void Dispose()
        {
            // The console is restored before the server stops, so nothing printed after this is
            // captured.
            Console.SetOut(_console);
            Server.Stop();
        }
    }
}
