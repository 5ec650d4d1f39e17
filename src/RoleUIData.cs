/*
 * Pairs a hero's table row with the player's RoleInfo once the hero is summoned, and orders such
 * entries. CompareTo is the default order. Each comparer factory applies its own rule only when
 * both entries are summoned, and otherwise falls back to CompareTo. Fragment counts are read from
 * ItemManager on every access, so a sort reflects the current inventory.
 */
using System;
using System.Collections.Generic;
using Item;
using Role;
using SyreVik.Framework;
using SyreVik.Localization;

/// <summary>
/// 英雄列表一格的資料：英雄表資料，已召喚時再加上玩家的英雄資訊（未召喚時 Role 為 null）。
/// 預設排序：已召喚的在前（依 RoleInfo 的排序），未召喚的依可否以碎片召喚、碎片數、Type。
/// </summary>
public class RoleUIData : IComparable
{
    public enum ESortType
    {
        Summoned,
        Level,
        Rarity,
        Rank,
        AttribType,
    }

    public RoleInfo Role;
    public RoleTableData TableData;

    public bool Summoned
    {
        get { return Role != null; }
    }

    // 尚未召喚且碎片已足夠召喚
    public bool IsSummonable
    {
        get { return !Summoned && GetFragmentCount >= GetFragmentSummonRequire; }
    }

    public int GetFragmentCount
    {
        get { return GameManager.GetFramework<ItemManager>().GetItemCount(TableData.FragmentId); }
    }

    // 碎片表資料的 ComposeNum：換成英雄所需的碎片數
    public int GetFragmentSummonRequire
    {
        get
        {
            ItemTableData fragment = ItemTableData.GetTableData(TableData.FragmentId);
            // With no fragment item row the requirement is int.MaxValue, so IsSummonable stays
            // false.
            return fragment == null ? int.MaxValue : fragment.ComposeNum;
        }
    }

    public int CompareTo(object obj)
    {
        RoleUIData other = obj as RoleUIData;
        if (other == null)
        {
            // Null or a non-RoleUIData object sorts after this entry.
            return -1;
        }
        if (Summoned != other.Summoned)
        {
            return Summoned ? -1 : 1;
        }
        if (Summoned)
        {
            return Role.CompareTo(other.Role);
        }
        if (IsSummonable != other.IsSummonable)
        {
            return IsSummonable ? -1 : 1;
        }
        // The arguments are reversed so that more fragments come first. An entry with 8 fragments
        // sorts before one with 3.
        int compareResult = other.GetFragmentCount.CompareTo(GetFragmentCount);
        if (compareResult != 0)
        {
            return compareResult;
        }
        // Type is the last tie-break.
        return TableData.Type.CompareTo(other.TableData.Type);
    }

    public static string GetSortLocalizeString(ESortType inSortType)
    {
        return WelviraLocalization.Localize("ROLE_SORT_" + inSortType.ToString().ToUpper());
    }

    public static IComparer<RoleUIData> SortByLevel()
    {
        return SummonedFirst((a, b) => a.Role.LevelCompre(b.Role, false));
    }

    public static IComparer<RoleUIData> SortByRarity()
    {
        return SummonedFirst((a, b) => a.Role.RarityCompare(b.Role, false));
    }

    public static IComparer<RoleUIData> SortByRank()
    {
        return SummonedFirst((a, b) => a.Role.RankCompare(b.Role, false));
    }

    public static IComparer<RoleUIData> SortByAttribType()
    {
        return Comparer<RoleUIData>.Create((a, b) =>
        {
            int compareResult = a.TableData.ElementType.CompareTo(b.TableData.ElementType);
            // Heroes of the same element fall back to the default order.
            return compareResult != 0 ? compareResult : a.CompareTo(b);
        });
    }

    // 已召喚的兩者先以 inCompare 比較，其餘與相同時依預設排序
    private static IComparer<RoleUIData> SummonedFirst(Comparison<RoleUIData> inCompare)
    {
        return Comparer<RoleUIData>.Create((a, b) =>
        {
            // When only one is summoned this rule is skipped, and CompareTo puts the summoned one
            // first.
            if (a.Summoned && b.Summoned)
            {
                int compareResult = inCompare(a, b);
                if (compareResult != 0)
                {
                    return compareResult;
                }
            }
            return a.CompareTo(b);
        });
    }
}
