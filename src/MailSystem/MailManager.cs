/*
 * Keeps the player's mailbox and talks to the mail server handlers: sync, collect one attachment,
 * collect all, delete, and send a report. The mailbox loads lazily from PlayerPrefs as URL-escaped
 * JSON. Each change that succeeds is saved back, and saving also recomputes the unread count and
 * pushes it to the badge service. Collect responses feed items, currency, quest progress and new
 * roles into the other managers. ShowAllGetRoles then reveals received roles one panel at a time
 * through coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using SyreVik.Framework;
using SyreVik.Renew;
using SyreVik.Util;
using SimpleJson;
using System.Text;
using Player;
using Item;
using Quest;
using Role;

namespace MailSystem
{
    /// <summary>
    /// Sync request: the local LastMailId cursor plus the player id.
    /// </summary>
    public class RequestMailBoxSync
    {
        public int LastMailId;
        public string PlayerId = string.Empty;
    }

    public class ResponseMailBoxSync
    {
        public MailBox NewMailBox = new MailBox();
    }

    public class RequestMailAttachmentCollect
    {
        public int MailId;
        public string PlayerId = string.Empty;
    }

    /// <summary>
    /// One role reveal step; ToFragment is passed through to the reveal panel.
    /// </summary>
    public class CollectRoleShow
    {
        public bool ToFragment;
        public string RoleId = string.Empty;
    }

    /// <summary>
    /// Reply to both collect requests, carrying the updated items, currency, new roles, reveal
    /// steps and quest progress.
    /// </summary>
    public class ResponseMailAttachmentCollect
    {
        public const string ErrorMailNotExists = "ERROR_MAIL_NOT_EXIST";
        public const string ErrorAttachementNotExists = "ERROR_ATTACHMENT_NOT_EXISTS";
        public const string ErrorPlayerDataNotExists = "ERROR_PLAYERDATA_NOT_EXISTS";

        public List<ItemData> UpdateItemDatas = new List<ItemData>();
        public Currency UpdateCurrency = Currency.Zero;
        public List<RoleInfo> AddedRoleInfos = new List<RoleInfo>();
        public List<CollectRoleShow> CollectRoleShowList = new List<CollectRoleShow>();
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }

    public class RequestDeleteMail
    {
        public int MailId;
        public string PlayerId = string.Empty;
    }

    public class ResponseDeleteMail
    {

    }

    /// <summary>
    /// Registered framework service. Other code reaches it through GameManager.GetFramework.
    /// </summary>
    public class MailManager : GameFramework
    {
        public const string LocalizeSubjectKey = "MAIL_SUBJECT_";
        public const string LocalizeSenderKey = "MAIL_SENDER_";
        public const string LocalizeContentKey = "MAIL_CONTENT_";

        public const string LocalMailBoxKey = "MailBox";
        public const string LastMailIdViewedKey = "LastMailIdViewed";
        public const string LastGroupMailIdViewedKey = "LastGroupMailIdViewed";
        public const string LastSpecifyMailIdViewedKey = "LastSpecifyMailIdViewed";

        /// <summary>
        /// Cached unread count. It is only assigned through the NewMailCount setter, so the badge
        /// is updated with it.
        /// </summary>
        int _newMailCount;
        public int NewMailCount
        {
            // Each assignment pushes the count to the badge service. For example, 3 sends text "3"
            // with OnOff true, and 0 sends "0" with OnOff false.
            set
            {
                _newMailCount = value;
                RenewData tmpRenewData = new RenewData
                {
                    TextString = _newMailCount.ToString(),
                    OnOff = (_newMailCount > 0)
                };

                GameManager.GetFramework<RenewManager>().SendRenewData("RENEW_MAIL_COUNT", tmpRenewData);
            }
            get
            {
                return this._newMailCount;
            }
        }

        /// <summary>
        /// Copies the mailbox's unread count into the badge.
        /// </summary>
        public void RenewMailCount()
        {
            this.NewMailCount = this.MailBox.NewMailCount;
        }

        MailBox _mailBox;
        /// <summary>
        /// Loads from PlayerPrefs on first access and never returns null, since a failed load
        /// yields an empty box.
        /// </summary>
        public MailBox MailBox
        {
            get
            {
                if (_mailBox != null)
                {
                    return _mailBox;
                }

                // _mailBox is assigned before RenewMailCount runs. RenewMailCount reads MailBox
                // again and then gets the cached box instead of loading a second time.
                _mailBox = this.LoadLocalMailBox();
                this.RenewMailCount();
                return _mailBox;
            }
        }

        MailBox LoadLocalMailBox()
        {
            try
            {
                // Stored data is URL-escaped JSON, undone here before parsing. A missing key gives
                // an empty string and so an empty box.
                string tmpData = WWW.UnEscapeURL(PlayerPrefs.GetString(LocalMailBoxKey, string.Empty));
                if (string.IsNullOrEmpty(tmpData))
                {
                    Debug.LogWarning("Local MailBox data is null or empty.Return empty MailBox");
                    return new MailBox();
                }

                SimpleJson.JsonObject tmpMailBoxJson = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(tmpData);
                MailBox tmpMailBox = JsonSerializer.s_JsonSerializer.Deserialize<MailBox>(tmpMailBoxJson);
                if (tmpMailBox != null)
                {
                    return tmpMailBox;
                }

                Debug.LogWarning("Parse Local MailBox failed.Return empty MailBox.");

                return new MailBox();
            }
            catch (Exception ex)
            {
                // Any failure in reading, parsing or deserializing is logged and replaced by an
                // empty mailbox rather than thrown.
                Debug.LogWarning("LoadLocalMailBox exception:\n" + ex.ToString());
                return new MailBox();
            }
        }

        void SaveLocalMailBox(MailBox inMailBox)
        {
            // A null box is neither saved nor counted.
            if (inMailBox == null)
            {
                return;
            }

            string tmpMailBoxString = JsonSerializer.s_JsonSerializer.SerializeToJson<MailBox>(inMailBox).ToString();
            // Escaping mirrors the UnEscapeURL in LoadLocalMailBox.
            PlayerPrefs.SetString(LocalMailBoxKey, WWW.EscapeURL(tmpMailBoxString));

            // Every save refreshes the unread badge, so callers that change Viewed or IsCollected
            // get the badge update by saving.
            GameManager.GetFramework<MailManager>().RenewMailCount();
            
        }

        /// <summary>
        /// Persists Viewed flags that callers have already set on the mails in memory.
        /// </summary>
        public void SaveMailViewed()
        {
            this.SaveLocalMailBox(this.MailBox);
        }

        /// <summary>
        /// Asks the server for the mailbox newer than the local LastMailId. On error the callback,
        /// if given, gets false and null. On success it always gets the response, even when nothing
        /// changed.
        /// </summary>
        public void RequestMailBoxSync(System.Action<bool, ResponseMailBoxSync> inCallback)
        {
            PlayerManager tmpPlayerManager = GameManager.GetFramework<PlayerManager>();
            RequestMailBoxSync tmpRequestData = new RequestMailBoxSync 
            {
                PlayerId = tmpPlayerManager.AccountData.Player._id,
                LastMailId = this.MailBox.LastMailId
            };

            SimpleJson.JsonObject tmpRequestJson = JsonSerializer.s_JsonSerializer.SerializeToJson<RequestMailBoxSync>(tmpRequestData);
            Debug.Log("Request MailHandler.RequestMailBoxSync. LastMailId=" + tmpRequestData.LastMailId);
            GameManager.GetFramework<WWWManager>().Request("MailHandler.RequestMailBoxSync", tmpRequestJson, delegate(WWWError inError, JsonObject inJsonResponse)
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                    {
                        inCallback(false, null);
                    }

                    return;
                }

                ResponseMailBoxSync tmpResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseMailBoxSync>(inJsonResponse);
                // An unchanged cursor leaves the local box untouched; any difference replaces the
                // whole box with the server's.
                if (tmpResponse.NewMailBox.LastMailId != this.MailBox.LastMailId)
                {
                    // Viewed state lives only on the client. Each locally viewed mail marks the
                    // server mail with the same Id as viewed, so reading state survives the
                    // replacement.
                    foreach (var oldMail in this.MailBox.Mails)
                    {
                        if (oldMail.Viewed == false)
                        {
                            continue;
                        }

                        var tmpNewMail = tmpResponse.NewMailBox.Mails.Find(x => x.Id == oldMail.Id);
                        if (tmpNewMail == null)
                        {
                            continue;
                        }

                        tmpNewMail.Viewed = true;
                    }

                    // The field is set directly because the property only loads when the field is
                    // null. The box is then saved, which also updates the badge.
                    this._mailBox = tmpResponse.NewMailBox;
                    this.SaveLocalMailBox(this.MailBox);

                    Debug.Log("MailBox last mail id update to:" + this.MailBox.LastMailId);
                }
                else
                {
                    Debug.Log("MailBox sync: no new mails");
                }

                if (inCallback != null)
                {
                    inCallback(true,tmpResponse);
                }


                
            }, true);
        }

        /// <summary>
        /// Collects every attachment in one request, sending MailId -1 in place of a single mail
        /// id. inCallback is called without a null check, so callers must pass one.
        /// </summary>
        public void RequestCollectAllAttachment(System.Action<bool, ResponseMailAttachmentCollect> inCallback)
        {
            PlayerManager tmpPlayerManager = GameManager.GetFramework<PlayerManager>();

            RequestMailAttachmentCollect tmpRequestData = new RequestMailAttachmentCollect
            {
                PlayerId = tmpPlayerManager.AccountData.Player._id,
                MailId = -1
            };

            SimpleJson.JsonObject tmpRequestJson = JsonSerializer.s_JsonSerializer.SerializeToJson<RequestMailAttachmentCollect>(tmpRequestData);
            Debug.Log("Request MailHandler.RequestCollectAllAttachment playerId =" + tmpRequestData.PlayerId);
            GameManager.GetFramework<WWWManager>().Request("MailHandler.RequestCollectAllAttachment", tmpRequestJson, delegate (WWWError inError, JsonObject inJsonResponse)
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    // Failure leaves the local mails and player data unchanged.
                    inCallback(false, null);
                    return;
                }

                ResponseMailAttachmentCollect tmpResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseMailAttachmentCollect>(inJsonResponse);
                // Order matters: rewards are applied first, then every mail is marked viewed and
                // collected, and the save comes last so the stored box and badge include those
                // flags.
                this.UpdateCollectDataByResponse(tmpResponse);
                this.AllMailsCompleted();
                this.SaveLocalMailBox(this.MailBox);

                inCallback(true, tmpResponse);
            }, true);
        }

        /// <summary>
        /// Collects one mail's attachments. Like the collect-all request, it calls inCallback
        /// without a null check.
        /// </summary>
        public void RequestMailAttachmentCollect(Mail inMail, System.Action<bool, ResponseMailAttachmentCollect> inCallback)
        {
            PlayerManager tmpPlayerManager = GameManager.GetFramework<PlayerManager>();

            RequestMailAttachmentCollect tmpRequestData = new RequestMailAttachmentCollect
            {
                PlayerId = tmpPlayerManager.AccountData.Player._id,
                MailId = inMail.Id
            };

            SimpleJson.JsonObject tmpRequestJson = JsonSerializer.s_JsonSerializer.SerializeToJson<RequestMailAttachmentCollect>(tmpRequestData);
            Debug.Log("Request MailHandler.RequestMailAttachmentCollect. MailId=" + tmpRequestData.MailId);
            GameManager.GetFramework<WWWManager>().Request("MailHandler.RequestMailAttachmentCollect", tmpRequestJson, delegate(WWWError inError, JsonObject inJsonResponse)
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    inCallback(false, null);
                    return;
                }

                ResponseMailAttachmentCollect tmpResponse = JsonSerializer.s_JsonSerializer.Deserialize<ResponseMailAttachmentCollect>(inJsonResponse);

                // Looks the mail up by Id in the current box rather than using inMail. If the box
                // was replaced by a sync in the meantime, the live copy is still the one updated.
                Mail tmpMail = this.MailBox.Mails.Find(x => x.Id == tmpRequestData.MailId);
                if (tmpMail != null)
                {
                    tmpMail.IsCollected = true;
                    tmpMail.Viewed = true;
                }

                // The collected flags are saved before rewards are applied to the other managers.
                this.SaveLocalMailBox(this.MailBox);
                this.UpdateCollectDataByResponse(tmpResponse);
                inCallback(true, tmpResponse);
            }, true);
        }

        /// <summary>
        /// Deletes one mail on the server, then removes that same instance from the local list and
        /// saves.
        /// </summary>
        public void RequestDeleteMail(Mail inMail, System.Action<bool> inCallback)
        {
            PlayerManager tmpPlayerManager = GameManager.GetFramework<PlayerManager>();

            RequestDeleteMail tmpRequestData = new RequestDeleteMail
            {
                PlayerId = tmpPlayerManager.AccountData.Player._id,
                MailId = inMail.Id
            };

            SimpleJson.JsonObject tmpRequestJson = JsonSerializer.s_JsonSerializer.SerializeToJson<RequestDeleteMail>(tmpRequestData);
            Debug.Log("Request MailHandler.RequestDeleteMail. MailId=" + tmpRequestData.MailId);
            GameManager.GetFramework<WWWManager>().Request("MailHandler.RequestDeleteMail", tmpRequestJson, delegate (WWWError inError, JsonObject inJsonResponse)
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    inCallback(false);
                    return;
                }

                // Removes the instance passed in, which has to come from the current MailBox list.
                this.MailBox.Mails.Remove(inMail);

                this.SaveLocalMailBox(this.MailBox);

                inCallback(true);
            }, true);
        }

        /// <summary>
        /// Sends a report text to the report handler; the callback only learns whether the request
        /// succeeded.
        /// </summary>
        public void RequestSendReportMail(string inPlayerId, string inMailContent, System.Action<bool> inCallback)
        {
            RequestSendReportMail tmpRequestData = new RequestSendReportMail
            {
                PlayerId = inPlayerId,
                Content = inMailContent
            };

            SimpleJson.JsonObject tmpRequestJson = JsonSerializer.s_JsonSerializer.SerializeToJson<RequestSendReportMail>(tmpRequestData);
            Debug.Log("MailManager.RequestSendReportMail");
            GameManager.GetFramework<WWWManager>().Request("ReportMailHandler.Send", tmpRequestJson, delegate (WWWError inError, JsonObject inResult)
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    inCallback(false);
                    return;
                }

                inCallback(true);
            }, true);
        }

        /// <summary>
        /// Applies a collect response to the other managers: items, currency, quest progress and
        /// new roles, then raises one player data update event.
        /// </summary>
        private void UpdateCollectDataByResponse(ResponseMailAttachmentCollect inResponse)
        {
            var tmpPlayerManager = GameManager.GetFramework<PlayerManager>();
            var tmpItemManager = GameManager.GetFramework<ItemManager>();

            // The managers are fetched before this guard, but nothing is changed for a null
            // response.
            if (inResponse == null)
            {
                Debug.LogWarning("Response is null");
                return;
            }
            
            if (inResponse.UpdateItemDatas != null)
            {
                tmpItemManager.UpdateItemDatas(inResponse.UpdateItemDatas);
            }
            else
            {
                Debug.LogWarning("Response.ItemDatas is null");
            }

            // The currency update and quest progress are applied without null checks, unlike the
            // item list.
            tmpPlayerManager.CurrencyUpdate(inResponse.UpdateCurrency);
            
            var tmpQuestManager = GameManager.GetFramework<QuestManager>();
            tmpQuestManager.UpdateQuestProgress(inResponse.UpdateQuestProgress);

            //==========for new role during collecting attachment=========
            foreach (var role in inResponse.AddedRoleInfos)
            {
                // A role is added only if the player has no role of the same Type, so repeated
                // role rewards do not create duplicates.
                if (!tmpPlayerManager.AccountData.Roles.Exists(x => x.Type == role.Type))
                {
                    tmpPlayerManager.AccountData.Roles.Add(role);
                }
            }
            // A single event after all changes lets listeners redraw once from the updated player
            // data.
            ObjectEventControl.Instance.FireDataUpdateEvent(tmpPlayerManager, tmpPlayerManager);
        }

        /// <summary>
        /// Marks every mail in the box viewed and collected, including mails that had no
        /// attachments.
        /// </summary>
        void AllMailsCompleted()
        {
            foreach (var tmpMail in this.MailBox.Mails)
            {
                tmpMail.Viewed = true;
                tmpMail.IsCollected = true;
            }
        }

        /// <summary>
        /// A null response, as passed after a failed collect, shows nothing.
        /// </summary>
        public void ShowAllGetRoles(ResponseMailAttachmentCollect inResponse)
        {
            if (inResponse == null)
            {
                return;
            }

            this.StartCoroutine(this.ProcessShowAllGetRoles(inResponse));
        }

        /// <summary>
        /// Shows reveal steps in list order, each one waiting until the previous panel reports it
        /// is done.
        /// </summary>
        IEnumerator ProcessShowAllGetRoles(ResponseMailAttachmentCollect inResponse)
        {
            var tmpRoleManager = GameManager.GetFramework<RoleManager>();
            foreach (var tmpShowData in inResponse.CollectRoleShowList)
            {
                var tmpRoleInfo = tmpRoleManager.GetRole(tmpShowData.RoleId);
                if (tmpRoleInfo != null)
                {
                    yield return this.StartCoroutine(this.ProcessShowGetRole(tmpRoleInfo, tmpShowData.ToFragment));
                }
                else
                {
                    // A role id that RoleManager cannot find ends the sequence, so the steps after
                    // it are not shown.
                    break;
                }
            }
        }

        /// <summary>
        /// Opens the reveal panel and holds the coroutine until the panel's completion callback
        /// clears wait. If the panel cannot be shown, it returns at once.
        /// </summary>
        IEnumerator ProcessShowGetRole(RoleInfo inRole, bool inToFragment)
        {
            Debug.Log("Process Show Role:" + inRole.Type + ",ToFragment =" + inToFragment);
            GetRolePanel panel = SyreVik.UUI.CanvasControl.Instance.ShowPanel<GetRolePanel>("UIPrefabs/getrole/GetRolePanel");
            bool wait = true;
            if (panel != null)
            {
                panel.Refresh(inRole, inToFragment, () => 
                {
                    wait = false;
                });

                // Polls once per frame, at end of frame, until the panel signals completion.
                while (wait)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
        }
    }
}
