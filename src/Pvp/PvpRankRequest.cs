/*
 * Defines the plain request and response payloads for PVP rank actions: refilling challenge
 * counts, the revenge shield break, ranking sync and record box sync. Each request carries the
 * player id. String fields default to empty and most object and list members default to new
 * instances, so a freshly built message has few null members. The two record boxes in the record
 * sync response are the exception and start out null.
 */
using System.Collections.Generic;

//-----------------------------------------------------------------
// 請求 - 補充挑戰次數
//-----------------------------------------------------------------
public class RequestPvpRechargeChallengeNum
{
    public string PlayerId = string.Empty; //玩家ID
}

//-----------------------------------------------------------------
// 回復 - 補充挑戰次數
//-----------------------------------------------------------------
public class ResponsePvpRechargeChallengeNum
{
    public PvpProfile Profile = new PvpProfile();
    /// <summary>
    /// Starts as Currency.Zero rather than null, so a response with no currency change still
    /// carries a value.
    /// </summary>
    public Currency UpdateCurrency = Currency.Zero;

    //存放任務列表是否被更新到的update。此封包目前只影響「每日任務」
    public List<Quest.QuestProgress> UpdateQuestProgress = new List<Quest.QuestProgress>();
}

//-----------------------------------------------------------------
// 請求 - 複仇點擊(破盾)
//-----------------------------------------------------------------
public class RequestPvpShieldBreak
{
    /// <summary>
    /// Defaults to empty, so a request built without setting it sends an empty id rather than null.
    /// </summary>
    public string PlayerId = string.Empty; //玩家ID
}

//-----------------------------------------------------------------
// 回復 - 複仇點擊
//-----------------------------------------------------------------
public class ResponsePvpShieldBreak
{
    /// <summary>
    /// A shield break returns only rank data; no profile or currency field is included.
    /// </summary>
    public PvpRankData RankData = new PvpRankData();
}

namespace Pvp
{
    //-----------------------------------------------------------------
    // 請求 - RankingList, RankingDetail(SimpleProfile)
    //-----------------------------------------------------------------
    public class RequestRankDataSync
    {
        public string PlayerId = string.Empty; //玩家ID
        /// <summary>
        /// Kept as text, so whoever writes it and whoever parses it have to agree on one date
        /// format.
        /// </summary>
        public string LastUpdateDateTimeString = string.Empty; //最後更新資料的日期（字串）
    }

    //-----------------------------------------------------------------
    // 回復 - RankingList, RankingDetail(SimpleProfile)
    //-----------------------------------------------------------------
    public class ResponseRankDataSync
    {
        public bool IsUpdated; //<-有無最新版
        public PvpRankingDatas Rankings = new PvpRankingDatas(); //<-每名玩家的RankingData
    }

    //-----------------------------------------------------------------
    // 請求 - 同時複寫全部紀錄
    //-----------------------------------------------------------------
    public class RequestRecordBoxSync
    {
        public string PlayerId = string.Empty; //玩家ID
        /// <summary>
        /// Both counters start at 0 on a new request; the server is told the last id held for
        /// attack and for defense separately.
        /// </summary>
        public int LastAttackRecordId = 0; //<-記錄目前最後一筆進攻的資料
        public int LastDefenseRecordId = 0; //<-記錄目前最後一筆防守的資料
    }

    //-----------------------------------------------------------------
    // 回復 - 同時複寫全部紀錄
    //-----------------------------------------------------------------
    public class ResponseRecordBoxSync
    {
        /// <summary>
        /// Unlike the other response members, neither box has a default instance, so either can be
        /// null when not filled.
        /// </summary>
        public PvpRecordBox AttackBox; //<-進攻紀錄
        public PvpRecordBox DefenseBox; //<-防守紀錄
    }
}
