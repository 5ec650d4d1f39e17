using SyreVik.Framework;

namespace Prompt
{
    /// <summary>
    /// 提示(紅點、徽章)事件的廣播：以 GameManager 的事件 "EventPrompt" + 類型名稱 (如 "EventPromptQuestUpdate") 送出，
    /// 提示UI以 GameManager.Instance.RegisterEvent 收聽。
    /// </summary>
    public static class PromptDispatcher
    {
        public const string EventPrefix = "EventPrompt";

        public static void Send(EPromptType inType, object inData)
        {
            GameManager.Instance.SendMessage(EventPrefix + inType, inData);
        }
    }
}
