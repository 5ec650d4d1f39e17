// Part of the game-server stand-in: the "MailHandler.*" routes (the player's mailbox) and the sending of a mail.
using System.Collections.Generic;
using Item;
using MailSystem;
using Quest;
using Role;
using SimpleJson;
using SyreVik;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class MailHandler
    {
        private readonly Server _server;

        public MailHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["MailHandler.RequestMailBoxSync"] = RequestMailBoxSync;
            inServer.Routes["MailHandler.RequestMailAttachmentCollect"] = RequestMailAttachmentCollect;
            inServer.Routes["MailHandler.RequestCollectAllAttachment"] = RequestCollectAllAttachment;
            inServer.Routes["MailHandler.RequestDeleteMail"] = RequestDeleteMail;
        }

        /// <summary>
        /// Puts a mail in the account's mailbox under the next mail id (the game syncs when LastMailId changes), dated now if it has no date.
        /// </summary>
        public static void SendMail(Account inAccount, Mail inMail)
        {
            inMail.Id = ++inAccount.MailBox.LastMailId;
            if (string.IsNullOrEmpty(inMail.SendDate))
            {
                inMail.SendDate = DateTimeHelper.GetCurrentDateTime();
            }
            inAccount.MailBox.Mails.Add(inMail);
        }

        // The whole mailbox; the game keeps which mails it has viewed.
        private JsonObject RequestMailBoxSync(JsonObject inJson)
        {
            RequestMailBoxSync request = JsonSerializer.s_JsonSerializer.Deserialize<RequestMailBoxSync>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseMailBoxSync { NewMailBox = account.MailBox });
        }

        private JsonObject RequestMailAttachmentCollect(JsonObject inJson)
        {
            RequestMailAttachmentCollect request = JsonSerializer.s_JsonSerializer.Deserialize<RequestMailAttachmentCollect>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            Mail mail = account.MailBox.Mails.Find(x => x.Id == request.MailId);
            if (mail == null)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, ResponseMailAttachmentCollect.ErrorMailNotExists);
            }
            if (!mail.IsAttachment || mail.IsCollected)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, ResponseMailAttachmentCollect.ErrorAttachementNotExists);
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(Collect(account, new List<Mail> { mail }));
        }

        // Every mail's attachments not yet collected (the game asks with MailId -1); every mail counts as viewed and collected after.
        private JsonObject RequestCollectAllAttachment(JsonObject inJson)
        {
            RequestMailAttachmentCollect request = JsonSerializer.s_JsonSerializer.Deserialize<RequestMailAttachmentCollect>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            List<Mail> mails = account.MailBox.Mails.FindAll(x => x.IsAttachment && !x.IsCollected);
            if (mails.Count == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, ResponseMailAttachmentCollect.ErrorAttachementNotExists);
            }
            ResponseMailAttachmentCollect response = Collect(account, mails);
            foreach (Mail mail in account.MailBox.Mails)
            {
                mail.Viewed = true;
                mail.IsCollected = true;
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(response);
        }

        private JsonObject RequestDeleteMail(JsonObject inJson)
        {
            RequestDeleteMail request = JsonSerializer.s_JsonSerializer.Deserialize<RequestDeleteMail>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            if (account.MailBox.Mails.RemoveAll(x => x.Id == request.MailId) == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, ResponseMailAttachmentCollect.ErrorMailNotExists);
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseDeleteMail());
        }

        /// <summary>
        /// Gives the attachments of those mails and marks them viewed and collected: a role not owned joins the account
        /// (HeroGetNew, HeroCount), an owned one gives its fragments (RoleRarityTableData.Repeat); elements (Fire..Dark, or
        /// items 451–455) are currency (CollectElement); exp may level the player up (PlayerLevel).
        /// </summary>
        private ResponseMailAttachmentCollect Collect(Account inAccount, List<Mail> inMails)
        {
            Tables tables = _server.Tables;
            ResponseMailAttachmentCollect response = new ResponseMailAttachmentCollect();
            List<string> changedItems = new List<string>();
            int exp = 0;
            foreach (Mail mail in inMails)
            {
                foreach (MailAttachment attachment in mail.Attachments)
                {
                    EMailAttachmentType type = attachment.AttacmentType;
                    if (type == EMailAttachmentType.Item && ItemTableData.IsElementItemId(attachment.Value))
                    {
                        type = EMailAttachmentType.Fire + ItemTableData.ElementItemIds.IndexOf(attachment.Value);
                    }
                    switch (type)
                    {
                        case EMailAttachmentType.Role:
                            CollectRole(inAccount, attachment.Value, response, changedItems);
                            break;
                        case EMailAttachmentType.Exp:
                            exp += attachment.Count;
                            break;
                        case EMailAttachmentType.Item:
                            inAccount.Give(tables, type, attachment.Value, attachment.Count);
                            changedItems.Add(attachment.Value);
                            break;
                        default:
                            inAccount.Give(tables, type, attachment.Value, attachment.Count);
                            if (type >= EMailAttachmentType.Fire && type <= EMailAttachmentType.Dark)
                            {
                                response.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(tables, inAccount, EQuestEvent.CollectElement, string.Empty, attachment.Count));
                            }
                            break;
                    }
                }
                mail.Viewed = true;
                mail.IsCollected = true;
            }
            QuestHandler.AddExp(tables, inAccount, exp, response.UpdateQuestProgress);
            foreach (string itemId in new HashSet<string>(changedItems))
            {
                response.UpdateItemDatas.Add(new ItemData(itemId, inAccount.Data.ItemDatas.Find(x => x.Id == itemId).Count));
            }
            response.UpdateCurrency = inAccount.Player.Currency;
            return response;
        }

        private void CollectRole(Account inAccount, string inType, ResponseMailAttachmentCollect outResponse, List<string> outChangedItems)
        {
            Tables tables = _server.Tables;
            bool toFragment = inAccount.Data.Roles.Exists(x => x.Type == inType);
            if (toFragment)
            {
                RoleTableData roleTable = tables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).DataMaps[inType];
                RoleRarityTableData rarity = tables.Get<RoleRarityTableData>("RoleRarityTableData", RoleRarityTableData.GetKey).DataMaps[roleTable.SummonRarity + "_" + roleTable.Element];
                inAccount.Give(tables, EMailAttachmentType.Item, roleTable.FragmentId, rarity.Repeat);
                outChangedItems.Add(roleTable.FragmentId);
            }
            else
            {
                RoleInfo role = Account.NewRole(tables, inType);
                inAccount.Data.Roles.Add(role);
                outResponse.AddedRoleInfos.Add(role);
                outResponse.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(tables, inAccount, EQuestEvent.HeroGetNew, inType, 1));
                outResponse.UpdateQuestProgress.AddRange(QuestHandler.CountEvent(tables, inAccount, EQuestEvent.HeroCount, string.Empty, inAccount.Data.Roles.Count));
            }
            outResponse.CollectRoleShowList.Add(new CollectRoleShow { RoleId = inType, ToFragment = toFragment });
        }
    }
}
