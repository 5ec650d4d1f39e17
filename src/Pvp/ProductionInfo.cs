/*
 * Holds one seed's production figures for a container and turns a remaining-time value into
 * produced, protected and lootable amounts. The table-data constructor scales the seed's base
 * count and time by the container's percentage rates. ProductRate maps seconds left to a 0–1
 * progress fraction, which CurrentCount and CurrentLootableCount multiply in. RobbedCount is the
 * running total already taken; AddRobbedCount caps it at Count, and both AllowHarvestCount and
 * MaxLootableCount subtract it.
 */
using System;
using SyreVik;
using UnityEngine;

namespace Pvp
{
    public struct ProductionInfo
    {
        public string SeedId;
        public int Count;               //this level do production count
        public int ProductSeconds;      //this level production spend time.
        public int RobbedCount;
        public int OriCount;            //ori seed do production count
        public int OriProductSeconds;   //ori seed production timespent
        public float ProtectRate;

        public ProductionInfo(
            string inSeedId = "",
            int inCount = 0,
            int inProductSeconds = 0,
            int inRobbedCount = 0,
            int inOriCount = 0,
            int inOriProductSeconds = 0,
            float inProtectRate = 0f)
        {
            SeedId = inSeedId;
            Count = inCount;
            ProductSeconds = inProductSeconds;
            RobbedCount = inRobbedCount;
            OriCount = inOriCount;
            OriProductSeconds = inOriProductSeconds;
            ProtectRate = inProtectRate;
        }

        public ProductionInfo(PvpSeedTableData inSeedTableData,
            PvpContainerTableData inContainerTableData)
        {
            SeedId = inSeedTableData.Id;
            OriCount = inSeedTableData.Count;
            OriProductSeconds = inSeedTableData.Seconds;

            ProtectRate = inContainerTableData.ProtectRate;
            
            // Count grows by ImproveCountRate percent: OriCount 10 with rate 50 gives 10 * 1.5 =
            // 15. Convert.ToInt32 rounds ties to even, so 2.5 becomes 2.
            Count = System.Convert.ToInt32(OriCount*(1f + inContainerTableData.ImproveCountRate/100f));

            // Time shrinks by ReduceTimeRate percent: 100 seconds at rate 25 gives 75. A rate
            // above 100 would make the result negative, so it is floored at zero.
            ProductSeconds =  System.Convert.ToInt32(OriProductSeconds*(1f - inContainerTableData.ReduceTimeRate/100f));
            if (ProductSeconds < 0)
                ProductSeconds = 0;
        }

        public static ProductionInfo _default = new ProductionInfo();
        /// <summary>
        /// Because this is a struct, the property returns a copy, and changes made to that copy
        /// leave _default untouched.
        /// </summary>
        public static ProductionInfo Default { get { return _default; } }

        /// <summary>
        /// The maximum defaults to int.MaxValue, so a call with two arguments acts only as a lower
        /// bound, which is how MaxProtectCount uses it.
        /// </summary>
        public static int Clamp(int value, int inclusiveMinimum, int inclusiveMaximum = int.MaxValue)
        {
            if (value < inclusiveMinimum)
            {
                return inclusiveMinimum;
            }
            return value > inclusiveMaximum ? inclusiveMaximum : value;
        }

        /// <summary>
        /// Returns the fraction of production time already elapsed: with ProductSeconds 100 and 25
        /// seconds left, 1 - 25/100 = 0.75. Zero ProductSeconds yields 0 instead of dividing by
        /// zero. The result is clamped to 0..1, so negative seconds left read as finished.
        /// </summary>
        public float ProductRate(int inLeftSeconds)
        {
            if (ProductSeconds == 0)
                return 0f;
            var rst = 1f - (float)inLeftSeconds / ProductSeconds;
            if (rst < 0f)
            {
                return 0f;
            }
            if (rst > 1f)
            {
                return 1f;
            }

            return rst;
        }

        public int AllowHarvestCount()
        {
            var allowHarvestCount = Count - RobbedCount;
            return allowHarvestCount <= 0 ? 0 : allowHarvestCount;
        }

        public void AddRobbedCount(int inRobbedCount)
        {
            // After this call RobbedCount never exceeds Count, so AllowHarvestCount cannot come
            // out below zero.
            RobbedCount += inRobbedCount;
            if (RobbedCount > Count)
                RobbedCount = Count;
        }

        public int MaxProtectCount
        {
            get 
            { 
                // ProtectRate is a percentage: Count 15 at rate 20 protects 3.
                return Clamp(Convert.ToInt32(Count * (ProtectRate / 100f)), 0); 
            }
        }

        public int MaxLootableCount
        {
            get 
            { 
                // This is the amount neither protected nor already robbed: Count 15, protected 3
                // and robbed 4 leave 8, clamped to 0..Count.
                return Clamp(Count - (MaxProtectCount + RobbedCount), 0, Count);
            }
        }

        public int CurrentCount(int inLeftSeconds)
        {
            return Clamp(System.Convert.ToInt32(Count * ProductRate(inLeftSeconds)), 0, Count); 
        }

        public int CurrentLootableCount(int inLeftSeconds)
        {
            var maxCount = MaxLootableCount;
            // The lootable share follows production progress and is scaled by the global
            // PvpRobbedRate percentage. A maximum of 8 at progress 0.5 and rate 50 gives 8 * 0.5 *
            // 0.5 = 2. The result never exceeds MaxLootableCount.
            var count = Convert.ToInt32(maxCount 
                * ProductRate(inLeftSeconds) 
                * (GlobalSetting.Setting.PvpRobbedRate / 100f));
            return Clamp(count, 0, maxCount);
        }
    }
}
