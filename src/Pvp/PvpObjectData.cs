/*
 * Holds the saved state of one PVP map object: its identity, status, level, grid place, timer and
 * production info. From that state it works out timers, table lookups, upgrade limits and loot or
 * harvest amounts. Identity lives in Index, and SerialId, Type, Id and TypeId only forward to it;
 * Status is stored as the integer StatusId. Timers are kept as the formatted string FinishedTime,
 * which SetFinishedTime writes and FinishedDateTime parses back. CheckFinishedTime moves an object
 * out of LevelUp or InProduction once that time passes, and the loot methods call it themselves,
 * so reading loot can change Status and FinishedTime.
 */
namespace Pvp
{
    public class PvpObjectData
    {
        public PvpObjectDataIndex Index;
        public int StatusId;
        public PvpObjectPlace Place;
        public int Level = 1;
        /// <summary>
        /// Empty means no timer is set; the first read of FinishedDateTime replaces it with the
        /// current local time.
        /// </summary>
        public string FinishedTime = string.Empty;
        public ProductionInfo ProductInfo = ProductionInfo.Default;

        public PvpObjectData()
        {
        }

        public int SerialId
        {
            get { return Index.SerialId; }
            set { Index.SerialId = value; }
        }

        public EPvpObjectType Type
        {
            get { return Index.Type; }
            set { Index.Type = value; }
        }

        public string Id
        {
            get { return Index.Id; }
            set { Index.Id = value; }
        }

        public int TypeId
        {
            get { return Index.TypeId; }
            set { Index.TypeId = value; }
        }

        public EPvpObjectStatus Status
        {
            get { return (EPvpObjectStatus)StatusId; }
            set { StatusId = (int)value; }
        }

        public bool IsWaitForHarvest
        {
            get
            {
                // True only once the production timer has run out while the status still says
                // InProduction, that is, before CheckFinishedTime has moved it to WaitForHarvest.
                return this.Status == EPvpObjectStatus.InProduction && SyreVik.DateTimeHelper.GetLocalTime() >= this.FinishedDateTime;
            }
        }

        public bool IsWaitForLevelUp
        {
            get
            {
                return this.Status == EPvpObjectStatus.LevelUp && SyreVik.DateTimeHelper.GetLocalTime() >= this.FinishedDateTime;
            }
        }

        public System.DateTime FinishedDateTime
        {
            get
            {
                // Reading this property has a side effect: an empty FinishedTime is stamped with
                // the current local time and kept. An object with no timer therefore counts as
                // already finished, and later reads return that same stored moment.
                if (string.IsNullOrEmpty(this.FinishedTime))
                {
                    this.FinishedTime = SyreVik.DateTimeHelper.GetLocalTime().ToString("yyyy/MM/dd HH:mm:ss");
                }

                // Parses the same "yyyy/MM/dd HH:mm:ss" layout that SetFinishedTime and the line
                // above write.
                return System.DateTime.Parse(this.FinishedTime);
            }
        }

        public int LeftSeconds(System.DateTime inNow)
        {
            var d = FinishedDateTime - inNow;
            // Clamps to zero once finished and drops fractions: 90.7 seconds remaining gives 90,
            // and a time 5 seconds in the past gives 0.
            if (d.TotalSeconds <= 0) return 0;
            return (int)d.TotalSeconds;
        }

        public string ToLeftTime(System.DateTime inNow)
        {
            var sec = LeftSeconds(inNow);
            return sec <= 0 ? "00:00:00" : SyreVik.DateTimeHelper.SecondsToTimeString(sec);
        }

        public PvpObjectData Clone()
        {
            PvpObjectData d = new PvpObjectData();
            // Clone goes through SetValue, so it copies exactly the fields SetValue copies.
            d.SetValue(this);
            return d;
        }

        public bool IsSameObject(PvpObjectData inOther)
        {
            return inOther != null && this.Index == inOther.Index;
        }

        public void SetValue(PvpObjectData inOther)
        {
            this.SerialId = inOther.SerialId;
            this.Type = inOther.Type;
            this.Id = inOther.Id;
            this.Level = inOther.Level;
            // A new PvpObjectPlace is built from the source's place, so moving the copy later does
            // not move the source's place object.
            this.Place = new PvpObjectPlace(inOther.Place);
            this.StatusId = inOther.StatusId;
            this.FinishedTime = inOther.FinishedTime;
            // ProductInfo is assigned as is, not rebuilt.
            this.ProductInfo = inOther.ProductInfo;
        }

        public Role.EElementType ElementType
        {
            get
            {
                // Only element containers carry an element. Their Id is parsed as the integer
                // value of the element enum, so Id "3" gives (EElementType)3, and int.Parse throws
                // if such an Id is not numeric.
                return string.IsNullOrEmpty(this.Id) || this.Type != EPvpObjectType.ElementContainer ? Role.EElementType.None : (Role.EElementType)int.Parse(this.Id);
            }
        }

        public bool IsPlaced(PvpLevelTableData inLevelData)
        {
            return this.Place != null && Place.IsValid(inLevelData);
        }

