/*
 * Splits completed quests into quests and achievements and sends each count to its PromptUI,
 * either from the QuestUpdate event or a direct Execute call.
 */
using System.Collections.Generic;
using Quest;
using SyreVik.Framework;
using UnityEngine;

namespace Prompt
{
    /// <summary>
    /// 任務面板入口頁的紅點：已完成但未領獎的任務數，分成任務與成就兩個按鈕。
    /// </summary>
    public class QuestUpdatePrompt : MonoBehaviour
    {
        public PromptUI QuestPrompt;
        public PromptUI AchievementPrompt;

        void Awake()
        {
            GameManager.Instance.RegisterEvent(PromptDispatcher.EventPrefix + EPromptType.QuestUpdate, this, OnQuestUpdate);
        }

        void OnDestroy()
        {
            GameManager.Instance.UnRegisterEvent(PromptDispatcher.EventPrefix + EPromptType.QuestUpdate, this);
        }

        public void Execute(List<BaseQuest> inCompletedQuests)
        {
            // Categories at or above BattleAchievement count as achievements and the rest as
            // quests; e.g. 5 completed with 2 achievements shows 3 and 2.
            int achievementCount = inCompletedQuests.FindAll(x => x.Category >= (int)EQuestCategory.BattleAchievement).Count;
            QuestPrompt.Refresh(inCompletedQuests.Count - achievementCount);
            AchievementPrompt.Refresh(achievementCount);
        }

        private void OnQuestUpdate(object inData)
        {
            Execute((List<BaseQuest>)inData);
        }
    }
}
