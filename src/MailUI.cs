using System;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Framework;
using SyreVik.Localization;

public class MailUI : MonoBehaviour
{
    public Action OnClosedEvent;
    public Text SubjectText;
    public Text SenderText;
    public Text DateText;
    public Button DeleteButton;

    public Image ViewedPanel;
    public Image MailUnReadImage;
    public Image MailReadImage;
    public Image MailGiftImage;

    private MailSystem.Mail _mail;
    MailSystem.MailData _mailData;

    public void Refresh(MailSystem.Mail inMail) 
    {
        _mail = inMail;
        string language = MilloLocalization.instance.currentLanguage;
        DebugString();
        // Group, specify and present mails carry text per language. Other types are system mails
        // whose text comes from localization keys built from FormatId.
        if(_mail.Type == MailSystem.EMailType.GroupMail || _mail.Type == MailSystem.EMailType.SpecifyMail || _mail.Type == MailSystem.EMailType.PresentMail)
        {
            _mailData = _mail.GetLocalizeMailData(language);
            SubjectText.text = _mailData.Subject;
            SenderText.text = _mailData.Sender;
        }
        else//系統信
        {
            SubjectText.text = MilloLocalization.Localize("MAIL_SUBJECT_" + _mail.FormatId);
            SenderText.text = MilloLocalization.Localize("MAIL_SENDER_" + _mail.FormatId);
        }
        DateText.text = _mail.SendDate;

        // A mail with an attachment can be deleted only once it is both viewed and collected. A
        // plain mail can be deleted as soon as it is viewed.
        if (_mail.IsAttachment)
        {
            DeleteButton.gameObject.SetActive(_mail.Viewed && _mail.IsCollected);
            ViewedPanel.gameObject.SetActive((_mail.Viewed && _mail.IsCollected));
        }
        else
        {
            DeleteButton.gameObject.SetActive(_mail.Viewed);
            ViewedPanel.gameObject.SetActive(_mail.Viewed);
        }
        RefreshMailIcon();
    }

    public void RefreshMailIcon()
    {
        // Exactly one icon shows: the gift when there is an attachment, otherwise read or unread.
        MailUnReadImage.gameObject.SetActive(!_mail.IsAttachment && !_mail.Viewed);
        MailReadImage.gameObject.SetActive(!_mail.IsAttachment && _mail.Viewed);
        MailGiftImage.gameObject.SetActive(_mail.IsAttachment);
    }

    public void OnMailClicked() 
    {
        UISound.Button();
        if (!_mail.Viewed)
        {
            // The viewed flag is set and saved before the detail opens, so the row reflects it at
            // once.
            _mail.Viewed = true;
            ViewedPanel.gameObject.SetActive(true);
            // Attachment mails keep delete hidden here, since they must also be collected.
            DeleteButton.gameObject.SetActive(!_mail.IsAttachment && _mail.Viewed);
            var manager = GameManager.GetFramework<MailSystem.MailManager>();
            manager.SaveMailViewed();
            RefreshMailIcon();
        }
        var panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<MailContentUI>("UIPrefabs/Mail/MailContentUI");
        panel.Refresh(_mail);
        panel.OnClosedEvent = OnMailDetailClose;
    }

    public void OnDeleteButtonClicked() 
    {
        UISound.Button();
        var manager = GameManager.GetFramework<MailSystem.MailManager>();
        manager.RequestDeleteMail(_mail, (inSuccess) =>
        {
            this.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// The detail panel reports whether the mail was deleted. OnClosedEvent must be set, since it
    /// is called without a null check.
    /// </summary>
    void OnMailDetailClose(bool inIsDelete)
    {
        if (inIsDelete)
            gameObject.SetActive(false);
        OnClosedEvent();
    }

    void DebugString()
    {
        foreach (var kvp in _mail.MailDatas)
        {
            Debug.Log("MailData(" + kvp.Key + "):" 
                + "\nSubject:" + kvp.Value.Subject
                + "\nSender:" + kvp.Value.Sender
                + "\nContent:" + kvp.Value.Content
                );
        }
    }
}
