/*
 * Quest screen with an entry page and a main page that shows either the quest tabs or the
 * achievement tabs. Choosing a page toggles the page objects and tab groups. The active toggle's
 * QuestToggleUI category then decides which quests are listed, sorted and drawn into row UIs. A
 * coroutine started in Start ticks every second to redraw the reset countdown for daily, weekly
 * and monthly categories, reading reset times from QuestManager.PlayerQuests.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SyreVik;
using SyreVik.UUI;
using SyreVik.Framework;
using SyreVik.Util;
using SyreVik.Localization;
using Prompt;

namespace Quest {
	public class QuestPanel : BaseUiPanel {
		public const string Name = "UIPrefabs/Quest/QuestPanel";

		private enum EPage {
			Entry,
			Quest,
			Achievement,
		}

		public GameObject EntryPage;
		public GameObject MainPage;
		public GameObject CloseButton;
		public GameObject BackButton;
		public Image QuestRoleImage;
		public ToggleGroup AchievementTab;
		public ToggleGroup QuestTab;
		public QuestUI ContentUIPrefab;
		public GridLayoutGroup ContentRoot;
		public ProgressBarUI LeftTimeProgressUI;
		public Text LeftTimeText;
		public QuestUpdatePrompt PromptUI;

		private ToggleGroup _currentToggleGroup;
		private EQuestCategory _currentQuestCategory;
		private QuestManager _questManager;
		/// <summary>
		/// Looked up on first use and cached.
		/// </summary>
		private QuestManager QuestManager { get { return _questManager ?? (_questManager = GameManager.GetFramework<QuestManager>());}}
		
		private void Start() {
			StartCoroutine(ProcessCountdown());
		}

		public void Refresh() {
			ShowPage(EPage.Entry);
		}

		public void OnQuestButtonClicked() {
			UISound.Button ();
			ShowPage(EPage.Quest);
		}

		public void OnAchievementButtonClicked() {
			UISound.Button ();
			ShowPage(EPage.Achievement);
		}

		public void OnCloseButtonClicked() {
			UISound.ButtonBack ();
			ClosePanel();
		}

		public void OnBackButtonClicked() {
			UISound.ButtonBack ();
			ShowPage(EPage.Entry);
		}

		private void ShowPage(EPage inPage) {
			UICommon.SetActive(EntryPage, (inPage == EPage.Entry));
			UICommon.SetActive(CloseButton, (inPage == EPage.Entry));
			UICommon.SetActive(MainPage, (inPage != EPage.Entry));
			UICommon.SetActive(BackButton, (inPage != EPage.Entry));
			// Only one tab group is visible at a time, and both are hidden on the entry page.
			UICommon.SetActive(QuestTab.gameObject, (inPage == EPage.Quest));
			UICommon.SetActive(AchievementTab.gameObject, (inPage == EPage.Achievement));
			OnShow(inPage);
		}

		private void OnShow(EPage inPage) {
			if (inPage == EPage.Entry) {
				RefreshPrompt();
				return;
			}

			if (QuestRoleImage != null) {
				var resource = (inPage == EPage.Quest) ? ("big_role_5") : ("big_role_18");
				QuestRoleImage.sprite = Util.SpriteHelper.GetBigRoleSprite(resource);
			}

			// The chosen group is remembered so that OnTabValueChanged reads the active toggle
			// from the page now shown. The toggle CurrentActive returns must carry a
			// QuestToggleUI, since its category is read directly.
			_currentToggleGroup = (inPage == EPage.Quest) ? QuestTab : AchievementTab;
			var uiToggle = _currentToggleGroup.CurrentActive().GetComponent<QuestToggleUI>();
			ShowList(uiToggle.Category);
		}

		private void RefreshPrompt() {
			if (PromptUI != null) {
				var completedQuests = GameManager.GetFramework<QuestManager>().GetCompletedQuests();
				PromptUI.Execute(completedQuests);
			}
		}

		public void OnTabValueChanged(bool inOn) {
			// Switching tabs also raises an event for the toggle turned off. Only the toggle
			// turned on rebuilds the list.
			if (!inOn)
				return;

			var uiToggle = _currentToggleGroup.CurrentActive().GetComponent<QuestToggleUI>();
			ShowList(uiToggle.Category);

			// Redraws the countdown now rather than waiting up to a second for the next tick.
			OnCountDownEvent();
		}

		private void ShowList(EQuestCategory inCategory) {
			var filteredQuests = GameManager.GetFramework<QuestManager>().GetQuests(inCategory);
			Sort(filteredQuests);
			// One row is requested per filtered quest, and row i shows quest i of the sorted list.
			var questUIList = ContentRoot.gameObject.GetComponentsInChildren<QuestUI>(ContentUIPrefab, filteredQuests.Count);

			for (int i = 0; i < filteredQuests.Count; ++i) {
				var questUI = questUIList[i];
				var quest = filteredQuests[i];
				questUI.Refresh(quest);
				// The callback reads _currentQuestCategory when it runs, so it redraws whichever
				// category is current then; that field is set just after this loop.
				questUI.OnRefreshCallback = () => {
					RefreshPrompt();
					ShowList(_currentQuestCategory);
				};
			}

			_currentQuestCategory = inCategory;
		}

		private void ShowLeftTime(bool inOnOff) {
			LeftTimeProgressUI.gameObject.SetActive(inOnOff);
			LeftTimeText.gameObject.SetActive(inOnOff);
			var localTime = DateTimeHelper.GetLocalTime();
			TimeSpan span = new TimeSpan(0);
			int dimensionInDays = 0;
			switch (_currentQuestCategory) {
				case EQuestCategory.Daily: span = QuestManager.PlayerQuests.DailyNextResetTime - localTime; dimensionInDays = 1; break;
				case EQuestCategory.Weekly: span = QuestManager.PlayerQuests.WeeklyNextResetTime - localTime; dimensionInDays = 7; break;
				case EQuestCategory.Monthly: span = QuestManager.PlayerQuests.MonthlyNextResetTime - localTime; dimensionInDays = DateTime.DaysInMonth(QuestManager.PlayerQuests.MonthlyNextResetTime.Year, QuestManager.PlayerQuests.MonthlyNextResetTime.Month); break;
			}

			// Progress is the percent of the period left. A daily quest with 6 hours to go gives
			// 100 * 21600 / 86400 = 25. The monthly period uses the number of days in the month of
			// the next reset, e.g. 31 for March.
			int dimensionInSeconds = dimensionInDays * 24 * 60 * 60;
			int progressValue = (int)((100f * span.TotalSeconds) / dimensionInSeconds);
			LeftTimeProgressUI.SetProgress(progressValue, 100);
			// Once the reset time has passed, the label is cleared.
			if (span.TotalSeconds > 0) {
				LeftTimeText.text = WelviraLocalization.Localize("PVP_LEFT_TIME_LABEL") + DateTimeHelper.TimeSpanToDateTimeString(span);
			} else {
				LeftTimeText.text = string.Empty;
			}
		}

		private IEnumerator ProcessCountdown() {
			while (true) {
				yield return new WaitForSeconds(1);
				OnCountDownEvent();
			}
		}

		private void OnCountDownEvent() {
			switch (_currentQuestCategory) {
				case EQuestCategory.Daily:
				case EQuestCategory.Weekly:
				case EQuestCategory.Monthly:
					ShowLeftTime(true);
					break;
				default:
					ShowLeftTime(false);
					break;
			}
		}

		// Sort quests: collected last, completed first, then by id
		private void Sort(List<BaseQuest> inQuestList) {
			inQuestList.Sort ((x, y) => {
				// Claimed state is checked first, so a claimed quest sorts after an unfinished,
				// unclaimed one even though it is completed.
				if (x.IsRewardCollected() != y.IsRewardCollected())
					return x.IsRewardCollected() ? 1 : -1;

				if (x.IsCompleted() != y.IsCompleted())
					return x.IsCompleted() ? -1 : 1;
				return x.Id.CompareTo(y.Id);
			});
		}
	}
}
