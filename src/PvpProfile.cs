/*
 * Tracks a player's daily PVP challenge allowance: a stored date, the challenges left, and how
 * many extra recharges were used that day. Reading IsAllowChallenge first runs CheckRecharge,
 * which resets the allowance to DailyChallengeNum and the recharge count to zero once the local
 * date moves past the stored date.
 */
using System;
using SyreVik;

[Serializable]
public class PvpProfile
{
    [NonSerialized]
    public string PlayerId;

    public int RechargedTimes;
    public string Date = DateTimeHelper.GetCurrentDate();
    public const int DailyChallengeNum = 10;
    public int AllowChallengeNum = DailyChallengeNum;

    public void SetValue(PvpProfile inOther)
    {
        if (inOther == null) return;

        Date = inOther.Date;
        AllowChallengeNum = inOther.AllowChallengeNum;
        RechargedTimes = inOther.RechargedTimes;
    }

    public bool IsAllowChallenge
    {
        get
        {
            CheckRecharge();
            return AllowChallengeNum > 0;
        }
    }

    public bool CheckRecharge()
    {
        var current = DateTimeHelper.GetLocalTime().Date;
        // Whole dates are compared: stored yesterday and today now gives a reset; stored today or
        // later leaves everything unchanged.
        var vacuate = DateTimeHelper.GetDate(Date);

        if (current <= vacuate)
        {
            return false;
        }

        Date = current.ToString("yyyy/MM/dd");
        AllowChallengeNum = DailyChallengeNum;
        RechargedTimes = 0;

        return true;
    }

    public void ForceRecharge()
    {
        AllowChallengeNum = DailyChallengeNum;
        // Unlike the daily reset, a forced recharge keeps the date and counts up RechargedTimes.
        RechargedTimes++;
    }
}
