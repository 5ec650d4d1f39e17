/*
 * Serializable progress for one quest, keyed by category and id. The current value is kept as text
 * and starts at "0".
 */
using UnityEngine;
using System;
using Item;
using SyreVik.Util;

namespace Quest {
	[System.Serializable]
	public class QuestProgress {
		public int QuestCategory;
		public int QuestId;
		public int EventType;
		public string EventTarget = string.Empty;
		public string CurrentValue = "0";
		public string RewardCollectedTime = string.Empty;

		public QuestProgress() {

		}
	}
}
