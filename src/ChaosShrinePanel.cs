/*
 * Panel for choosing a Chaos Shrine dungeon and difficulty and then starting a run. Refresh runs
 * on every enable: it recharges the daily challenge count, refreshes the dungeon buttons and the
 * count text, and applies the previous selections again. Choosing a dungeon rebuilds the
 * difficulty rows from its stage list and clears the chosen difficulty; choosing a difficulty
 * shows the stage button. A choice that cannot be selected falls back to the first enabled dungeon
 * or to the last difficulty the player's level allows. The stage button checks the remaining
 * challenges and then opens the role select panel for the chosen stage.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Player;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class ChaosShrinePanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/ChaosShrine/ChaosShrinePanel";

    public GameObject DifficultyArea;
    public TrialDifficultyUI DifficultyPrefab;
    public GridLayoutGroup DifficultyRoot;
    public Text ChallengeNumText;

    public List<TrialDungeonUI> DungeonUIs = new List<TrialDungeonUI>();

    public Button StageButton;

    protected TrialDungeonUI _dungeonSelected;
    protected TrialDifficultyUI _difficultySelected;
    protected TrialProfile _profile;
    List<TrialDifficultyUI> _difficultyUIs = new List<TrialDifficultyUI>();

    public virtual TrialProfile Profile
    {
        get
        {
            // Resolved once from the account data and cached; the property is virtual, so a
            // subclass may return a different profile.
            return _profile ?? (_profile = GameManager.GetFramework<PlayerManager>().AccountData.ChaosShrineProfileData);
        }
    }

    void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (Profile == null)
            return;
        // Recharging first makes the count shown reflect a new day.
        Profile.CheckRecharge();
        RefreshDungeonUIs();
        RefreshChallengeNum();
        // The stored selections go through the fallbacks: on the first open both are null, so the
        // first enabled dungeon and its highest allowed difficulty are picked.
        OnSelectDungeon(_dungeonSelected);
        OnSelectDifficulty(_difficultySelected);
    }
    
    public void RefreshDungeonUIs()
    {
        foreach (var ui in DungeonUIs)
        {
            ui.Refresh();
            // A dungeon's Refresh clears Selected, so the current choice is marked again here.
            if (ui.Equals(_dungeonSelected))
            {
                ui.Selected = true;
            }
        }
    }

    public void RefreshChallengeNum()
    {
        // The localized format gets the remaining challenges as {0} and the daily cap of 3 as {1}.
        ChallengeNumText.text = string.Format("CHALLENGE_NUMBER".Localize(), Profile.AllowChallengeNum, TrialProfile.DailyChallengeNum);
    }


    public void RefreshDifficultyArea()
    {
        if (_dungeonSelected == null)
        {
            DifficultyArea.SetActive(false);
            StageButton.gameObject.SetActive(false);
            return;
        }
        DifficultyArea.SetActive(true);

        // Rows are rebuilt in the order of StageList, which ChaosShrineTableData sorts by
        // ascending Difficulty, so a later row means a harder stage.
        _difficultySelected = null;
        _difficultyUIs.Clear();
        int count = _dungeonSelected.Data.StageList.Count;
        List<TrialDifficultyUI> diffUIs = DifficultyRoot.gameObject.GetComponentsInChildren<TrialDifficultyUI>(DifficultyPrefab, count);
        for (int i = 0; i < diffUIs.Count; ++i)
        {
            TrialDifficultyUI ui = diffUIs[i];
            ui.Refresh(_dungeonSelected.Data.StageList[i]);
            _difficultyUIs.Add(ui);
        }

        // The stage button stays hidden until a difficulty is chosen.
        StageButton.gameObject.SetActive(false);
    }

    public void OnDungeonUIClicked(TrialDungeonUI inSelectedDungeon)
    {
        UISound.Button();
        OnSelectDungeon(inSelectedDungeon);
    }

    public void OnDifficultyUIClicked(TrialDifficultyUI inSelectedDifficulty)
    {
        UISound.Button();
        OnSelectDifficulty(inSelectedDifficulty);
    }

    public virtual void OnStageButtonClicked()
    {
        UISound.Button();
        // Does nothing unless both a dungeon and a difficulty are chosen; reading IsAllowChallenge
        // also runs the daily recharge check, and the count is not reduced here.
        if (_dungeonSelected == null || _difficultySelected == null)
            return;
        if (!Profile.IsAllowChallenge)
        {
            MessageBox.ShowMessage(string.Empty, "OUT_OF_CHALLENGE_NUM".Localize(), null);
            return;
        }
        var csp = CanvasControl.Instance.ShowPanel<RoleSelectPanel>(RoleSelectPanel.Name);
        if (csp != null)
            csp.Refresh(GameStartData.CreateChaosShrineData(_difficultySelected.StageData),
                        ERoleSelectMode.Normal);
    }

    public void OnSelectDungeon(TrialDungeonUI inSelect)
    {
        // A null or disabled request is replaced by the first enabled dungeon; when none is
        // enabled, the difficulty area is hidden and the previous selection is left in place.
        if (inSelect == null || !inSelect.IsEnable)
        {
            inSelect = GetFirstEnableDungeon();
            if (inSelect == null)
            {
                DifficultyArea.SetActive(false);
                return;
            }
        }
        // Choosing the current dungeon again returns here, so its difficulty rows and chosen
        // difficulty are not rebuilt.
        if (_dungeonSelected != null && _dungeonSelected.Equals(inSelect))
            return;
        _dungeonSelected = inSelect;
        foreach (var ui in DungeonUIs)
        {
            ui.Selected = ui.Equals(_dungeonSelected);
        }

        RefreshDifficultyArea();
    }

    public void OnSelectDifficulty(TrialDifficultyUI inSelect)
    {
        // Falls back to the last allowed row; with required levels 1, 10 and 20 and a player at
        // level 15, the second row is chosen.
        if (inSelect == null || !inSelect.IsLevelAllow())
        {
            inSelect = GetLastEnablDifficulty();
            if (inSelect == null)
            {
                StageButton.gameObject.SetActive(false);
                return;
            }
        }
        _difficultySelected = inSelect;
        StageButton.gameObject.SetActive(_difficultySelected != null);
        foreach (var difficultyUI in _difficultyUIs)
        {
            difficultyUI.Selected = difficultyUI.Equals(_difficultySelected);
        }
    }

    TrialDungeonUI GetFirstEnableDungeon()
    {
        foreach (var d in DungeonUIs)
        {
            if (d.IsEnable)
                return d;
        }

        return null;
    }

    TrialDifficultyUI GetLastEnablDifficulty()
    {
        // Keeps overwriting the result, so the last allowed row wins rather than the first.
        TrialDifficultyUI r = null;
        foreach (var d in _difficultyUIs)
        {
            if (d.IsLevelAllow())
                r = d;
        }

        return r;
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
