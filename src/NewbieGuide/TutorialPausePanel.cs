/*
 * Freezes the game with a message on an out-of-screen or out-of-stamina event in the tutorial
 * stage. On confirm it unfreezes, ends the current stage and restarts it with the same start data.
 */
using GameStage;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

namespace NewbieGuide
{
    // 教學關卡中跑出畫面或體力用完時暫停遊戲，確認後重新開始教學關卡
    public class TutorialPausePanel : BaseUiPanel
    {
        public enum ETutorialPauseEvent
        {
            OutScreen,
            OutStamina,
        }

        public Text MessageText;

        private ETutorialPauseEvent _event;

        public void Refresh(string inMessage, ETutorialPauseEvent inEvent)
        {
            _event = inEvent;
            MessageText.text = inMessage;
            // Scaled time stops here, so Time.timeScale must be set back to 1 before the stage
            // restarts.
            Time.timeScale = 0f;
            if (inEvent == ETutorialPauseEvent.OutScreen)
            {
                // 不再重複通知，重新開始時會再註冊
                Map.Instance.UnRegisterOutScreenEvent();
            }
        }

        public void OnConfirmClicked()
        {
            UISound.Button();
            Debug.Log("Tutorial pause(" + _event + ") confirmed, restart the tutorial stage.");
            Time.timeScale = 1f;
            ClosePanel();

            GameStageManager gameStageManager = GameStageManager.Instance;
            // The stage is ended before RestartGame reuses its saved GameStartData.
            Map.Instance.OnGameOver();
            gameStageManager.RestartGame(gameStageManager.GameStartData);
        }
    }
}
