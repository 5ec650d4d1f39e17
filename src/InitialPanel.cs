/*
 * Drives the title screen from the intro to entering the game. A click starts the fade-out; when
 * it ends, first-time players see the story, and then the SDK login runs. The SDK's player id is
 * passed to PlayerManager's login, which is retried on failure. A successful login stores the
 * player id for push messages, schedules energy notifications and forces name entry if the player
 * has no name, then requests the next scene. _isLoginStart blocks repeated clicks until a failure
 * message clears it, and _isStartGame blocks further logins once one has succeeded.
 */
using Player;
using System;
using System.Collections;
using UnityEngine;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Tutorial;
using Evvovex;
using SyreVik.Push;

public class InitialPanel : BaseUiPanel {
    public static string Name = "UIPrefabs/InitialPanel";
    public InitialAnimationEventReceiver AnimEventReceiver;
    public UnityEngine.UI.Text Info;
    public GameObject LoginWindow;

    public const string IS_FIRST_GAME = "IS_FIRST_GAME";

    private bool _isStartGame;
    private bool _isLoginStart;
    private int _loginFailedCount;

    public Animator InitalPanelAnimator;
	// Use this for initialization
	void Start () 
    {
        UICommon.SetActive(LoginWindow, false);

        // Requests made through WWWManager show the waiting panel before they are sent and hide it
        // again after the response.
        WWWManager wwwManager = GameManager.GetFramework<WWWManager>();
        wwwManager.RegisterBeforeRequest(() => {
            UIControl.EnableWaitingPanel(true);
        });
        wwwManager.RegisterAfterResponse(() => {
            UIControl.EnableWaitingPanel(false);
        });

        _isStartGame = false;
        _isLoginStart = false;
	}

    public void ShowLoginWindow()
    {
        if (_isLoginStart) return;
        
        //此判定是為了修正AnimationEvent會跑兩次的問題
        InitialAnimationEventReceiver recevier = this.gameObject.transform.GetComponentInChildren<InitialAnimationEventReceiver>();
        if (recevier.IsEnd == false)
        {
            return;
        }

        // Each time the window opens, the retry count starts again from zero.
        _loginFailedCount = 0;
        UICommon.SetActive(LoginWindow, true);
    }

    /// <summary>
    /// 指定ID或是name登入
    /// </summary>
    /// <param name="inFormattedId"></param>
    public void Login(string inFormattedId)
    {
        Login(AccountType.DEFAULT, inFormattedId);
    }
    public void Login(Player.AccountType inType, string inFormattedId)
    {
        if (_isStartGame)
        {
            return;
        }

        GameManager.GetFramework<PlayerManager>().Login(inType, inFormattedId, (inAccount) =>
        {
            if (inAccount == null)
            {
                // Counts 0 to 2 each trigger a retry, so one call can make up to four login
                // attempts before the failure message appears and the count is reset.
                if (_loginFailedCount < 3)
                {
                    _loginFailedCount++;
                    Login(inType, inFormattedId);
                }
                else
                {
                    ShowLoginFailed("LOGIN_FAILED_MSG".Localize());
                    _loginFailedCount = 0;
                }
            }
            else
            {
                // Set before the follow-up steps, so any later Login call returns at once.
                _isStartGame = true;
                GameManager.GetFramework<ServerPushManager>().RequestSavePlayerId(inAccount.Player._id);
                ScheduleEnergyNotify();
                this.CheckIfNoName(this.OnCheckNameDone);
            }
        });
    }

    /// <summary>
    /// 登入logo按鈕
    /// </summary>
    public void OnLoginButtonClicked()
    {
        if (_isLoginStart)
        {
            return;
        }

        ProcessFadeOut();
    }
    /// <summary>
    /// 快速登入快捷
    /// </summary>
    public void AccountLogin()
    {
        Debug.Log("AccountLogin: show evvovex login");
        EvvovexSdk.Login((success, response) =>
        {
            if (success)
            {
                Debug.Log("login success! playerId = " + response.PlayerId);
                Login(AccountType.EVVOVEX, response.PlayerId);
            }
            else
            {
                ShowLoginFailed(string.Format("Login Failed! errorCode:{0}", response.ResultCode));
            }
        });
    }

    /// <summary>
    /// 圖片淡出
    /// </summary>
    public void ProcessFadeOut()
    {
        UISound.Play("decision22");
        if (InitalPanelAnimator != null)
        {
            AnimEventReceiver.FadeOutEndCallback = OnFadeOutEnd;
            InitalPanelAnimator.SetTrigger("fadeout");
        }

        // Set even when there is no animator, so further clicks on the logo are ignored until a
        // login failure clears the flag.
        _isLoginStart = true;
    }

