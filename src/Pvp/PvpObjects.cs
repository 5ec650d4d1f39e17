/*
 * Keeps one player's PVP objects in a single list and looks them up by type, id, serial id or
 * Index, each time with a linear scan. It also manages the board grid. It can find free cells in
 * order or at random, and it can evict a placed block, role or trap to free a cell.
 * TryReplaceObjects applies a batch of moved objects using those placement helpers, and
 * CheckFinishedTime advances every object's timer in one pass.
 */
using System;
using System.Collections.Generic;

namespace Pvp
{
    public class PvpObjects
    {
        /// <summary>
        /// List order matters: FindFirstReplaceablePalce evicts the first eligible object in this
        /// list.
        /// </summary>
        public List<PvpObjectData> Datas = new List<PvpObjectData>();

        /// <summary>
        /// Shared by every instance and seeded once from the tick count.
        /// </summary>
        public static System.Random Rnd = new System.Random(Environment.TickCount);

        public List<PvpObjectData> QueryByType(EPvpObjectType inType)
        {
            return this.Datas.FindAll(x => x.Type == inType);
        }

        public PvpObjectData QueryById(EPvpObjectType inType, string inId)
        {
            // Returns the first match or null; any later duplicates are never seen.
            return this.Datas.Find(x => x.Type == inType && x.Id == inId);
        }

        public PvpObjectData QueryBySerialId(int inSerialId)
        {
            return this.Datas.Find(x => x.SerialId == inSerialId);
        }

        public PvpObjectData GetOrCreateRoleData(string inRoleId)
        {
            var role = this.Datas.Find(x => x.Type == EPvpObjectType.Role && x.Id == inRoleId);
            if (role == null)
            {
                role = new PvpObjectData();
                role.Type = EPvpObjectType.Role;
                role.Id = inRoleId;
                // New roles start with an empty PvpObjectPlace, so code that reads Place has an
                // object to use before the role is placed.
                role.Place = new PvpObjectPlace();
                this.Datas.Add(role);
            }

            return role;
        }

        public List<PvpObjectData> GetUnPlacedBlocks(int inLevel, PvpLevelTableData inLevelData)
        {
            return this.Datas.FindAll(x => x.Type == EPvpObjectType.Block && !x.IsPlaced(inLevelData) && x.Level == inLevel);
        }

        public PvpObjectData GetFirstUnPlacedBlock(int inLevel, PvpLevelTableData inLevelData)
        {
            return this.Datas.Find(x => x.Type == EPvpObjectType.Block && !x.IsPlaced(inLevelData) && x.Level == inLevel);
        }

        public void PurgeUnPlacedObject(PvpLevelTableData inLevelData)
        {
            // Removes every object that is not validly placed, whatever its type, including roles
            // and containers.
            this.Datas.RemoveAll(x => !x.IsPlaced(inLevelData));
        }

        public PvpObjectPlace FindFirstFreePlace(PvpLevelTableData inLevelData)
        {
            // Scans column by column, with rows inside each column. On a 2 by 2 board with only
            // (0,0) taken, it returns (0,1) before (1,0).
            for (int c = 0; c < inLevelData.Col; ++c)
            {
                for (int r = 0; r < inLevelData.Row; ++r)
                {
                    // A cell counts as taken when any object's Place has its coordinates, whether
                    // or not that object passes IsPlaced.
                    if (this.Datas.Find(x => x.Place.X == c && x.Place.Y == r) == null)
                    {
                        return new PvpObjectPlace(c, r);
                    }
                }
            }

            return null;
        }

        public PvpObjectPlace FindFirstReplaceablePalce(PvpLevelTableData inLevelData, out PvpObjectData outReplacedObject)
        {
            outReplacedObject = null;
            foreach (var d in this.Datas)
            {
                // Only blocks, roles and traps can be evicted; containers and the main castle keep
                // their cells.
                if (d.IsPlaced(inLevelData) && (d.Type == EPvpObjectType.Block || d.Type == EPvpObjectType.Role || d.Type == EPvpObjectType.Trap))
                {
                    // The cell is copied before the reset, so the caller gets the old coordinates
                    // while the evicted object's own place is cleared.
                    PvpObjectPlace rt = new PvpObjectPlace(d.Place);
                    d.Place.Reset();
                    outReplacedObject = d;
                    return rt;
                }
            }

            return null;
        }

