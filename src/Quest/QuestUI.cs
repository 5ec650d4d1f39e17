/*
 * Displays one quest row and routes a tap according to the quest's state. Refresh stores the quest
 * and paints its texts, masks, icon, progress and rewards; the click handlers and DoGoto act on
 * that stored quest, so Refresh has to run first. A completed quest whose reward is uncollected
 * requests the reward from QuestManager. An unfinished but unlocked quest navigates through
 * QuestGotoHelper, and a locked one shows its progress string in a message box. After a successful
 * collect, OnRefreshCallback lets the owner reload and the main panel rechecks its UI unlocks.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Localization;

namespace Quest
{
    public class QuestUI : MonoBehaviour
    {
        public const string Name = "UIPrefabs/Quest/QuestUI";
        const string DefaultIconName = "QuestIconDefault";

        public System.Action OnRefreshCallback;

        [Header("Content")]
        public Text NameLabel;
        public Text DescLabel;
        public ProgressBarUI ProgressUI;
        public Image IconImage;

        [Header("Indicators")]
        public GameObject CantReceiveMask;
        public GameObject ClearImage;

        [Header("Rewards")]
        public CurrencyUI RewardsCurrencyUI;
        public Text ProgressStrLabel;

        BaseQuest _data;

        public void Refresh(BaseQuest inData)
        {
            _data = inData;

            NameLabel.SetLabel(_data.GetName());
            DescLabel.SetLabel(_data.GetDesc());
            // The mask stays up unless the quest is both completed and unlocked; a completed but
            // still locked quest is masked too.
            CantReceiveMask.SetActive(!_data.IsCompleted() || !_data.IsUnlocked());
            ClearImage.SetActive(_data.IsRewardCollected());

            // An empty icon name falls back to the default quest icon.
            if (!_data.TableData.IconName.Equals(string.Empty))
            {
                IconImage.sprite = Util.SpriteHelper.GetItemSprite(_data.TableData.IconName);
            }
            else
            {
                IconImage.sprite = Util.SpriteHelper.GetItemSprite(DefaultIconName);
            }

            ShowProgress(_data);
            ShowRewards(_data);
        }

        public void OnClicked()
        {
            UISound.Button();

            if (_data == null) { return; }
            // Completed quests with the reward already collected do nothing on tap.
            if (_data.IsCompleted())
            {
                if (!_data.IsRewardCollected())
                {
                    RequestCollectReward();
                }
            }
            else
            {
                if (_data.IsUnlocked())
                {
                    DoGoto();
                }
                else
                {
                    // Locked quests never navigate; the player only sees the current progress
                    // text.
                    MessageBox.ShowMessage(string.Empty, _data.CurrentProgressStr(), null);
                }
            }
        }

        public void OnDetailClicked()
        {
            UISound.Button();

            var qruPanel = CanvasControl.Instance.ShowPanel<QuestRewardDetailUI>("UIPrefabs/Quest/QuestRewardDetailUI");
            qruPanel.Refresh(_data);
        }

        private void RequestCollectReward()
        {
            QuestManager manager = GameManager.GetFramework<QuestManager>();
            manager.RequestCollectReward(_data.Category, _data.Id, (bool inSuccess, ResponseQuestCollectReward response) => {

                // A failed collect does nothing here, with no message and no refresh.
                if (inSuccess)
                {
                    // The success message is skipped when the response reports a level up.
                    if (!response.IsLevelUp)
                    {
                        MessageBox.ShowMessage(string.Empty, WelviraLocalization.Localize("QUEST_COLLECT_REWARD_SUCCESS"), null);
                    }

                    if (OnRefreshCallback != null)
                    {
                        OnRefreshCallback();
                    }

                    // The main panel may not be open, in which case the unlock check is skipped.
                    MainPanel mainPanel = CanvasControl.Instance.FindPanel<MainPanel>();
                    if (mainPanel != null)
                    {
                        mainPanel.CheckUiUnlock();
                    }
                }
            });
        }

        private void ShowProgress(BaseQuest inData)
        {
            // The numeric bar is used only for unlocked quests whose table row is not marked as
            // string progress and whose current and goal values both parse as integers; for
            // example "3" and "10" draw 3 of 10, while a value like "abc" falls through to the
            // text label.
            if (inData.IsUnlocked() && !inData.TableData.IsStringProgress)
            {
                int currentValue = 0;
                int goalValue = 0;
                if (int.TryParse(inData.CurrentValue, out currentValue) && int.TryParse(inData.TableData.GoalValue, out goalValue))
                {
                    ProgressUI.gameObject.SetActive(true);
                    ProgressStrLabel.gameObject.SetActive(false);
                    ProgressUI.SetProgress(currentValue, int.Parse(inData.TableData.GoalValue));
                    return;
                }
            }

        // Every other case hides the bar and shows the progress string instead.
        ProgressUI.gameObject.SetActive(false);
        ProgressStrLabel.gameObject.SetActive(true);
            ProgressStrLabel.SetLabel(inData.CurrentProgressStr());
        }

        private void ShowRewards(BaseQuest inData)
        {
            // The rewards widget is optional on this prefab.
            if (RewardsCurrencyUI == null)
            {
                return;
            }

            RewardsCurrencyUI.Refresh(inData.Rewards, true);
        }

        /// <summary>
        /// 處理任務內容所指定的前往對象。
        /// </summary>
        public void DoGoto()
        {
            // Navigation is skipped when the table gives no target panel or the quest is already
            // completed.
            if (_data.TableData.GotoPanel == null) { return; }
            if (_data.TableData.GotoPanel.Equals(string.Empty)) { return; }
            if (_data.IsCompleted()) { return; }

            // The row's refresh callback and the table's event target are handed to the helper
            // along with the panel name.
            QuestGotoHelper.Goto(_data.TableData.GotoPanel, OnRefreshCallback, _data.TableData.EventTarget);
        }
    }
}
