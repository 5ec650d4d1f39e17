/*
 * Stores one player's summon state for one summon type as plain fields, and lazily resolves its
 * table data and a rule object that keeps a back-reference to it. Queries and actions such as
 * IsFreeNow, UseFreeSummon and ToNextFreeTime are forwarded to that rule, which reads and writes
 * this profile's counters. Elapsed time is measured from the parsed LastFreeTime string to the
 * local time.
 */
using System;
using SyreVik;
using TableData;
using UnityEngine;

namespace Summon
{
    public class SummonProfile  
    {
        public const int MaxExtraCount = 10;

        public string LastFreeTime = string.Empty;
        public int SummonTypeId;
        public int ExtraCount;
        public int FreeCount;

        /// <summary>
        /// Excluded from serialization and rebuilt on first access from SummonTypeId.
        /// </summary>
        [NonSerialized]
        SummonMainTableData _summonData;

        [NonSerialized] 
        private BaseSummonRule _summonRule = null;

        public string ObjectId { get; set; }
        public string PlayerId { get; set; }

        public ESummonType SummonType
        {
            get
            {
                return (ESummonType) SummonTypeId;
            }
        }
        
        public SummonMainTableData SummonData
        {
            get
            {
                // Cached after the first lookup, so a later change to SummonTypeId does not change
                // the table data returned.
                return _summonData ?? (_summonData = SummonMainTableData.GetTableData(SummonTypeId));
            }
        }

        public BaseSummonRule SummonRule
        {
            get
            {
                if (_summonRule != null)
                {
                    return _summonRule;
                }
                
                // Unknown type ids fall back to the normal rule.
                switch (SummonType)
                {
                    case ESummonType.Normal:
                        _summonRule = new NormalSummonRule();
                        break;
                    case ESummonType.DiamondOne:
                        _summonRule = new DiamondOneRule();
                        break;
                    case ESummonType.DiamondTen:
                        _summonRule = new DiamondTenRule();
                        break;
                    default:
                        _summonRule = new NormalSummonRule();
                        break;
                }

                // The rule reads and writes the counters through this back-reference, so it has to
                // be set before the rule is returned.
                _summonRule.Profile = this;
                return _summonRule;
            }
        }

        public void SetData(SummonProfile inOther)
        {
            if (inOther == null)
            {
                return;
            }
            
            // Copies only the counters and LastFreeTime; the type, ids and cached rule stay as
            // they are.
            ExtraCount = inOther.ExtraCount;
            LastFreeTime = inOther.LastFreeTime;
            FreeCount = inOther.FreeCount;
        }
        
        public void Reset()
        {
            SummonRule.Reset();
        }

        public void FreeCountCheck()
        {
            SummonRule.FreeCountCheck();
        }

        public DateTime GetLastFreeTime()
        {
           // Parsing uses the current culture, and text that cannot be parsed throws
           // FormatException.
           return DateTime.Parse(LastFreeTime);
        }
        
        //time may be negative if time not sync
        public float SecondSpendFromLastFree()
        {
            DateTime lastFreeTime = GetLastFreeTime();
            return (float)(DateTimeHelper.GetLocalTime() - lastFreeTime).TotalSeconds;
        }

        public bool IsFreeNow
        {
            get
            {
                return SummonRule.IsFreeNow();
            }
        }

        public void UseFreeSummon()
        {
            SummonRule.UseFreeSummon();
        }

        public string ToNextFreeTime
        {
            get
            {
                return SummonRule.ToNextFreeTime();
            }
        }
    }
}
