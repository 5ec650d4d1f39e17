/*
 * Lists the player's mails in the mailbox panel, newest first, and offers a button to collect
 * every attachment at once. Refresh sorts the mail list held by MailManager in place, then pairs
 * each MailUI row with the mail at the same index. It also enables the collect-all button only
 * while some mail is still uncollected. After a successful collect-all it shows a confirmation
 * box, then plays the role reveals once that box is dismissed. Opening and closing the panel
 * notify the tutorial by message name.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MailSystem;
using SyreVik.Framework;
using SyreVik.UUI;

public class MailBoxPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/Mail/MailBoxPanel";

    public MailUI MailUIPrefab;
    public GridLayoutGroup MailsRoot;
    public RectTransform MailRectTransform;
    public Button AllReceiveButton;

    /// <summary>
    /// List position captured on the first BeforeOpen; Refresh puts the list back there so it
    /// starts scrolled to the top.
    /// </summary>
    private Vector3 _mailRectPos;

    public void Refresh()
    {
        var tmpManager = GameManager.GetFramework<MailSystem.MailManager>();
        var tmpMailBox = tmpManager.MailBox;
        // The sort changes MailManager's shared list in place, so later lookups by index anywhere
        // see this order. It puts nulls first and then orders by descending Id, so Ids 3, 7, 5
        // become 7, 5, 3.
        tmpMailBox.Mails.Sort((Comparison<Mail>)((x, y) =>
        {
            if (x == null && y == null)
            {
                return 0;
            }
            if (x == null)
            {
                return -1;
            }
            if (y == null)
            {
                return 1;
            }

            return y.Id.CompareTo(x.Id);
        }));

        // Row i is bound to Mails[i], so the rows have to follow the sorted order above.
        var tmpMailUIs = this.MailsRoot.gameObject.GetComponentsInChildren<MailUI>(this.MailUIPrefab, tmpMailBox.Mails.Count);

        bool tmpIsNoMarkMailExist = false;
        for (int i = 0; i < tmpMailUIs.Count; i++)
        {
            if (i >= tmpMailUIs.Count)
            {
                continue;
            }

            var tmpUI = tmpMailUIs[i];
            // Each row calls back into Refresh when it closes, so collecting or reading one mail
            // redraws the whole list.
            tmpUI.OnClosedEvent = OnMailUICloseEvent;
            var tmpMail = tmpMailBox.Mails[i];

            tmpUI.name = "MailUI_" + tmpMail.Id;
            tmpUI.Refresh(tmpMail);

            // A single uncollected mail is enough to enable the collect-all button.
            if (!tmpMailBox.Mails[i].IsCollected)
            {
                tmpIsNoMarkMailExist = true;
            }
        }

        if (this.AllReceiveButton != null)
        {
            this.AllReceiveButton.interactable = tmpIsNoMarkMailExist;
        }

        // Resets the scroll content to the position saved in BeforeOpen.
        this.MailRectTransform.localPosition = _mailRectPos;
    }

    private void OnMailUICloseEvent()
    {
        this.Refresh();
    }

    public void OnAllReceiveButtonClicked()
    {
        UISound.Button();
        Debug.Log("OnAllReceiveButtonClicked");
        var tmpManager = GameManager.GetFramework<MailSystem.MailManager>();
        // The callback is passed straight through, and nothing happens on failure. On success
        // Refresh runs immediately, while the role reveals wait until the player dismisses the
        // message box.
        tmpManager.RequestCollectAllAttachment((inSuccess, inResponse) =>
        {
            if (inSuccess)
            {
                SyreVik.UUI.MessageBox.ShowMessage(
                    string.Empty,
                    SyreVik.Localization.WelviraLocalization.Localize("MAILBOX_PANEL_COLLECT_ALL_SUCESS"),
                    () =>
                    {
                        // Passes the server response so each role received from the attachments is
                        // revealed in turn.
                        tmpManager.ShowAllGetRoles(inResponse);
                    }           
                    );
                this.Refresh();
            }
        });
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        Debug.Log("MailBox Close Button Clicked.");
        this.ClosePanel();
    }

    private void OnEnable()
    {
        // Collect-all stays hidden until the tutorial is finished.
        this.AllReceiveButton.gameObject.SetActive(GameManager.GetFramework<TutorialManager>().IsTutorialFinished);
        GameManager.Instance.SendMessage("EventTutorialMailBoxPanelShow");
    }

    private void OnDisable()
    {
        GameManager.Instance.SendMessage("EventTutorialMailBoxPanelHide");
    }

    public override void BeforeOpen()
    {
        base.BeforeOpen();

        // _mailRectPos is captured only when MailRectTransform was not set in the inspector.
        // Otherwise it stays at its default of zero, and Refresh moves the list to its local
        // origin.
        if (this.MailRectTransform == null)
        {
            this.MailRectTransform = this.MailsRoot.gameObject.GetComponent<RectTransform>();
            _mailRectPos = this.MailRectTransform.localPosition;
        }
    }
}
