/*
 * Boots the game scene: it adds debug menus on awake, then on Start waits for
 * TableDataManager.Initial, preloads sprites behind a waiting panel and either logs in or shows
 * the main UI. Login retries until it gets an account, then shows the UI and wraps every
 * WWWManager request in the waiting panel. ShowUI opens the main panels, requests quest and news
 * syncs, and starts the tutorial. Once the news panel flow finishes, the bulletin image data is
 * written to disk at most once per instance. Background music stays off until the tutorial is
 * finished.
 */
using SyreVik.Framework;
using SyreVik.Util;
using SyreVik.UUI;
using Evvovex;

using UnityEngine;
using System.Collections;
using GameStage;
using Prompt;
using System.IO;
using SimpleJson;
using SyreVik.Push;
using UnityEngine.UI;

public class TestGame1EntryPoint : BaseEntryPoint
{
    private bool _isLoading;
    /// <summary>
    /// Set after the first successful write so SaveImageData writes the file only once per
    /// instance.
    /// </summary>
    private bool _isSave;

    protected override void OnAwake()
    {
        GameAnalysisManager.LogNewUserProgress(NewUserProgress.P5_EnterGameScene, LogAction.Finished);
        GameManager.GetFramework<GUIMenuManager>().AddGuiMenu(new DebugGuiMenuTestGame());
        GameManager.GetFramework<GUIMenuManager>().AddGuiMenu(new DebugGuiTutorialTest());
        GameManager.GetFramework<GUIMenuManager>().AddGuiMenu(new DebugGuiDailyQuest());
        GameManager.GetFramework<GUIMenuManager>().AddGuiMenu(new DebugGuiMenuAds());
    }

    void Start()
    {
        // Everything below runs only after Initial invokes this callback, so the frame rate, panel
        // hook and preload all wait on it.
        GameManager.GetFramework<TableDataManager>().Initial (delegate
        {
            Application.targetFrameRate = 30;

            // Times the span from here to the preload callback, covering only the sprite preload.
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

            UIControl.EnableWaitingPanel(true);


            CanvasControl.Instance.OnShowPanelCallback = OnShowPanelCheck;
            GameAnalysisManager.LogNewUserProgress(NewUserProgress.P6_ResourceLoading, LogAction.Start);
            Util.SpriteHelper.Prelaod(delegate
                {
                    GameAnalysisManager.LogNewUserProgress(NewUserProgress.P6_ResourceLoading, LogAction.Finished);
                    watch.Stop();
                    Debug.Log("PreloadResources spend [" + watch.ElapsedMilliseconds + "] ms");
                    UIControl.EnableWaitingPanel(false);

                    // Chooses the next step only after the preload finishes, so UI panels never
                    // open before sprites are ready.
                    if (GameManager.GetFramework<Player.PlayerManager>().IsLogin == false)
                        Login();
                    else
                        ShowUI();
                });
            // Runs right after Prelaod is called, not inside its callback, using the tutorial
            // state at that moment.
            EvvovexSdk.SetPgToolsActive(GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
        });
    }
    private void OnShowPanelCheck(string inPanelName)
    {
        // Runs on every panel show, so the tools follow the current stage: on while no game stage
        // is started, off during one.
        EvvovexSdk.SetPgToolsActive(!GameManager.GetFramework<GameStageManager>().IsGameStarted);
    }

    IEnumerator ProcessWaitLoading(System.Action inFinishedCallback)
    {
        // Checks once per frame and invokes the callback only after _isLoading is false; a null
        // callback is skipped.
        while (_isLoading)
            yield return new WaitForEndOfFrame();

        if (inFinishedCallback != null)
            inFinishedCallback();
    }

    void Login()
    {
        GameManager.GetFramework<Player.PlayerManager>().Login(delegate(Player.AccountData inAccount)
        {
            // A null account leads to another Login call, so this repeats until an account
            // arrives.
            if (inAccount == null)
                Login();
            else
            {
                ShowUI();
                WWWManager wwwManager = GameManager
                                            .GetFramework<WWWManager>();

                // These hooks are registered only after a successful login, showing the waiting
                // panel for the length of each request.
                wwwManager.RegisterBeforeRequest(delegate
                {
                    UIControl.EnableWaitingPanel(true);
                });
                
                wwwManager.RegisterAfterResponse(delegate
                {
                    UIControl.EnableWaitingPanel(false);
                });
            }
        });
    }

    void ShowUI()
    {
        GameManager.GetFramework<Bulletin.BulletinManager>()
            .RequestNewsSync(null);
        // SaveImageData runs only when the news panel flow completes its callback, not when ShowUI
        // returns.
        GameManager.GetFramework<Bulletin.BulletinManager>().ProcessNewsPanel(delegate 
            {
                SaveImageData();
            });
       
        Debug.Log("ShowUI");
        CanvasControl.Instance.ShowPanel<MainPanel>("UIPrefabs/main/MainPanel");
        CanvasControl.Instance.ShowPanel<PlayerInfoHUD>("UIPrefabs/PlayerInfo");

		GameManager.GetFramework<Quest.QuestManager> ().RequestProgressSync (null);
        PromptDispatcher.Send(EPromptType.HeroUpdate, null);

		GameManager.GetFramework<TutorialManager> ().StartTutorial ();

        PlayBgm();
    }

    private void PlayBgm()
    {
        // No music change at all until the tutorial is finished.
        if (GameManager.GetFramework<TutorialManager>().IsTutorialFinished == false)
            return;
        // If "main" is already playing, nothing is done, so the track does not restart; any other
        // clip, or none, leads to a stop and a looping "main".
        if (GameManager.GetFramework<AudioPlayer>().PlayingMusicClipName != null)
        {
            if (GameManager.GetFramework<AudioPlayer>().PlayingMusicClipName.Equals("main") == false)
            {
                GameManager.GetFramework<AudioPlayer>().StopMusic();
                GameManager.GetFramework<AudioPlayer>().PlayMusic("main", true);
            }
        }
        else
        {
            GameManager.GetFramework<AudioPlayer>().StopMusic();
            GameManager.GetFramework<AudioPlayer>().PlayMusic("main", true);
        }
    }

    void OnDestroy()
    {
        GameManager.GetFramework<GameStageManager>().DestroyGameStage();
    }

    public void SaveImageData()
    {
        if (_isSave == false)
        {
            UIControl.EnableWaitingPanel(true);
            
            Debug.Log("save post data :" + Bulletin.BulletinManager.ImageData.NewsDatas.Count);
            //save post image data
            using (StreamWriter sw = new StreamWriter(Bulletin.BulletinManager.FileName))
            {
                
                JsonObject jsonObject = JsonSerializer.s_JsonSerializer.SerializeToJson( Bulletin.BulletinManager.ImageData);
                
                sw.Write(jsonObject.ToString());
            }
            _isSave = true;
            UIControl.EnableWaitingPanel(false);
        }
    }
}
