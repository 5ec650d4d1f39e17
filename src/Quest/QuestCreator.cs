/*
 * Picks the quest subclass for an event type and initialises it with the given table row before
 * returning it; an event type not listed yields null and creates nothing.
 */
namespace Quest {
	// 依任務事件建立任務：計次、累加、更新為事件數值、時段
	public static class QuestCreator {
		public static BaseQuest Create(EQuestEvent inEvent, BaseQuestTableData inData) {
			BaseQuest quest;
			switch (inEvent) {
				case EQuestEvent.StageClearCount:
				case EQuestEvent.NormalStageClearCount:
				case EQuestEvent.LongStageClearCount:
				case EQuestEvent.ChaosTrialClearCount:
				case EQuestEvent.HeroricTrialClearCount:
				case EQuestEvent.HeroLevelUp:
				case EQuestEvent.HeroSkillLevelUp:
				case EQuestEvent.HeroRankUp:
				case EQuestEvent.HeroRarityUp:
				case EQuestEvent.HeroGetNew:
				case EQuestEvent.HeroEquip:
				case EQuestEvent.Summon:
				case EQuestEvent.DailyComplete:
				case EQuestEvent.WeeklyComplete:
				case EQuestEvent.PvpStartBattle:
					// Several events share one subclass; the event itself is not stored, only the
					// table row passed to Init.
					quest = new QuestProgressCounter();
					break;
				case EQuestEvent.CollectElement:
				case EQuestEvent.PvpCollectElement:
					quest = new QuestProgressAccumulate();
					break;
				case EQuestEvent.PlayerLevel:
				case EQuestEvent.NormalStageClear:
				case EQuestEvent.HeroLevel:
				case EQuestEvent.HeroSkillLevel:
				case EQuestEvent.HeroRank:
				case EQuestEvent.HeroRarity:
				case EQuestEvent.HeroCount:
				case EQuestEvent.PvpCastleLevel:
					quest = new QuestProgressUpdater();
					break;
				case EQuestEvent.EnergyTime:
					quest = new QuestProgressTimePeriod();
					break;
				default:
					// Callers must check for null, as no quest exists for an event missing from
					// these cases.
					return null;
			}
			quest.Init(inData);
			return quest;
		}
	}
}
