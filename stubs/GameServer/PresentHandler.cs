// Part of the game-server stand-in: the "PresentHandler.*" route (a present code exchanged for a present mail).
using System.Collections.Generic;
using MailSystem;
using PresentSystem;
using Quest;
using SimpleJson;
using SyreVik.Network;
using SyreVik.Util;

namespace GameServer
{
    public class PresentHandler
    {
        private readonly Server _server;

        public PresentHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["PresentHandler.RequestPresentExchange"] = RequestPresentExchange;
        }

        /// <summary>
        /// A code of GameServerData/PresentCodes.csv, once for each account: its present mail (one text per language row,
        /// the attachments of its rows) goes to the mailbox. An unknown code or one the account has used is refused.
        /// </summary>
        private JsonObject RequestPresentExchange(JsonObject inJson)
        {
            RequestPresentExchange request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPresentExchange>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            string key = request.Key;
            List<PresentCodeRow> rows = _server.Tables.GetOwn<PresentCodeRow>("PresentCodes", PresentCodeRow.GetKey).Datas.FindAll(x => x.Key == key);
            if (rows.Count == 0)
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "PRESENT_ERROR_KEY_NOT_EXIST");
            }
            if (!account.UsedPresentKeys.Add(key))
            {
                throw new ServerError(NetworkErrorCode.ERR_HANDLER_FAILED, "PRESENT_ERROR_KEY_USED");
            }

            Mail mail = new Mail { Type = EMailType.PresentMail, FormatId = key };
            foreach (PresentCodeRow row in rows)
            {
                mail.MailDatas[row.Language] = new MailData { Subject = row.Subject, Sender = row.Sender, Content = row.Content };
            }
            mail.Attachments.AddRange(new BaseQuestTableData { RewardString = rows[0].Attachments }.Rewards);
            MailHandler.SendMail(account, mail);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponsePresentExchange { Result = true });
        }
    }

    /// <summary>
    /// A row of GameServerData/PresentCodes.csv: a present code, the mail's text in one language, and its
    /// attachments as "Type:id:count" separated by ";" (the quest reward form); the first row of a code gives the attachments.
    /// </summary>
    public class PresentCodeRow
    {
        public string Key = string.Empty;
        public string Language = string.Empty;
        public string Subject = string.Empty;
        public string Sender = string.Empty;
        public string Content = string.Empty;
        public string Attachments = string.Empty;

        public static string GetKey(PresentCodeRow inRow)
        {
            return inRow.Key + "_" + inRow.Language;
        }
    }
}
