/*
 * Shows a tutorial talk the first time each tutorial event fires, and ends the tutorial once the
 * server accepts the finish request. StartTutorial registers one handler per talk event, plus the
 * finish event, on GameManager with this manager as owner, then shows the start talk. ShowTalk
 * opens the TalkPanel. FinishTutorial asks PlayerManager to record the finish, and only a
 * successful answer leads to StopTutorial, which unregisters the same events with the same owner.
 */
using System.Collections.Generic;
using Player;
using SyreVik.Framework;
using SyreVik.UUI;

//新手教學: 教學事件第一次發生時顯示該段對話, 教學關卡結算存檔後通知伺服器教學完成
public class TutorialManager : GameFramework
{
    //開始教學時的對話 id
    public const string StartTalkId = "TutorialStart";

    //會顯示對話的教學事件, 對話 id 為事件名稱去掉 "Event" (例如 "TutorialGameStart")
    private static readonly string[] TalkEvents =
    {
        "EventTutorialMainPanelShow",
        "EventTutorialSummonPanelShow",
        "EventTutorialMailBoxPanelShow",
        "EventTutorialMailContentShow",
        "EventTutorialRoleDetailPanelShow",
        "EventTutorialItemAttribPanelShow",
        "EventTutorialMapNodeShow",
        "EventTutorialStageInfoShow",
        "EventTutorialStageDetailShow",
        "EventTutorialRoleSelectShow",
        "EventTutorialEditRolePanel",
        "EventTutorialGameStart",
        "EventTutorialMonsterDead",
        "EventTutorialNuggetDrop",
        "EventTutorialBossComing",
        "EventTutorialBossFightStart",
        "EventTutorialChaneSection",
        "EventTutorialResultPanelShow",
        "EventTutorialOpenBox",
    };

    //教學關卡的結果存到伺服器後, 教學完成
    private const string FinishEvent = "EventTutorialSaveDataToServer";

    /// <summary>
    /// Talk ids already handled; because Add runs before the row check in ShowTalk, an id with no
    /// talk rows is recorded too, and no id is handled twice.
    /// </summary>
    private readonly HashSet<string> _shownTalks = new HashSet<string>();
    /// <summary>
    /// Keeps a second StartTutorial from registering every handler again while the first set is
    /// still active.
    /// </summary>
    private bool _isRunning;

    public bool IsTutorialFinished
    {
        get
        {
            // An account that is not loaded yet counts as not finished.
            AccountData account = GameManager.GetFramework<PlayerManager>().AccountData;
            return account != null && account.Tutorial.TutorialFinished;
        }
    }

    public void StartTutorial()
    {
        if (_isRunning || IsTutorialFinished)
        {
            return;
        }
        _isRunning = true;

        foreach (string eventName in TalkEvents)
        {
            // Since C# 5 each foreach pass has its own eventName, so each delegate strips the
            // prefix of its own event.
            GameManager.Instance.RegisterEvent(eventName, this, delegate { ShowTalk(eventName.Substring("Event".Length)); });
        }
        GameManager.Instance.RegisterEvent(FinishEvent, this, delegate { FinishTutorial(); });

        ShowTalk(StartTalkId);
    }

    private void ShowTalk(string inTalkId)
    {
        //沒有對話的事件不開對話面板
        if (!_shownTalks.Add(inTalkId) || Tutorial.TalkTableData.GetTalk(inTalkId).Count == 0)
        {
            return;
        }

        // A null panel leaves the id recorded, so that talk is not offered again.
        TalkPanel panel = CanvasControl.Instance.ShowPanel<TalkPanel>(TalkPanel.Name);
        if (panel != null)
        {
            panel.Refresh(inTalkId);
        }
    }

    private void FinishTutorial()
    {
        GameManager.GetFramework<PlayerManager>().RequestFinishedTutorial(ETutorialType.Normal, delegate (ResponseFinishTutorial inResponse)
        {
            //失敗時教學繼續, 下次結算存檔再試
            if (inResponse == null || !inResponse.Result)
            {
                return;
            }
            StopTutorial();
        });
    }

    private void StopTutorial()
    {
        foreach (string eventName in TalkEvents)
        {
            GameManager.Instance.UnRegisterEvent(eventName, this);
        }
        GameManager.Instance.UnRegisterEvent(FinishEvent, this);
        // Cleared only after unregistering, so a later StartTutorial can register cleanly.
        _isRunning = false;
    }
}
