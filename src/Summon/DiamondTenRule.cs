/*
 * Ten-diamond summon rule: never free, and Reset only clears ExtraCount.
 */
using SyreVik;

namespace Summon
{
    public class DiamondTenRule : BaseSummonRule
    {
        public override void Reset()
        {
            Profile.ExtraCount = 0;
        }
    }
}
