/*
 * Serializable PVP rank record for one player: score, win and loss counts, display info, and
 * several end times kept as "yyyy/MM/dd HH:mm:ss" strings. The boolean properties compare those
 * strings with DateTimeHelper's local time, so their values change as time passes without any
 * call. The rank table row is found from Score and cached. The Set methods that take seconds write
 * an end time of now plus that many seconds.
 */
using System;
using SyreVik;
using Player;

[Serializable]
public class PvpRankData
{
    public const int MaxMatchSeconds = 120;
    public const int AutoStartMatchSeconds = 30;

    [NonSerialized]
    public string PlayerId;

    public string FormattedId = string.Empty;
    public int Level = 1;
    public int Ranking;
    public int Score;
    public int WinCount;
    public int LoseCount;
    public string Name = string.Empty;
    public string Icon = string.Empty;
    public string LastAttackTime = string.Empty;
    public string LastDefenseTime = string.Empty;
    public string SearchedEndTime = string.Empty;

    /// <summary>
    /// 保护罩截止
    /// </summary>
    public string ShieldEndTime = string.Empty;
    /// <summary>
    /// 购买保护罩冷却截止
    /// </summary>
    public string ShieldBuyCDEndTime = string.Empty;

    /// <summary>
    /// 赛季开始时间
    /// </summary>
    public string SeasonStartTime = string.Empty;
    /// <summary>
    /// 赛季结束时间
    /// </summary>
    public string SeasonEndTime = string.Empty;


    /// <summary>
    /// Goes through TableData, so it follows the current Score rather than the stored Level field.
    /// </summary>
    public int PvpRank
    {
        get { return TableData.Id; }
    }

    public const int SearchedProtectedSeconds = 210;

    private PvpRankTableData _tableData;

    public PvpRankTableData TableData
    {
        get
        {
            // The cached row is reused only while the score still falls within its range; after
            // AddScore or SetValue changes the score, it is looked up again.
            if (_tableData != null && _tableData.InRank(Score))
            {
                return _tableData;
            }

            _tableData = PvpRankTableData.GetId(Score);
            return _tableData;
        }
    }

    public void SetValue(PvpRankData inOther)
    {
        // PlayerId is copied here even though it is not serialized; the cached table row is kept
        // and rechecked on its next read.
        PlayerId = inOther.PlayerId;

        FormattedId = inOther.FormattedId;
        Name = inOther.Name;
        Icon = inOther.Icon;
        Level = inOther.Level;
        Ranking = inOther.Ranking;
        Score = inOther.Score;
        WinCount = inOther.WinCount;
        LoseCount = inOther.LoseCount;
        LastAttackTime = inOther.LastAttackTime;
        LastDefenseTime = inOther.LastDefenseTime;
        SearchedEndTime = inOther.SearchedEndTime;
        ShieldEndTime = inOther.ShieldEndTime;
        ShieldBuyCDEndTime = inOther.ShieldBuyCDEndTime;
        SeasonStartTime = inOther.SeasonStartTime;
        SeasonEndTime = inOther.SeasonEndTime;
    }

    public void SetName(string inName)
    {
        Name = inName;
    }

    public void SetIcon(string inIcon)
    {
        Icon = inIcon;
    }

    public void AddScore(int inScore)
    {
        Score += inScore;
        // The score never goes below zero: 30 plus -50 gives 0, and Level then becomes the rank
        // row id for a score of 0.
        if (Score < 0)
        {
            Score = 0;
        }

        Level = PvpRankTableData.GetId(Score).Id;
    }

    public bool IsSearchedProtected
    {
        // An empty string means no protection, and protection holds only strictly before the end
        // time.
        get { return !string.IsNullOrEmpty(SearchedEndTime) && DateTimeHelper.GetLocalTime() < DateTimeHelper.TimeStringToDate(SearchedEndTime); }
    }

    public bool IsShieldBuyCDEnd
    {
        // An empty string counts as ended, so a player who never bought a shield has no cooldown.
        get { return string.IsNullOrEmpty(ShieldBuyCDEndTime) || DateTimeHelper.GetLocalTime() > DateTimeHelper.TimeStringToDate(ShieldBuyCDEndTime); }
    }

    public bool IsShieldProtected
    {
        get { return !string.IsNullOrEmpty(ShieldEndTime) && DateTimeHelper.GetLocalTime() < DateTimeHelper.TimeStringToDate(ShieldEndTime); }
    }

    public bool IsShieldAllowBuy
    {
        // A shield can be bought only when its cooldown is over and neither search protection nor
        // a current shield is active.
        get { return IsShieldBuyCDEnd && !IsSearchedProtected && !IsShieldProtected; }
    }

    public string SheildLeftTimeString
    {
        get
        {
            TimeSpan timeSpan = DateTimeHelper.TimeStringToDate(ShieldEndTime) - DateTimeHelper.GetLocalTime();

            return DateTimeHelper.TimeSpanToDateTimeString(timeSpan, false);
        }
    }

    public string ShieldBuyCDLeftTimeString
    {
        get
        {
            TimeSpan timeSpan = DateTimeHelper.TimeStringToDate(ShieldBuyCDEndTime) - DateTimeHelper.GetLocalTime();

            return DateTimeHelper.TimeSpanToDateTimeString(timeSpan, false);
        }
    }

    public void SetShieldProtect(int inSeconds)
    {
        // Written in the same format as the other time fields of this record.
        ShieldEndTime = DateTimeHelper.GetLocalTime().AddSeconds(inSeconds).ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void SetShieldBuyCD(int inSeconds)
    {
        ShieldBuyCDEndTime = DateTimeHelper.GetLocalTime().AddSeconds(inSeconds).ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void SetSearchedEndTime(int inSeconds)
    {
        SearchedEndTime = DateTimeHelper.GetLocalTime().AddSeconds(inSeconds).ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void SetLastAttckTime(DateTime inDateTime)
    {
        LastAttackTime = inDateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    public void SetLastDefenseTime(DateTime inDateTime)
    {
        LastDefenseTime = inDateTime.ToString("yyyy/MM/dd HH:mm:ss");
    }

    public bool IsAllowMatch()
    {
        // A player under search protection or a shield cannot be picked for a match.
        return !IsSearchedProtected && !IsShieldProtected;
    }
}
