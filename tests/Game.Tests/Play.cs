using System;
using System.IO;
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
            EngineLoop.Reset();
            Engine.FreshStatics();
            Engine.FreshPlayer();
            Server = GameServer.Server.Start(0);
            WWWManager.ServerAddress = Server.Address;
            Console.SetOut(_output);
            Scenes.Register();
            SceneManager.LoadScene(scene);
            EngineLoop.RunSeconds(1f);
        }

        public GameServer.Server Server { get; private set; }

        // The game quit and started again: a fresh engine on the same PlayerPrefs and server.
        public void Relaunch()
        {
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

        public void Dispose()
        {
            Console.SetOut(_console);
            Server.Stop();
        }
    }
}
