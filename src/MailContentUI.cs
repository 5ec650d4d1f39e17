/*
 * Opens a single mail and shows its subject, sender, body and attachments, with a button to
 * collect the attachments. Refresh picks the text source by mail type: server-provided localized
 * data for group, specify and present mails, and localization keys built from FormatId for all
 * others. Either way the body is filled from the mail's format parameters. Mails with attachments
 * can only be left through the collect button, and mails without them only through the close
 * button. Both paths close the panel and raise OnClosedEvent with false.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MailSystem;
using Item;
using SyreVik.UUI;
using SyreVik.Localization;
using SyreVik.Framework;
using System;
using System.Linq;

public class MailContentUI : BaseUiPanel
{
    public const string Name = "UIPrefabs/Mail/MailContentUI";

    /// <summary>
    /// Raised after the panel closes, either by the close button or by the collect button once its
    /// request returns. Both paths pass false.
    /// </summary>
    public Action<bool> OnClosedEvent;

    public MailAttachmentUI MailAttachmentUIPrefab;
    public Text SubjectText;
    public Text SenderText;
    public Text ContentText;
    public Text AttachmentText;
    public GridLayoutGroup AttachmentRoot;
    public VerticalLayoutGroup VerticalRoot;
    public RectTransform ContentRectTransform;
    public Button CollectButton;
    public Text CollectionButtonText;
    public Button CloseButton;

    private MailSystem.Mail _mail;
    private MailData _mailData;
    /// <summary>
    /// Body text after the format parameters have been applied.
    /// </summary>
    private string _content;
    private Vector3 _contentRectPos;

    public void Refresh(MailSystem.Mail inMail)
    {
        _mail = inMail;

        // These three types carry their own text per language, so it is read from the mail rather
        // than from the localization table.
        if (_mail.Type == EMailType.GroupMail || _mail.Type == EMailType.SpecifyMail 
            || _mail.Type == EMailType.PresentMail)
        {
            _mailData = inMail.GetLocalizeMailData(WelviraLocalization.instance.currentLanguage);
            this._content = this.FormatContent(_mailData.Content, _mail.FormatParams);
            this.SubjectText.text = _mailData.Subject;
            this.SenderText.text = _mailData.Sender;
        }
        else
        {
            // Other types use the shared table, keyed by the same MAIL_ prefixes that MailManager
            // defines, followed by the mail's FormatId.
            this._content = this.FormatContent(WelviraLocalization.Localize("MAIL_CONTENT_" + _mail.FormatId), _mail.FormatParams);
            this.SubjectText.text = WelviraLocalization.Localize("MAIL_SUBJECT_" + _mail.FormatId);
            this.SenderText.text = WelviraLocalization.Localize("MAIL_SENDER_" + _mail.FormatId);
        }
        
        this.ContentText.text = _content;

        if (_mail.IsAttachment)
        {
            // Attachment rows are bound by index, so row i shows Attachments[i].
            var tmpMailAttachmentUIs = this.AttachmentRoot.gameObject.GetComponentsInChildren<MailAttachmentUI>(this.MailAttachmentUIPrefab, _mail.Attachments.Count);
            for (int i = 0; i < tmpMailAttachmentUIs.Count; i++)
            {
                var tmpMailAttachmentUI = tmpMailAttachmentUIs[i];
                tmpMailAttachmentUI.Refresh(_mail.Attachments[i]);
            }
        }
        else
        {
            // Hides any attachment rows left over from a mail that was shown earlier.
            this.AttachmentRoot.gameObject.HideComponentsInChildren<MailAttachmentUI>(this.MailAttachmentUIPrefab);
        }

        this.AttachmentText.gameObject.SetActive(_mail.IsAttachment);
        this.CollectButton.gameObject.SetActive(_mail.IsAttachment);

        //=========领取按钮状态=============
        if (this.CollectButton.gameObject.activeSelf)
        {
            // Already-collected attachments leave the button visible but disabled, with the
            // "collected" label.
            if (!_mail.IsCollected)
            {
                this.CollectButton.interactable = true;
                UICommon.SetLabel(this.CollectionButtonText, WelviraLocalization.Localize("MAILCONTENT_UI_COLLECT"));
            }
            else
            {
                this.CollectButton.interactable = false;
                UICommon.SetLabel(this.CollectionButtonText, WelviraLocalization.Localize("MAILCONTENT_UI_COLLECTED"));
            }
        }

        // The close button is the inverse of the collect button, so a mail with attachments is
        // left through collecting.
        this.CloseButton.gameObject.SetActive(!_mail.IsAttachment);

        // Scrolls the body back to the position saved in BeforeOpen.
        this.ContentRectTransform.localPosition = _contentRectPos;
    }

    private string FormatContent(string inContentString, List<string> inFormatParams)
    {
        // Fills {0}, {1}, and so on from the parameter list, for example "Got {0} x{1}" with
        // ["Gem", "5"] gives "Got Gem x5". inFormatParams must not be null. A placeholder index
        // beyond the list's length makes string.Format throw FormatException.
        return string.Format(inContentString, inFormatParams.Cast<object>().ToArray());
    }

    public void OnCloseButtonClicked()
    {
        Debug.Log("MailContentUI.OnCloseButtonClicked.");
        UISound.Button();
        this.ClosePanel();
        
        if (this.OnClosedEvent != null)
        {
            OnClosedEvent(false);
        }
    }

    public void OnCollectButtonClicked()
    {
        Debug.Log("MailContentUI.OnCollectButtonClicked.");
        UISound.Button();
        var tmpMailManager = GameManager.GetFramework<MailSystem.MailManager>();
        // The panel closes and OnClosedEvent fires whether or not the request succeeded. On
        // failure the response is null, which ShowAllGetRoles ignores.
        tmpMailManager.RequestMailAttachmentCollect(this._mail, (inSuccess, inResponse) => 
        {
            ClosePanel();

            if (OnClosedEvent != null)
            {
                OnClosedEvent(false);
            }

            // Reveals any roles received after the panel is already closed, one at a time.
            tmpMailManager.ShowAllGetRoles(inResponse);
        });
    }

    void OnEnable()
    {
        GameManager.Instance.SendMessage("EventTutorialMailContentShow");
    }

    void OnDisable()
    {
        GameManager.Instance.SendMessage("EventTutorialMailContentHide");
    }

    public override void BeforeOpen()
    {
        base.BeforeOpen();

        // Same lazy capture as the mailbox panel: the saved position is recorded only when
        // ContentRectTransform was left unassigned in the inspector.
        if (this.ContentRectTransform == null)
        {
            this.ContentRectTransform = this.VerticalRoot.gameObject.GetComponent<RectTransform>();
            _contentRectPos = this.ContentRectTransform.localPosition;
        }
    }
}
