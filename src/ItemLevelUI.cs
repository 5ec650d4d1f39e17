/*
 * Shows an item's level as a row of stars. Refresh clamps the max level to 0..ItemMaxLevel and
 * shows only that many stars from LevelStars, lighting the first Level of them; null entries in
 * the list are skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SyreVik.Framework;
using SyreVik.Util;
using Item;
using UI;

public class ItemLevelUI : MonoBehaviour
{
    public static readonly int ItemMaxLevel = 5;
    public int Level { get; private set; }
    public int MaxLevel { get; private set; }

    public List<ItemStarUI> LevelStars;

	public void Refresh(int inLevel, int inMaxLevel)
	{
        MaxLevel = Mathf.Clamp(inMaxLevel,0, ItemMaxLevel);
        // Clamped against inMaxLevel rather than the clamped MaxLevel. Refresh(3, 5) shows five
        // stars and lights three.
        Level = Mathf.Clamp(inLevel, 0, inMaxLevel);

        for (int i = 0; i < LevelStars.Count; ++i )
        {
            ItemStarUI starUI = LevelStars[i];
            if (starUI != null)
            {
                starUI.gameObject.SetActive(i < MaxLevel);
                starUI.TurnOn = (i < Level);
            }
        }
	}
}
