/*
 * Rule for the normal summon: a daily allowance of free summons is refilled when the local date
 * differs from the date of LastFreeTime, and a summon is free only while some remain and
 * FreeResetSecond has passed since LastFreeTime.
 */
using System;
using SyreVik;

namespace Summon
{
    public class NormalSummonRule : BaseSummonRule
    {
        public override void Reset()
        {
            Profile.ExtraCount = 0;
            Profile.FreeCount = Profile.SummonData.DailyFreeCount;
        }

        public override void FreeCountCheck()
        {
            DateTime nowTime = DateTimeHelper.GetLocalTime();
            DateTime lastTime = Profile.GetLastFreeTime();
            // Only calendar dates are compared, so a last free time of 23:59 yesterday refills at
            // 00:00 today.
            if (nowTime.Date != lastTime.Date)
            {
                Profile.FreeCount = Profile.SummonData.DailyFreeCount;
            }
        }

        public override bool IsFreeNow()
        {
            return (Profile.FreeCount > 0) && (Profile.SecondSpendFromLastFree() > Profile.SummonData.FreeResetSecond);
        }

        public override void UseFreeSummon()
        {
            Profile.FreeCount--;
            // Clamped at zero so repeated calls with no free summon left cannot drive the count
            // negative.
            if (Profile.FreeCount < 0)
            {
                Profile.FreeCount = 0;
            }
        }

        public override string ToNextFreeTime()
        {
            int leftTime = (int) (Profile.SummonData.FreeResetSecond -
                                  Profile.SecondSpendFromLastFree());
            if (Profile.FreeCount > 0  && leftTime > 0)
            {
                return DateTimeHelper.SecondsToTimeString(leftTime);
            }
                
            return string.Empty;
        }
    }
}
