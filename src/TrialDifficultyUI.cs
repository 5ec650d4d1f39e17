/*
 * One difficulty row, bound to a trial table row and its stage data. It shows the localized
 * difficulty name, the energy cost and the icon. When the player's level is below the row's
 * required level, the row is greyed out and its button cannot be clicked.
 */
using SyreVik;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Player;
using Stage;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using UUI;
using Util;

public class TrialDifficultyUI : MonoBehaviour
{
    public Image Image;
    public GameObject SelectedEffect;
    public Text DifficultyText;
    public Text EnergyText;
    public ImageMaterialSwapRecursive GrayEffect;
    public Button Button;

    public TrialTableData Data { get; set; }
    public StageTableData StageData { get; set; }

    public bool Selected
    {
        get { return SelectedEffect.activeSelf; }
        set { SelectedEffect.SetActive(value); }
    }

    public void Refresh(TrialTableData inData)
    {
        Data = inData;
        // The energy cost shown below comes from the stage data found by StageId.
        StageData = StageTableData.GetTableData(Data.StageId);

        DifficultyText.text = ("DEIFFICULTY_" + Data.Difficulty).Localize();
        EnergyText.text = StageData.Energy.ToString();
        // Refresh clears the selection; the panel sets it again afterwards.
        Selected = false;
        Image.sprite = SpriteHelper.GetUISprite(Data.DifficultyIcon);

        bool allow = IsLevelAllow();
        Button.interactable = allow;
        GrayEffect.Active = !allow;
    }

    public bool IsLevelAllow()
    {
        // Before any Refresh there is no row bound, so the difficulty counts as not allowed.
        if (Data == null)
            return false;
        var playerLevel  = GameManager.GetFramework<PlayerManager>().PlayerInfo.Level;
        // Inclusive comparison: a player at level 10 meets a required level of 10.
        return playerLevel >= Data.RequireLevel;
    }
}