        public void ResetPlace()
        {
            if (this.Place == null)
            {
                this.Place = new PvpObjectPlace();
            }
            else
            {
                // An existing Place object is reset in place, so anything else holding that same
                // instance sees the reset too.
                this.Place.Reset();
            }
        }

        public string GetBlockId()
        {
            var tableData = PvpBlockTableData.GetTableData(this.Level);
            // Falls back to block id "1" when the block table has no row for this level.
            return tableData == null ? "1" : tableData.BlockId;
        }

        public EBlockCategory BlockCategory
        {
            get
            {
                // Each listed object type has its own category; any other type maps to SPACE.
                return this.Type == EPvpObjectType.Role ? EBlockCategory.PVP_ROLE :
                       this.Type == EPvpObjectType.Block ? EBlockCategory.PVP_BLOCK :
                       this.Type == EPvpObjectType.ElementContainer ? EBlockCategory.PVP_ELEMENT_CONTAINER :
                       this.Type == EPvpObjectType.SeedContainer ? EBlockCategory.PVP_SEED_CONTAINER :
                       this.Type == EPvpObjectType.Trap ? EBlockCategory.PVP_TRAP :
                       this.Type == EPvpObjectType.MainCastle ? EBlockCategory.PVP_MAIN_CASTLE :
                       EBlockCategory.SPACE;
            }
        }

        public EBlockContainerStatus GetContainerStatus
        {
            get
            {
                // Full covers two cases: a production whose timer has run out but has not been
                // checked yet, and one already moved to WaitForHarvest. Half means production is
                // still running, and every other status shows Empty.
                return IsWaitForHarvest || Status == EPvpObjectStatus.WaitForHarvest ? EBlockContainerStatus.Full :
                       Status == EPvpObjectStatus.InProduction ? EBlockContainerStatus.Half :
                       EBlockContainerStatus.Empty;
            }
        }

        public Currency LevelUpCost
        {
            get
            {
                // Only blocks, both container kinds and the main castle take upgrade costs from
                // their level tables; every other type costs Currency.Zero. Containers look up
                // their row by element type and level, so a seed container uses ElementType None.
                return this.Type == EPvpObjectType.Block ? PvpBlockTableData.GetTableData(this.Level).LevelUpCost :
                       this.Type == EPvpObjectType.ElementContainer || this.Type == EPvpObjectType.SeedContainer ? PvpContainerTableData.GetTableData(this.ElementType, this.Level).LevelUpCost :
                       this.Type == EPvpObjectType.MainCastle ? PvpMainCastleTableData.GetTableData(this.Level).LevelUpCost :
                       Currency.Zero;
            }
        }

        public bool IsLevelMax
        {
            get
            {
                // Types without a level table count as already at max level.
                return Type == EPvpObjectType.Block ? Level >= PvpBlockTableData.MaxLevel :
                       Type == EPvpObjectType.ElementContainer || Type == EPvpObjectType.SeedContainer ? Level >= PvpContainerTableData.GetMaxLevel(this.ElementType) :
                       Type == EPvpObjectType.MainCastle ? Level >= PvpMainCastleTableData.MaxLevel : true;
            }
        }

        public bool CheckFinishedTime(System.DateTime inNow)
        {
            // Only LevelUp and InProduction have timers to finish; every other status returns
            // false and nothing changes.
            switch (this.Status)
            {
                case EPvpObjectStatus.LevelUp:
                    if (inNow >= this.FinishedDateTime)
                    {
                        // Finishing an upgrade returns the object to idle one level higher and
                        // clears the timer, so the next FinishedDateTime read stamps a fresh
                        // current time.
                        this.Status = EPvpObjectStatus.None;
                        this.Level += 1;
                        this.FinishedTime = string.Empty;
                        return true;
                    }
                    break;

                case EPvpObjectStatus.InProduction:
                    if (inNow >= this.FinishedDateTime)
                    {
                        // Finished production does not go back to idle; it waits to be harvested.
                        this.Status = EPvpObjectStatus.WaitForHarvest;
                        this.FinishedTime = string.Empty;
                        return true;
                    }
                    break;
            }

            return false;
        }

