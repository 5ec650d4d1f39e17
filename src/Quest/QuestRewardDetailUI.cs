/*
 * Popup describing one quest. Refresh fills the name and description labels and draws one
 * attachment row per reward, with row i showing reward i.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Player;
using Item;
using SyreVik;
using SyreVik.Localization;
using SyreVik.UUI;
using SyreVik.Util;

namespace Quest {
	public class QuestRewardDetailUI : BaseUiPanel {
		public const string Name = "UIPrefabs/Quest/QuestRewardDetailUI";

		public Text QuestNameLabel;
		public Text QuestDescLabel;
		public MailAttachmentUI MailAttachmentUIPrefab;
		public GridLayoutGroup AttachmentRoot;

		/// <summary>
		/// Set by Refresh; the panel holds no quest until then.
		/// </summary>
		private BaseQuest _data = null;

		public void Refresh(BaseQuest inQuest) {
			_data = inQuest;
			UICommon.SetLabel(QuestNameLabel, _data.GetName());
			UICommon.SetLabel(QuestDescLabel, _data.GetDesc());
			ShowReward(_data);
		}

		public void OnCloseButtonClicked() {
			UISound.ButtonBack ();
			ClosePanel();
		}

		private void ShowReward(BaseQuest inQuest) {
			var attachmentList = AttachmentRoot.gameObject.GetComponentsInChildren<MailAttachmentUI>(MailAttachmentUIPrefab, inQuest.Rewards.Count);
			for (int i = 0; i < attachmentList.Count; ++i) {
				var attachment = attachmentList[i];
				attachment.Refresh(inQuest.Rewards[i]);
			}
		}
	}
}
