/*
 * Holds a static queue of quest-complete messages and shows them one message box at a time. The
 * static constructor runs on first use of the class, so messages are collected only once something
 * touches it, e.g. SetActive. Each box's close callback clears _showing and pulls the next
 * message.
 */
using System.Collections.Generic;
using Quest;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;

namespace Prompt
{
    /// <summary>
    /// 任務完成提示的佇列：收到 QuestComplete 提示時排入；主畫面顯示中 (SetActive(true)) 才以訊息框逐一顯示，關掉一個再顯示下一個。
    /// </summary>
    public static class PromptUIPoolQueue
    {
        /// <summary>
        /// Private key object that serves as the listener identity for the event registration.
        /// </summary>
        private static readonly object _owner = new object();
        private static readonly Queue<string> _messages = new Queue<string>();
        private static bool _active;
        private static bool _showing;
        private static CanvasControl _canvas;   // 顯示中提示框所在的畫布；畫布被銷毀（提示框未按確定就消失）時不再等它

        static PromptUIPoolQueue()
        {
            GameManager.Instance.RegisterEvent(PromptDispatcher.EventPrefix + EPromptType.QuestComplete, _owner, OnQuestComplete);
        }

        public static void SetActive(bool inActive)
        {
            _active = inActive;
            ShowNext();
        }

        private static void OnQuestComplete(object inData)
        {
            foreach (BaseQuest quest in (List<BaseQuest>)inData)
            {
                // Each completed quest becomes one localized message with its name filled in.
                _messages.Enqueue(string.Format(WelviraLocalization.Localize("QUEST_COMPLETE_PROMPT"), quest.GetName()));
            }
            ShowNext();
        }

        private static void ShowNext()
        {
            // Unity's overloaded equality makes a destroyed canvas compare equal to null here.
            if (_showing && _canvas == null)
            {
                _showing = false;
            }
            // Messages wait in the queue while inactive or while a box is open; they are not
            // dropped.
            if (!_active || _showing || _messages.Count == 0)
            {
                return;
            }
            _showing = true;
            _canvas = CanvasControl.Instance;
            MessageBox.ShowMessage(string.Empty, _messages.Dequeue(), () =>
            {
                _showing = false;
                ShowNext();
            });
        }
    }
}
