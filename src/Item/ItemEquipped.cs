/*
 * Serializable state of one equipped item: id, slot, enhancement level and the exp gained within
 * that level. Its item row and its enhancement row, which is chosen by that item's quality, are
 * looked up on first access and then cached in non-serialized fields. The level-dependent
 * attributes, the exp threshold and the exp add/remove methods all read from those rows.
 */
using UnityEngine;
using SyreVik.Framework;
using SyreVik.Util;
using Attrib;

namespace Item
{
    [System.Serializable]
    public class ItemEquipped
    {
        public string ItemId = string.Empty;
        public int SlotId;
        public int Level;
        public int Exp;

        [System.NonSerialized]
        private ItemTableData _itemTableData;

        [System.NonSerialized]
        private ItemEnhanceTableData _enhanceTableData;


        public ItemTableData TableData
        {
            get
            {
                if (_itemTableData != null)
                    return _itemTableData;

                _itemTableData = ItemTableData.GetTableData(ItemId);

                return _itemTableData;
            }
        }

        public ItemEnhanceTableData EnhanceTableData
        {
            get
            {
                if (_enhanceTableData != null)
                    return _enhanceTableData;

                // Depends on TableData, so the item row is resolved first and its quality picks
                // the enhancement row.
                _enhanceTableData = ItemEnhanceTableData.GetTableData(TableData.Qualty);

                return _enhanceTableData;
            }
        }

        public Attrib.AttribTableData Attrib
        {
            get { return TableData.GetAttrib(Level); }
        }
        public Attrib.AttribTableData BaseAttrib
        {
            get { return TableData.GetAttrib(0); }
        }

        public int MaxLevel
        {
            get
            {
                return EnhanceTableData.MaxLevel;
            }
        }

        public int RequireExp
        {
            get { return EnhanceTableData.GetExp(Level); }
        }

        public bool ReachMaxLevel
        {
            get { return (Level >= MaxLevel); }
        }

        /// <summary>
        /// return is level up
        /// </summary>
        public bool AddExp(int inExp)
        {
            if (inExp < 0)
                return false;

            Exp += inExp;
            int oldLevel = Level;
            // RequireExp is reread after each level change. With exps [100, 200], level 0, exp 0:
            // AddExp(250) gives exp 150 at level 1, then 150 < 200 stops, and it returns true.
            while (Exp >= RequireExp)
            {
                Exp -= RequireExp;
                Level += 1;
            }

            return oldLevel != Level;
        }

        /// <summary>
        /// return is level down
        /// </summary>
        public bool ReduceExp(int inExp)
        {
            if (inExp < 0)
                return false;

            int oldLevel = Level;
            Exp -= inExp;
            while(Exp < 0)
            {
                if(Level <= 0)
                {
                    if (Exp < 0)
                        Exp = 0;
                    Level = 0;
                    break;
                }

                // Borrows the full exp of the level below. With exps [100, 200], level 1, exp 50:
                // ReduceExp(120) gives exp -70, then 30 at level 0. At level 0 a negative exp is
                // clamped to 0.
                Exp += EnhanceTableData.GetExp(Level - 1); // next level prev
                Level -= 1;

                if (Level < 0)
                {
                    Level = 0;
                }
            }
            
            return oldLevel != Level;
        }

        /// <summary>
        /// this level/exp lessthan than inOther
        /// </summary>
        public bool LessThan(ItemEquipped inOther)
        {
            if (Level > inOther.Level)
                return false;

            // Equal level and exp also count as true, so this acts as less-than-or-equal.
            if (Level == inOther.Level)
                return Exp <= inOther.Exp;

            return true;
        }
    }

}
