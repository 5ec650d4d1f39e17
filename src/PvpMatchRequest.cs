/*
 * Defines the request and response messages for the match flow that PvpMatchManager posts:
 * searching for an enemy, starting a match with a team of role ids and ending it with a result.
 * Responses carry the rank, profile, currency, item and quest changes that the manager writes back
 * to the player.
 */
using System.Collections.Generic;
using SimpleJson;
using SyreVik.Util;
using Quest;
using Item;

#region RequestPvpSearchEnemy
public class RequestPvpSearchEnemy
{
    public string PlayerId;
}

#region response

public class ResponsePvpSearchEnemy
{
    public PvpMatchData MatchData = new PvpMatchData();
    public Currency UpdateCurrency = Currency.Zero;
    public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
}

#endregion
#endregion

#region RequestPvpStartMatch
public class RequestPvpStartMatch
{
    public string PlayerId = string.Empty;
    public List<string> AttackTeamRoles = new List<string>();
}

#region response

public class ResponsePvpStartMatch
{
    public PvpProfile Profile = new PvpProfile();
    public PvpRankData RankData = new PvpRankData();
    public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
}

#endregion
#endregion

#region RequestPvpEndMatch
public class RequestPvpEndMatch
{
    public string PlayerId = string.Empty;
    public Pvp.PvpMatchResultData ResultData = new Pvp.PvpMatchResultData();
}

#region response

public class ResponsePvpEndMatch
{
    public int OldRank;
    public int NewRank;
    public Pvp.PvpMatchResultData ResultData = new Pvp.PvpMatchResultData();
    public Currency UpdateCurrency = Currency.Zero;
    public List<ItemData> UpdateItemDatas = new List<ItemData>();
    public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();

    /// <summary>
    /// True when the end-of-match ranks differ, e.g. OldRank 12 and NewRank 9; equal ranks give
    /// false.
    /// </summary>
    public bool IsRankChanged
    {
        get { return OldRank != NewRank; }
    }
}

#endregion
#endregion
