/*
 * Data shapes for a PvP match outcome: a record pairs the match setup with its result, and the
 * result holds win state, score changes, rank data, loot and per-object outcomes. Container
 * results and destroyed objects are keyed by PvpObjectDataIndex. They are added through
 * FindOrCreateContainerResult and SetDestroyed, which keep at most one entry per index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreVik;
using Player;
using Pvp;
using UnityEngine;

namespace Pvp
{
    public class PvpMatchRecord
    {
        /// <summary>
        /// [NonSerialized] leaves PlayerId and ObjectId out of serialization.
        /// </summary>
        [NonSerialized]
        public string PlayerId;
        [NonSerialized]
        public string ObjectId;
        public int Id;
        public bool Viewed;
        public PvpMatchData MatchData = new PvpMatchData();
        public PvpMatchResultData ResultData = new PvpMatchResultData();
        public string RecordTime = string.Empty;

        public bool IsAttackWin
        {
            get { return ResultData.AttackerWin; }
        }
    }

    public class PvpRobbedResult
    {
        public int RobbedCount;
        public float DamgeRate;
        public PvpObjectDataIndex Index = PvpObjectDataIndex.Default;
    }

    public class PvpMatchResultData
    {
        public bool AttackerWin;
        public int LeftTimeSeconds;
        public PvpRobbedResult MainCastleResult = new PvpRobbedResult();
        public int AttackScoreChange;
        public int DefenderScoreChange;
        public List<PvpRobbedResult> ContainerMatchResults = new List<PvpRobbedResult>();
        public List<PvpObjectDataIndex> DestroyedResults = new List<PvpObjectDataIndex>();

        public PvpRankData AttackerRankData = new PvpRankData();
        public PvpRankData DefenderRankData = new PvpRankData();

        public List<Item.ItemData> LootItems = new List<Item.ItemData>();
        public Currency LootCurrency = Currency.Zero;

        public PvpRobbedResult FindOrCreateContainerResult(PvpObjectData inObjectData)
        {
            // The lookup compares indexes with ==. A new entry stores a fresh PvpObjectDataIndex
            // built from the object's index, not the object's own index instance.
            var result = ContainerMatchResults.Find(x => x.Index == inObjectData.Index);
            if (result != null)
            {
                return result;
            }

            result = new PvpRobbedResult{Index = new PvpObjectDataIndex(inObjectData.Index)};
            ContainerMatchResults.Add(result);
            return result;
        }

        public void SetDestroyed(PvpObjectData inObjectData)
        {
            // An index already in the list is skipped, so destroying the same object more than
            // once leaves a single entry.
            if (!DestroyedResults.Exists(x => x == inObjectData.Index))
            {
                DestroyedResults.Add(new PvpObjectDataIndex(inObjectData.Index));
            }
        }
    }
}
