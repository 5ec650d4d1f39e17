/*
 * Runs the title scene: it obtains the IAP, push and analytics managers, then after
 * TableDataManager.Initial calls back it logs progress, starts the title music and shows the
 * initial panel. A panel-show hook keeps the platform tools off on the story panel and otherwise
 * ties them to whether a game stage is running. Leaving the scene waits half a second, fades the
 * music, clears all timers and only then moves on.
 */
using SyreVik.Framework;
using SyreVik.Util;
using SyreVik.UUI;
using Evvovex;
using GameStage;
using UnityEngine;
using Quest;
using Prompt;
using Bulletin;
using Player;

public class TitleEntryPoint : BaseEntryPoint
{
    protected override void OnAwake()
    {
        // Only the side effect of obtaining the manager is used; the result is discarded.
        GameManager.GetFramework<IAPManager>();
    }

    void Start()
    {
        GameManager.GetFramework<SyreVik.Push.ServerPushManager>();
        GameManager.GetFramework<GameAnalysisManager>().Init();
        GameAnalysisManager.LogNewUserProgress(NewUserProgress.P1_DateUpdate, LogAction.Start);
        // The P1 finish and P2 start are logged only once table initialization calls back.
        GameManager.GetFramework<TableDataManager>().Initial(delegate
        {
            GameAnalysisManager.LogNewUserProgress(NewUserProgress.P1_DateUpdate, LogAction.Finished);

            GameAnalysisManager.LogNewUserProgress(NewUserProgress.P2_Title, LogAction.Start);
            Application.targetFrameRate = 30;
             
            PlayBGM();

             

            CanvasControl.Instance.OnShowPanelCallback = OnShowPanelCheck;
            CanvasControl.Instance.ShowPanel<InitialPanel>(InitialPanel.Name);
        });
    }

    private void OnShowPanelCheck(string inPanelName)
    {
        // The story panel always turns the tools off, whatever the game stage state is.
        if (inPanelName.Equals("UIPrefabs/Tutorial/StoryPanel"))
        {
            EvvovexSdk.SetPgToolsActive(false);
        }
        else
        {
            EvvovexSdk.SetPgToolsActive(!GameManager.GetFramework<GameStageManager>().IsGameStarted);
        }
    }

    protected override void OnGoToNextScene(string nextScene)
    {
        UIControl.EnableWaitingPanel(true);
        // The 0.5 s wait, then the 0.2 s fade, run before the scene change, so about 0.7 s pass
        // before GoNextScene.
        GameManager.GetFramework<TimerManager>()
            .WaitTime(0.5f,
            delegate
            {
                GameManager
                  .GetFramework<AudioPlayer>()
                  .FadeOutMusic(delegate
                    {
                        // Timers are cleared only after the fade completes, from inside that
                        // callback, and just before the scene switch.
                        GameManager.GetFramework<TimerManager>().DestroyAllTimerControl();
                        GoNextScene();
                    }, duraionTime: 0.2f);
            });
    }

    public void OnTransitionCompleted()
    {
    }

    private void PlayBGM()
    {
        if (GameManager.GetFramework<AudioPlayer>().PlayingMusicClipName != null)
        {
            if (GameManager.GetFramework<AudioPlayer>().PlayingMusicClipName.Equals("title") == false)
            {
                GameManager.GetFramework<AudioPlayer>().StopMusic();
                GameManager.GetFramework<AudioPlayer>().PlayMusic("title", true);
            }
        }
        else
        {
            // Unlike the mismatch branch, no StopMusic is called here because nothing is playing.
            GameManager.GetFramework<AudioPlayer>().PlayMusic("title", true);
        }
    }
}