        public EPvpObjectLevelLimit IsLevelLimit(PvpLevelTableData inLevelData, int inMainCastleLevel)
        {
            // Busy states block an upgrade before any level checks run.
            switch (this.Status)
            {
                case EPvpObjectStatus.InProduction:
                    return EPvpObjectLevelLimit.InProduction;
                case EPvpObjectStatus.LevelUp:
                    return EPvpObjectLevelLimit.LevelUp;
                case EPvpObjectStatus.WaitForHarvest:
                    return EPvpObjectLevelLimit.WaitForHarvest;
            }

            if (IsLevelMax)
            {
                return EPvpObjectLevelLimit.MaxLevel;
            }

            // If the table has no row for the given main castle level, the object is reported as
            // maxed.
            var castleData = PvpMainCastleTableData.GetTableData(inMainCastleLevel);
            if (castleData == null)
            {
                return EPvpObjectLevelLimit.MaxLevel;
            }

            switch (this.Type)
            {
                case EPvpObjectType.MainCastle:
                    // The main castle is capped by the stage's level data. Other objects are
                    // capped by the main castle's current row: with MaxBlockLevel 5, a level 5
                    // block reports NeedMainCastleLevel until the castle is upgraded.
                    return this.Level >= inLevelData.MainCastleLevelMax ? EPvpObjectLevelLimit.MaxLevel : EPvpObjectLevelLimit.None;
                case EPvpObjectType.Block:
                    return this.Level >= castleData.MaxBlockLevel ? EPvpObjectLevelLimit.NeedMainCastleLevel : EPvpObjectLevelLimit.None;
                case EPvpObjectType.ElementContainer:
                case EPvpObjectType.SeedContainer:
                    return this.Level >= castleData.MaxContainerLevel ? EPvpObjectLevelLimit.NeedMainCastleLevel : EPvpObjectLevelLimit.None;
            }

            // Roles, traps and any other type fall through to MaxLevel.
            return EPvpObjectLevelLimit.MaxLevel;
        }

        public Item.ItemData LootableItem(System.DateTime inNow, float inRate = 1f)
        {
            // LootableCount runs first and may move the status to WaitForHarvest.
            int cnt = LootableCount(inNow, inRate);
            var tableData = PvpSeedTableData.GetTableData(this.ProductInfo.SeedId);
            // Returns null when the seed id has no table row or the count is zero.
            if (tableData == null) return null;
            return cnt > 0 ? new Item.ItemData { Count = cnt, Id = tableData.ProductItemId } : null;
        }

        public Item.ItemData HarvestableItem()
        {
            // Only seed containers that are producing or waiting for harvest can be harvested;
            // idle and upgrading ones yield null.
            if (this.Type != EPvpObjectType.SeedContainer || this.Status == EPvpObjectStatus.None || this.Status == EPvpObjectStatus.LevelUp)
            {
                return null;
            }

            var tableData = PvpSeedTableData.GetTableData(this.ProductInfo.SeedId);
            if (tableData == null) return null;
            // Unlike LootableCount, the harvest count comes straight from ProductInfo and is not
            // scaled by a rate.
            int cnt = ProductInfo.AllowHarvestCount();
            return cnt > 0 ? new Item.ItemData { Count = cnt, Id = tableData.ProductItemId } : null;
        }

        public Currency LootableCurrency(System.DateTime inNow, float inRate = 1f)
        {
            switch (this.Type)
            {
                case EPvpObjectType.MainCastle:
                    {
                        // The main castle's full level reward is scaled by inRate through
                        // Currency.Rate.
                        var newR = PvpMainCastleTableData.GetTableData(Level).Reward;
                        newR.Rate(inRate);
                        return newR;
                    }

                case EPvpObjectType.ElementContainer:
                    {
                        int cnt = LootableCount(inNow, inRate);
                        // Element containers pay in their own element, as many units as
                        // LootableCount gives.
                        return cnt > 0 ? new Currency(this.ElementType, cnt) : Currency.Zero;
                    }
            }

            return Currency.Zero;
        }

        public int LootableCount(System.DateTime inNow, float inRate = 1f)
        {
            if ((this.Type != EPvpObjectType.ElementContainer && this.Type != EPvpObjectType.SeedContainer) || this.Status == EPvpObjectStatus.None || this.Status == EPvpObjectStatus.LevelUp)
            {
                return 0;
            }

            // Checking first turns a finished production into WaitForHarvest and clears its timer.
            // LeftSeconds then reads a timer re-stamped to the current local time, which gives 0
            // when inNow comes from that same clock.
            this.CheckFinishedTime(inNow);

            int leftSec = LeftSeconds(inNow);
            // The rate is applied after CurrentLootableCount and the result truncated, so 7 at
            // rate 0.5 gives 3.
            int cnt = (int)(ProductInfo.CurrentLootableCount(leftSec) * inRate);
            return cnt;
        }

        public Currency HarvestableCurrency()
        {
            switch (this.Type)
            {
                case EPvpObjectType.MainCastle:
                    // Harvesting the main castle pays its full table reward, with no status check
                    // and no rate.
                    return PvpMainCastleTableData.GetTableData(Level).Reward;
                case EPvpObjectType.ElementContainer:
                    {
                        if (this.Status == EPvpObjectStatus.None || this.Status == EPvpObjectStatus.LevelUp)
                        {
                            return Currency.Zero;
                        }

                        int cnt = ProductInfo.AllowHarvestCount();
                        return cnt > 0 ? new Currency(this.ElementType, cnt) : Currency.Zero;
                    }
            }

            return Currency.Zero;
        }

        public void SetFinishedTime(int inSeconds)
        {
            // Stored in the layout FinishedDateTime parses; the format drops any part of a second.
            FinishedTime = SyreVik.DateTimeHelper.GetLocalTime().AddSeconds(inSeconds).ToString("yyyy/MM/dd HH:mm:ss");
        }
    }
}
