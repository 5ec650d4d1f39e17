// Part of the game-server stand-in: the routes of the main menu and the player's profile (currency refresh, icon, the ad
// gift, daily login, report mails, the world ranking).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DailyLogin;
using MailSystem;
using Player;
using Reward;
using SimpleJson;
using SyreVik;
using SyreVik.Ranking;
using SyreVik.Util;

namespace GameServer
{
    public class MainMenuHandler
    {
        private readonly Server _server;

        public MainMenuHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["PlayerHandler.RequestRefreshCurrency"] = RequestRefreshCurrency;
            inServer.Routes["PlayerHandler.UpdatePlayerIcon"] = UpdatePlayerIcon;
            inServer.Routes["RewardHandler.RequestViewAdReward"] = RequestViewAdReward;
            inServer.Routes["DailyLoginHandler.RequestDailyLoginSync"] = RequestDailyLoginSync;
            inServer.Routes["ReportMailHandler.Send"] = SendReportMail;
            inServer.Routes["RankingHandler.QueryRankingList"] = QueryRankingList;
        }

        // The currencies as the account holds them (after a purchase the billing side would have added to them).
        private JsonObject RequestRefreshCurrency(JsonObject inJson)
        {
            RequestRefreshCurrency request = JsonSerializer.s_JsonSerializer.Deserialize<RequestRefreshCurrency>(inJson);
            PlayerInfo player = _server.GetAccount(request.PlayerId).Player;
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseRefreshCurrency
            {
                UpdateCurrency = player.Currency,
                MonthlyExpireDate = player.MonthlyExpiryDate,
                LastMonthlySendDate = player.LastMonthlySendDate,
            });
        }

        private JsonObject UpdatePlayerIcon(JsonObject inJson)
        {
            RequestPlayerIconUpdate request = JsonSerializer.s_JsonSerializer.Deserialize<RequestPlayerIconUpdate>(inJson);
            Account account = _server.GetAccount(request.PlayerId);
            account.Player.Icon = request.IconId;
            account.Data.PvpRankData.SetIcon(request.IconId);
            return new JsonObject();
        }

        // A watched ad: a gift mail (format "AD_REWARD") with the attachments of GameServerData/AdReward.csv.
        private JsonObject RequestViewAdReward(JsonObject inJson)
        {
            RequestViewAdReward request = JsonSerializer.s_JsonSerializer.Deserialize<RequestViewAdReward>(inJson);
            Mail gift = new Mail { Type = EMailType.SystemMail, FormatId = "AD_REWARD" };
            foreach (AdRewardRow row in _server.Tables.GetOwn<AdRewardRow>("AdReward", AdRewardRow.GetKey).Datas)
            {
                gift.Attachments.Add(new MailAttachment { AttacmentType = row.Type, Value = row.Value, Count = row.Count });
            }
            MailHandler.SendMail(_server.GetAccount(request.PlayerId), gift);
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseViewAdReward());
        }

        // The login record of each month as it stood; a day's first sync then counts today as this month's last login day.
        private JsonObject RequestDailyLoginSync(JsonObject inJson)
        {
            RequestDailyLoginSync request = JsonSerializer.s_JsonSerializer.Deserialize<RequestDailyLoginSync>(inJson);
            DailyLoginData record = _server.GetAccount(request.PlayerId).DailyLogin;
            JsonObject answer = JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseDailyLoginSync { DailyLoginData = record });

            DateTime today = DateTimeHelper.GetLocalTime();
            DailyLoginInfo month = record.DailyLoginInfos.Find(x => DateTimeHelper.GetDate(x.LoginDate).Year == today.Year && DateTimeHelper.GetDate(x.LoginDate).Month == today.Month);
            if (month == null)
            {
                month = new DailyLoginInfo { LoginDate = new DateTime(today.Year, today.Month, 1).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) };
                record.DailyLoginInfos.Add(month);
            }
            month.LastLoginDay = today.Day;
            return answer;
        }

        // A report mail is kept with the account for the game's staff.
        private JsonObject SendReportMail(JsonObject inJson)
        {
            RequestSendReportMail request = JsonSerializer.s_JsonSerializer.Deserialize<RequestSendReportMail>(inJson);
            _server.GetAccount(request.PlayerId).ReportMails.Add(request.Content);
            return new JsonObject();
        }

        // The world ranking: every account of the server by its score (the PvP score it holds), highest first.
        private JsonObject QueryRankingList(JsonObject inJson)
        {
            RequestQueryRankingList request = JsonSerializer.s_JsonSerializer.Deserialize<RequestQueryRankingList>(inJson);
            List<Account> ranked = _server.Accounts.Values.OrderByDescending(x => x.Data.PvpRankData.Score).ToList();
            RankingContainer<RankData> container = new RankingContainer<RankData>();
            for (int i = 0; i < ranked.Count; i++)
            {
                container.RankList.Add(new RankData { Name = ranked[i].Player.Name, Rank = i + 1, Score = ranked[i].Data.PvpRankData.Score });
                if (ranked[i].Player._id == request.PlayerId)
                {
                    container.Rank = i + 1;
                }
            }
            return JsonSerializer.s_JsonSerializer.SerializeToJson(container);
        }
    }

    /// <summary>
    /// A row of GameServerData/AdReward.csv: one attachment of the gift mail for a watched ad (Type, Value, Count).
    /// </summary>
    public class AdRewardRow
    {
        public EMailAttachmentType Type;
        public string Value = string.Empty;
        public int Count;

        public static string GetKey(AdRewardRow inRow)
        {
            return inRow.Type + "_" + inRow.Value;
        }
    }
}
