/*
 * Trial selection panel that reuses ChaosShrinePanel but reads the heroic trial profile from the
 * account data. When a dungeon and a difficulty are both picked and challenges remain, it opens
 * the role select panel with heroic trial start data built from the chosen stage.
 */
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Player;

public class HeroicTrialPanel : ChaosShrinePanel 
{
    public new const string Name = "UIPrefabs/HeroicTrial/HeroicTrialPanel";

    public override TrialProfile Profile
    {
        get { return _profile ?? (_profile = GameManager.GetFramework<PlayerManager>().AccountData.HeroicTrialProfileData); }
    }

    public override void OnStageButtonClicked()
    {
        UISound.Button();

        // With no dungeon or no difficulty selected, the click only plays the button sound.
        if (_dungeonSelected == null || _difficultySelected == null)
        {
            return;
        }

        // When the profile allows no further challenges, a message is shown and the role select
        // panel is not opened.
        if (!Profile.IsAllowChallenge)
        {
            MessageBox.ShowMessage(
                string.Empty, 
                WelviraLocalization.Localize("OUT_OF_CHALLENGE_NUM"));
            return;
        }

        var panel = CanvasControl.Instance.ShowPanel<RoleSelectPanel>(RoleSelectPanel.Name);
        if (panel != null)
        {
            panel.Refresh(GameStartData.CreateHeroicTrialData(_difficultySelected.StageData), ERoleSelectMode.Normal);
        }
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
