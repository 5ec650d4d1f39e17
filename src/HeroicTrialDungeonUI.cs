/*
 * Dungeon entry widget that behaves like ChaosShrineDungeonUI but builds its name from the
 * HEROIC_TRIAL_DUNGEON_NAME_ localization keys and reads its data from HeroicTrialTableData.
 */
using SyreVik.Localization;
using UnityEngine;

public class HeroicTrialDungeonUI : ChaosShrineDungeonUI
{
    public override void Refresh()
    {
        DungeonNameText.text = WelviraLocalization.Localize("HEROIC_TRIAL_DUNGEON_NAME_" + DungeonId);
        RefreshDayOfWeeks();
    }

    public override DungeonData Data
    {
        // The data is looked up once and cached; an unknown id yields null, which leaves the cache
        // empty, so the lookup repeats on every access.
        get { return _data ?? (_data = HeroicTrialTableData.GetDungeonData(DungeonId)); }
    }
}