    void OnFadeOutEnd()
    {
        GameAnalysisManager.LogNewUserProgress(NewUserProgress.P2_Title, LogAction.Finished);
        UICommon.SetActive(LoginWindow, false);
        if(IsFirstGame())
        {
            GameAnalysisManager.LogNewUserProgress(NewUserProgress.P3_Story, LogAction.Start);
            // The flag is written before the story plays, so the story appears only on the first
            // run, even if the player leaves it unfinished.
            PlayerPrefs.SetInt(IS_FIRST_GAME, 1);
            ShowStory(() => {
                GameAnalysisManager.LogNewUserProgress(NewUserProgress.P3_Story, LogAction.Finished);
                AccountLogin();
            });
        }
        else
        {
            AccountLogin();
        }
    }

    /// <summary>
    /// 中间有一个登入过程，但是登入后，需要判定是否有取名字
    /// 没有名字强制取名
    /// </summary>
    void CheckIfNoName(System.Action inCheckDoneCallback)
    {
        string nickname = GameManager.GetFramework<PlayerManager>().InfoHelper.GetName();
        if (string.IsNullOrEmpty(nickname))
        {
            GameAnalysisManager.LogNewUserProgress(NewUserProgress.P4_PickName, LogAction.Start);
            var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<EnterPlayerInfoPanel>(EnterPlayerInfoPanel.Name);
            panel.SetCloseButton(false);
            panel.Caller = typeof(InitialPanel);

            // Entering the game waits until the name panel closes, because this callback runs from
            // that panel's AfterClose.
            panel.OnCloseCallback = () =>
            {
                GameAnalysisManager.LogNewUserProgress(NewUserProgress.P4_PickName, LogAction.Finished);
                if (inCheckDoneCallback != null)
                    inCheckDoneCallback();
            };
        }
        else if (inCheckDoneCallback != null)
        {
            inCheckDoneCallback();
        }
    }

    void OnCheckNameDone()
    {
        GameAnalysisManager.LogNewUserProgress(NewUserProgress.P5_EnterGameScene, LogAction.Start);
        EntryPointHelper.SendEvent(EntryEvent.UI_GO_NEXT_SCENE, "TestGame1");
    }
    
    /// <summary>
    /// 設置（登入畫面）
    /// </summary>
    public void OnSettingClicked()
    {
        UISound.Button();
        var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<SettingPanel>("UIPrefabs/SettingPanel");
        panel.SetMode(SettingPanel.SettingMode.TITLE);
    }

    /// <summary>
    /// 是不是第一次登入
    /// </summary>
    /// <returns></returns>
    bool IsFirstGame()
    {
        // A missing key returns 0, which counts as the first game.
        int value = PlayerPrefs.GetInt(IS_FIRST_GAME, 0);
        return value == 0;
    }

    void ShowStory(System.Action inFinishedCallback)
    {
        var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<StoryPanel>("UIPrefabs/Tutorial/StoryPanel");
        if (panel != null)
        {
            panel.Refresh(inFinishedCallback);
        }
    }

    void ScheduleEnergyNotify()
    {
        EnergyNotification.Instance.Init();

        // One notification is scheduled for each of the three daily energy quest times.
        EnergyNotification.QuestTimeNotify(Quest.EDailyQuestId.EnergyTime1, ENotifyId.EnergyQuestTime1);
        EnergyNotification.QuestTimeNotify(Quest.EDailyQuestId.EnergyTime2, ENotifyId.EnergyQuestTime2);
        EnergyNotification.QuestTimeNotify(Quest.EDailyQuestId.EnergyTime3, ENotifyId.EnergyQuestTime3);
    }

 

    void ShowLoginFailed(string inMessage)
    {
        MessageBox.ShowMessage(string.Empty, string.Format(inMessage), ()=> 
        {
            // Started on the canvas controller rather than on this panel, because the coroutine
            // waits for this object to go inactive, and a Unity coroutine stops when its own
            // object is deactivated.
            SyreVik.UUI.CanvasControl.Instance.StartCoroutine(ProcessReOpenPanel());
        });

        _isLoginStart = false;
    }

    IEnumerator ProcessReOpenPanel()
    {
        this.ClosePanel();

        // Waits frame by frame until closing has deactivated the object. It then hides the login
        // window, enables the animator and reactivates the panel so the intro plays again.
        while (this.gameObject.activeSelf == true)
        {
            yield return new WaitForEndOfFrame();
        }

        UICommon.SetActive(LoginWindow, false);
        InitalPanelAnimator.enabled = true;
        this.gameObject.SetActive(true);
    }
}