        public PvpObjectPlace FindRandomFreePlace(PvpLevelTableData inLevelData)
        {
            // Tries as many random cells as the board has, and may pick the same cell more than
            // once, so it can return null even when a free cell exists.
            int maxTry = inLevelData.Col * inLevelData.Row;
            for (int i = 0; i < maxTry; ++i)
            {
                // The upper bound of Random.Next is exclusive, so c and r always stay inside the
                // board.
                int c = Rnd.Next(0, inLevelData.Col);
                int r = Rnd.Next(0, inLevelData.Row);
                if (!this.Datas.Exists(x => x.Place.X == c && x.Place.Y == r))
                {
                    return new PvpObjectPlace(c, r);
                }
            }
            return null;
        }

        public void RemoveRole(string inRoleId)
        {
            this.Datas.RemoveAll(x => x.Type == EPvpObjectType.Role && x.Id == inRoleId);
        }

        public void PlaceRole(string inRoleId, PvpObjectPlace inPlace)
        {
            var t = this.GetOrCreateRoleData(inRoleId);
            // Stores the given place object itself, so later changes through either reference
            // affect both.
            t.Place = inPlace;
        }

        public bool TryReplaceObjects(PvpLevelTableData inLevelData, List<PvpObjectData> inReplacedObjects, ref List<PvpObjectData> refModifiedObjects)
        {
            // If an entry fails, the objects handled before it keep their new places and stay in
            // refModifiedObjects when the method returns false.
            foreach (var r in inReplacedObjects)
            {
                PvpObjectData mod = null;
                switch (r.Type)
                {
                    case EPvpObjectType.Block:
                        // Blocks must already exist; an unknown serial id stops the whole batch.
                        mod = this.QueryBySerialId(r.SerialId);
                        if (mod == null)
                        {
                            return false;
                        }
                        mod.Place.SetPlace(r.Place);

                        break;
                    case EPvpObjectType.Role:
                        // Roles are created on demand instead of failing.
                        mod = this.GetOrCreateRoleData(r.Id);
                        mod.Place.SetPlace(r.Place);
                        break;

                    case EPvpObjectType.ElementContainer:
                    case EPvpObjectType.SeedContainer:
                        mod = this.QueryBySerialId(r.SerialId);
                        if (mod == null)
                        {
                            return false;
                        }
                        // A container without a valid place gets the first free cell; if there is
                        // none, it evicts a block, role or trap, and the evicted object is
                        // reported as modified too. This also rewrites r.Place on the caller's
                        // object.
                        if (!r.IsPlaced(inLevelData))
                        {
                            r.Place = this.FindFirstFreePlace(inLevelData);
                            if (r.Place == null)
                            {
                                PvpObjectData ed;
                                r.Place = this.FindFirstReplaceablePalce(inLevelData, out ed);
                                if (ed != null)
                                {
                                    refModifiedObjects.Add(ed);
                                }
                            }
                        }
                        mod.Place.SetPlace(r.Place);

                        break;
                    default:
                        // Any other type stops the batch.
                        return false;
                }

                refModifiedObjects.Add(mod);
            }

            return true;
        }

        public List<PvpObjectData> GetPlacedRoles(PvpLevelTableData inLevelData)
        {
            return this.Datas.FindAll(x => x.Type == EPvpObjectType.Role && x.IsPlaced(inLevelData));
        }

        public int GetPlacedRolesCount(PvpLevelTableData inLevelData)
        {
            return GetPlacedRoles(inLevelData).Count;
        }

        public PvpObjectData GetExistObject(PvpObjectDataIndex inIndex)
        {
            return this.Datas.Find(x => x.Index == inIndex);
        }

        public bool CheckFinishedTime(System.DateTime inNow)
        {
            bool rt = false;
            foreach (var o in Datas)
            {
                // Uses |= rather than ||, so every object is still checked after one has already
                // changed.
                rt |= o.CheckFinishedTime(inNow);
            }

            return rt;
        }

        public List<PvpObjectData> GetSeedContainers()
        {
            return this.Datas.FindAll(x => x.Type == EPvpObjectType.SeedContainer);
        }
        
        public List<PvpObjectData> GetElementContianers()
        {
            return this.Datas.FindAll(x => x.Type == EPvpObjectType.ElementContainer);
        }

        public List<PvpObjectData> GetAllContainers()
        {
            return this.Datas.FindAll(x => x.Type == EPvpObjectType.ElementContainer || x.Type == EPvpObjectType.SeedContainer);
        }

    }
}
