// Part of the game-server stand-in: one player's account as the server keeps it, in the game's own classes.
using System.Collections.Generic;
using Item;
using MailSystem;
using Player;
using Quest;
using Role;
using Skill;
using SyreVik;

namespace GameServer
{
    public class Account
    {
        public AccountData Data = new AccountData();
        public PlayerQuestProgress Quests = new PlayerQuestProgress();
        public MailBox MailBox = new MailBox();
        public DailyLogin.DailyLoginData DailyLogin = new DailyLogin.DailyLoginData();
        public List<string> ReportMails = new List<string>();
        public System.DateTime QuestsCheckedTime;
        public HashSet<string> UsedPresentKeys = new HashSet<string>();
        public PvpAccount Pvp = new PvpAccount();

        public PlayerInfo Player
        {
            get { return Data.Player; }
        }

        /// <summary>
        /// A new account from the starting state (GameServerData/NewAccount.csv): level 1 with full energy, the "Account" rows given
        /// at once, the "WelcomeMail" rows as the attachments of a welcome mail.
        /// </summary>
        public static Account Create(Tables inTables, string inPlayerId, string inFormattedId, string inName)
        {
            Account account = new Account();
            PlayerInfo player = account.Player;
            player._id = inPlayerId;
            player.FormattedId = inFormattedId;
            player.Name = inName;
            player.Level = 1;
            player.Energy = inTables.Get<PlayerTableData>("PlayerTableData", PlayerTableData.GetKey).DataMaps["1"].MaxEnergy;
            player.EnergyTime = DateTimeHelper.GetCurrentDateTime();
            account.Data.PvpRankData.FormattedId = inFormattedId;
            account.Data.PvpRankData.Name = inName;

            Mail welcome = new Mail
            {
                Id = 1,
                Type = EMailType.SystemMail,
                FormatId = "WELCOME",
                SendDate = player.EnergyTime,
            };
            foreach (NewAccountRow row in inTables.GetOwn<NewAccountRow>("NewAccount", NewAccountRow.GetKey).Datas)
            {
                if (row.Part == NewAccountRow.PartAccount)
                {
                    account.Give(inTables, row.Type, row.Value, row.Count);
                }
                else
                {
                    welcome.Attachments.Add(new MailAttachment { AttacmentType = row.Type, Value = row.Value, Count = row.Count });
                }
            }
            account.MailBox.Mails.Add(welcome);
            account.MailBox.LastMailId = welcome.Id;
            return account;
        }

        /// <summary>
        /// Adds what a mail attachment gives: currency, energy, experience, an item, or a role not yet owned.
        /// </summary>
        public void Give(Tables inTables, EMailAttachmentType inType, string inValue, int inCount)
        {
            PlayerInfo player = Player;
            switch (inType)
            {
                case EMailAttachmentType.Item:
                    ItemData item = Data.ItemDatas.Find(x => x.Id == inValue);
                    if (item == null)
                    {
                        item = new ItemData(inValue, 0);
                        Data.ItemDatas.Add(item);
                    }
                    item.Count += inCount;
                    break;
                case EMailAttachmentType.Role:
                    if (!Data.Roles.Exists(x => x.Type == inValue))
                    {
                        Data.Roles.Add(NewRole(inTables, inValue));
                    }
                    break;
                case EMailAttachmentType.Cash: player.Cash += inCount; break;
                case EMailAttachmentType.Coin: player.Coin += inCount; break;
                case EMailAttachmentType.Fire: player.Fire += inCount; break;
                case EMailAttachmentType.Water: player.Water += inCount; break;
                case EMailAttachmentType.Wood: player.Wood += inCount; break;
                case EMailAttachmentType.Light: player.Light += inCount; break;
                case EMailAttachmentType.Dark: player.Dark += inCount; break;
                case EMailAttachmentType.Exp: player.Exp += inCount; break;
                case EMailAttachmentType.Energy: player.Energy += inCount; break;
            }
        }

        /// <summary>
        /// A role of that type as summoned: level 1, its summon rarity, and its skills of level 1 (SkillTableData rows of
        /// the role that have a level-1 row in SkillLevelTableData).
        /// </summary>
        public static RoleInfo NewRole(Tables inTables, string inType)
        {
            RoleTableData roleTable = inTables.Get<RoleTableData>("RoleTableData", RoleTableData.GetKey).DataMaps[inType];
            Dictionary<string, SkillLevelTableData> levels = inTables.Get<SkillLevelTableData>("SkillLevelTableData", SkillLevelTableData.GetKey).DataMaps;
            RoleInfo role = new RoleInfo { Type = inType, Level = 1, Rarity = roleTable.SummonRarity };
            foreach (SkillTableData skill in inTables.Get<SkillTableData>("SkillTableData", SkillTableData.GetKey).Datas)
            {
                if (skill.RoleType == inType && levels.ContainsKey(SkillLevelTableData.GetKey(skill.ID, 1)))
                {
                    role.SkillList.Add(new SkillInfo { ID = skill.ID, Level = 1 });
                }
            }
            return role;
        }
    }

    /// <summary>
    /// A row of GameServerData/NewAccount.csv: what a new account starts with (Part "Account") or finds in its welcome mail
    /// (Part "WelcomeMail"), as a mail attachment: Type, Value (an item id or a role type), Count.
    /// </summary>
    public class NewAccountRow
    {
        public const string PartAccount = "Account";

        public string Part = string.Empty;
        public EMailAttachmentType Type;
        public string Value = string.Empty;
        public int Count;

        public static string GetKey(NewAccountRow inRow)
        {
            return inRow.Part + "_" + inRow.Type + "_" + inRow.Value;
        }
    }
}
