/*
 * Sends a report mail made of the player's id and the typed text, refusing empty text. When the
 * mail manager calls back, the panel shows whether sending succeeded and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using SyreVik.UUI;
using SyreVik.Framework;
using Player;
using SyreVik.Localization;
using Role;

public class ReportMailPanel : BaseUiPanel {
    public const string Name = "UIPrefabs/Mail/ReportMailPanel";

    public InputField Content;

    public void OnSendClicked()
    {
        var playerInfo = GameManager.GetFramework<PlayerManager>().PlayerInfo;
        if (Content.text.Length == 0)
        {
            MessageBox.ShowMessage(string.Empty, "Please don't send the blank email.", null);
            return;
        }

        var manager = GameManager.GetFramework<MailSystem.MailManager>();
        manager.RequestSendReportMail(playerInfo._id, Content.text, (isSuccess) =>
        {
            // The panel closes after either outcome.
            MessageBox.ShowMessage(string.Empty, (isSuccess) ? "Send Success!" : "Send Error!"
                , null);
            this.ClosePanel();
        });
    }

    public void OnCancelClicked()
    {
        this.ClosePanel();
    }
}
