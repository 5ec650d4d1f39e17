/*
 * Rule for the single diamond summon: it is free whenever more than FreeResetSecond seconds have
 * passed since LastFreeTime, with no daily count limit.
 */
using SyreVik;

namespace Summon
{
    public class DiamondOneRule : BaseSummonRule
    {

        public override void Reset()
        {
            Profile.ExtraCount = 0;
        }

       
        public override bool IsFreeNow()
        {
            return Profile.SecondSpendFromLastFree()
                   > Profile.SummonData.FreeResetSecond;
        }

        public override void UseFreeSummon()
        {
            Profile.FreeCount = 1;
        }

        public override string ToNextFreeTime()
        {
            // Example: with a reset of 3600 and 3000 seconds elapsed, 600 seconds are left; at
            // zero or below the result is empty.
            int leftTime = (int) (Profile.SummonData.FreeResetSecond -
                            Profile.SecondSpendFromLastFree());
            if (leftTime > 0)
            {
                return DateTimeHelper.SecondsToTimeString(leftTime);
            }
                
            return string.Empty;
        }
    }
}
