/*
 * Settings panel. SetMode shows the extra controls only in MAIN mode and sets the music toggle
 * from AudioPlayer's mute flag, and ToggleMusic writes the inverted value back. A present code is
 * trimmed and, unless empty, sent for exchange. On success the field is cleared and the mailbox is
 * synced so the gift mail appears.
 */
using MailSystem;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 設置：音樂開關；遊戲中(MAIN)另有回報信件、禮物序號兌換、世界排行
public class SettingPanel : BaseUiPanel
{
    public enum SettingMode
    {
        TITLE,
        MAIN,
    }

    public Toggle MusicToggle;
    public GameObject MainModeRoot;
    public InputField PresentCodeField;

    public void SetMode(SettingMode inMode)
    {
        MainModeRoot.SetActive(inMode == SettingMode.MAIN);
        // The toggle is on when music is not muted.
        MusicToggle.isOn = !GameManager.GetFramework<AudioPlayer>().IsMusicMute;
    }

    public void ToggleMusic()
    {
        UISound.Button();
        GameManager.GetFramework<AudioPlayer>().IsMusicMute = !MusicToggle.isOn;
    }

    public void OnReportMailClicked()
    {
        UISound.Button();
        CanvasControl.Instance.ShowPanel<ReportMailPanel>(ReportMailPanel.Name);
    }

    public void OnPresentExchangeClicked()
    {
        UISound.Button();
        string code = PresentCodeField.text.Trim();
        // An empty or whitespace-only code sends no request.
        if (code.Length == 0)
        {
            return;
        }

        GameManager.GetFramework<PresentManager>().RequestPresentExchange(code, (inResult, inResponse) =>
        {
            // On failure the typed code stays in the field.
            if (!inResult)
            {
                return;
            }
            PresentCodeField.text = string.Empty;
            // 兌換的禮物以信件送達
            GameManager.GetFramework<MailManager>().RequestMailBoxSync(null);
        });
    }

    public void OnRankingClicked()
    {
        UISound.Button();
        CanvasControl.Instance.ShowPanel<UIRankingPanel>("UIPrefabs/UIRankingPanel");
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
