/*
 * Types for trial content. TrialTableData is one stage row. DungeonData groups a dungeon's rows
 * together with the weekdays it is open. TrialProfile tracks a player's remaining daily challenges
 * and refills them to 3 when the stored date is earlier than today.
 */
using System;
using System.Collections.Generic;
using SyreVik;
using Stage;

public class TrialTableData
{
    public string DungeonId = string.Empty;
    public string DayOfWeekIds = string.Empty;
    public int Difficulty = 1;
    public int RequireLevel;
    public string DifficultyIcon = string.Empty;
    public string StageId = string.Empty;
}

public class DungeonData
{
    public string Id;
    public List<TrialTableData> StageList = new List<TrialTableData>();
    public List<DayOfWeek> EnableDays = new List<DayOfWeek>(); 

    public bool IsEnable
    {
        get
        {
            var day = DateTimeHelper.GetLocalTime().DayOfWeek;
            return EnableDays.Contains(day);
        }
    }

    public void SetDayOfWeeks(string inDayOfWeekIds)
    {
        EnableDays.Clear();
        if (string.IsNullOrEmpty(inDayOfWeekIds))
            return;
        // The ids are semicolon-separated integers cast to DayOfWeek, where 0 is Sunday, so
        // "1;3;5" means Monday, Wednesday and Friday; int.Parse throws on a part that is not
        // numeric.
        string[] parts = inDayOfWeekIds.Split(new[]{';'});
        foreach (var part in parts)
        {
            DayOfWeek dayOfWeek = (DayOfWeek)(int.Parse(part));
            EnableDays.Add(dayOfWeek);
        }
    }
}

public class TrialProfile
{
    [NonSerialized]
    public string ObjectId;

    [NonSerialized]
    public string PlayerId;

    public const int DailyChallengeNum = 3;

    /// <summary>
    /// Set to the current date when the profile is constructed.
    /// </summary>
    public string Date = DateTimeHelper.GetCurrentDate();
    public int AllowChallengeNum = DailyChallengeNum;

    public void SetData(TrialProfile inOther)
    {
        if (inOther == null)
            return;
        Date = inOther.Date;
        AllowChallengeNum = inOther.AllowChallengeNum;
    }

    public bool IsAllowChallenge
    {
        get
        {
            // Runs the recharge check before reading the count, so a new day counts as having full
            // challenges.
            CheckRecharge();
            return AllowChallengeNum > 0;
        }
    }

    public bool CheckRecharge()
    {
        // Only the date parts are compared; if today is later than the stored Date, the date
        // becomes today, the count is reset to 3 and true is returned, and otherwise nothing
        // changes.
        var now = DateTimeHelper.GetLocalTime().Date;
        var theDate = DateTimeHelper.GetDate(Date);
        if (now > theDate)
        {
            Date = now.ToString("yyyy/MM/dd");
            AllowChallengeNum = DailyChallengeNum;
            return true;
        }
        return false;
    }

}
