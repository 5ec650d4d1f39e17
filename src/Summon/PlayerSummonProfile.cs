/*
 * Keeps one SummonProfile per summon type and forwards reset and daily free-count checks to each
 * of them in list order.
 */
using System.Collections.Generic;
using SyreVik;
using TableData;

namespace Summon
{
    public class PlayerSummonProfile
    {
        /// <summary>
        /// Order must match the ESummonType values because GetSummonProfile indexes by the enum's
        /// integer; a LastFreeTime far in the past exceeds any reset interval and differs in date
        /// from today.
        /// </summary>
        public List<SummonProfile> Profiles = new List<SummonProfile>()
        {
            new SummonProfile{ SummonTypeId = (int)ESummonType.Normal, LastFreeTime = "2000/01/01" },
            new SummonProfile{ SummonTypeId = (int)ESummonType.DiamondOne, LastFreeTime = "2000/01/01" },
            new SummonProfile{ SummonTypeId = (int)ESummonType.DiamondTen, LastFreeTime = "2000/01/01" },
        };

        public SummonProfile GetSummonProfile(ESummonType inType)
        {
            return Profiles[(int) inType];
        }
        
        public void Reset()
        {
            foreach (SummonProfile profile in Profiles)
            {
                profile.Reset();
            }
        }

        public void FreeCountCheck()
        {
            foreach (SummonProfile profile in Profiles)
            {
                profile.FreeCountCheck();
            }
        }

    }
}
