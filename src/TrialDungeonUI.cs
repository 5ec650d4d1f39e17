/*
 * Dungeon button identified by the DungeonId set on the component. It resolves its DungeonData
 * once from ChaosShrineTableData and shows the localized name and the weekdays the dungeon is
 * open. The button is enabled only when today is one of those days.
 */
using System;
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UUI;

public class TrialDungeonUI : MonoBehaviour
{
    public string DungeonId;
    public Text DayOfWeekText;
    public ImageMaterialSwapRecursive GrayEffect;
    public GameObject SelectedEffect;
    public Button Button;
    public Text DungeonNameText;
    protected DungeonData _data;

    public virtual DungeonData Data
    {
        get
        {
            return _data ?? (_data = ChaosShrineTableData.GetDungeonData(DungeonId));
        }
    }

    public virtual void Refresh()
    {
        DungeonNameText.text = ("CHAOS_SHRINE_DUNGEON_NAME_" + DungeonId).Localize();
        RefreshDayOfWeeks();
    }

    public void RefreshDayOfWeeks()
    {
        string text = "DAY_OF_WEEK".Localize();
        // For days Monday and Wednesday this builds the DAY_OF_WEEK text followed by DAY_NUM_1,
        // "、", DAY_NUM_3, with a separator only between entries.
        for (int i = 0; i < Data.EnableDays.Count; i++)
        {
            int day = (int)Data.EnableDays[i];
            text += ("DAY_NUM_" + day).Localize();
            if (i < Data.EnableDays.Count - 1)
                text += "、";
        }
        DayOfWeekText.text = text;
        Selected = false;

        var dayOfWeek = DateTimeHelper.TodayOfWeek;
        var inter = Data.EnableDays.Contains(dayOfWeek);
        // The button state set here is what IsEnable reports.
        Button.interactable = inter;
        GrayEffect.Active = !inter;
    }

    public bool Selected
    {
        get { return SelectedEffect.activeSelf; }
        set { SelectedEffect.SetActive(value); }
    }

    public bool IsEnable
    {
        // Meaningful only after Refresh, since RefreshDayOfWeeks is what sets the button's
        // interactable state.
        get { return Button.interactable; }
    }

}
