/*
 * Shows the pre-battle screen for one stage: its name, energy cost and mission text, plus the team
 * RoleManager holds as selected for the current mode and that team's summed stamina. Team buttons
 * switch the selected team, and OnEditorTeam opens EditorialTeamPanel. OnTop redraws on every call
 * after the first, so edits made in the editor appear. GameStart checks for a non-empty team and
 * enough energy, then asks the server to start the stage; on success it hides the main panels and
 * starts play.
 */
using System;
using System.Collections.Generic;
using Game;
using GameStage;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using Player;
using Role;
using UnityEngine;
using UnityEngine.UI;
using SyreVik.Util;

public class RoleSelectPanel : BaseUiPanel
{
    public static string Name = "UIPrefabs/RoleSelectPanel";
    public string TeamKey;

    public Text StageNameLabel;
    public Text TotalStaminaLabel;
    public Text MissionContentLabel;
    public Text EnergyText;
    public LayoutGroup AllRoles;
    public TeamUI TeamUI;
    public GroupButton GroupButton;
    
    private GameStartData _gameStartData;
    private ERoleSelectMode _mode;
    private int _lastTeamNum = 0;



    private List<RoleUIData> _allRoleUiDatas = new List<RoleUIData>();

    private List<RoleInfo> _selectedRoleInfos = new List<RoleInfo>();

    public override void OnTop(bool inIsFirstTime)
    {
        if (inIsFirstTime == false)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Must be called before the parameterless Refresh or GameStart, since both read
    /// _gameStartData.
    /// </summary>
    public void Refresh(GameStartData inData, ERoleSelectMode inMode)
    {
        _mode = inMode;

        _gameStartData = inData;
        StageNameLabel.text = _gameStartData.StageTableData.StageName;
        EnergyText.text = _gameStartData.StageTableData.Energy.ToString();
        Refresh();
    }

    void Refresh()
    {
        DisplayData();

        // The team buttons follow the team RoleManager reports for the mode.
        _lastTeamNum = RoleManager.GetSelectTeam(_mode);
        GroupButton.SelectIndex = _lastTeamNum;
        GroupButton.SetButtonSelected(GroupButton.SelectIndex);
     }

    public void DisplayData()
    {
        _allRoleUiDatas.Clear();

        // The mission text key is built from the stage id, so stage 12 reads "STAGE_MISSION_12".
        MissionContentLabel.text = WelviraLocalization.Localize("STAGE_MISSION_" + _gameStartData.StageTableData.ID);

        // Stored so GameStart sends exactly the team that is shown.
        _selectedRoleInfos = RoleManager.GetSelectTeamRoleInfos(_mode);
        TeamUI.Refresh(_selectedRoleInfos, this);
        
        UpdateTeamInfo();
    }

    void OnEnable()
    {
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialRoleSelectShow");
    }

    void OnDisable()
    {
        SyreVik.Framework.GameManager.Instance.SendMessage("EventTutorialRoleSelectHide");
        UISound.ButtonBack();
    }

    public void OnTeamChange(GroupButtonElement inButton)
    {
        // The manager's selected team changes at once, then the shown team is reloaded from it.
        RoleManager.SelectedTeam = inButton.Index;
        DisplayData();
    }

    public void OnEditorTeam()
    {
        EditorialTeamPanel thePanel = CanvasControl.Instance.ShowPanel<EditorialTeamPanel>(EditorialTeamPanel.Name);
        if (thePanel != null)
        {
            thePanel.Refresh(_mode);
        }
    }

    protected override void AfterResorted()
    {
        if (TeamUI != null)
            TeamUI.AfterPanelResorted(this);
    }

    public void GameStart()
    {
        UISound.Play("button");

        if (_selectedRoleInfos.Count == 0)
        {
            //have no role
            MessageBox.ShowMessage(string.Empty, WelviraLocalization.instance.Get("NO_SELECT_ROLE"), () => { });
            return;
        }

        // The start data receives both the shown role infos and the mode's role ids; before the
        // tutorial ends, the start type becomes Tutorial.
        _gameStartData.TeamRoleInfos = _selectedRoleInfos;
        _gameStartData.TeamRoles = RoleManager.GetSelectTeamRoles(_mode);
        if (!GameManager.GetFramework<TutorialManager>().IsTutorialFinished)
        {
            _gameStartData.StartType = EGameStartType.Tutorial;
        }
        NormalGameStart();
    }

    void NormalGameStart()
    {
        // Energy must at least equal the stage cost: 6 energy starts a stage costing 6, but 5 does
        // not.
        if (GameManager.GetFramework<PlayerManager>().AccountData.Player.Energy < _gameStartData.StageTableData.Energy)
        {
            //have no Energy
            MessageBox.ShowMessage(string.Empty, WelviraLocalization.instance.Get("NO_ENERGY"), () => { });
            return;
        }


        // The server confirms the start asynchronously; only on success are panels hidden, the
        // stage started and this panel deactivated.
        GameManager.GetFramework<PlayerManager>().RequestStartGameStage(_gameStartData
            , isOK =>
            {
                if (isOK)
                {
                    CanvasControl.Instance.HidePanel<MainPanel>();
                    CanvasControl.Instance.HidePanel<PlayerInfoHUD>();
                    CanvasControl.Instance.HidePanel<Quest.QuestPanel>();

                    UISound.Play("decision22");
                    GameStageManager.Instance.StartGame(_gameStartData);
                    gameObject.SetActive(false);

                    // Looks up the panels tied to the entry point the stage came from; entries not
                    // listed touch no panel.
                    switch (_gameStartData.GameEntry)
                    {
                        case EGameEntry.Adventure:
                            CanvasControl.Instance.GetPanel<StageInfoPanel>(StageInfoPanel.Name, false);
                            CanvasControl.Instance.GetPanel<StageSelectPanel>(StageSelectPanel.Name, false);
                            break;
                        case EGameEntry.ChaosShrine:
                            CanvasControl.Instance.GetPanel<ChaosShrinePanel>("UIPrefabs/ChaosShrine/ChaosShrinePanel", false);
                            break;
                        
                        case EGameEntry.HeroicTrial:
                            CanvasControl.Instance.GetPanel<HeroicTrialPanel>("UIPrefabs/HeroicTrial/HeroicTrialPanel", false);
                            break;


                    }
                }
                else
                {
                    MessageBox.ShowMessage(string.Empty, "Server Start Game Failed.", null);
                }
            });
    }

    void PlayBGM()
    {
        // After a 0.2 s fade-out the current music stops and "game" starts.
        GameManager.GetFramework<AudioPlayer>().FadeOutMusic(() =>
        {
            GameManager.GetFramework<AudioPlayer>().StopMusic();
            GameManager.GetFramework<AudioPlayer>().PlayMusic("game", true);
        }, 0.2f);
    }

    void UpdateTeamInfo()
    {
        // Attributes are reset with the whole team passed in before summing; totals are floored,
        // so 99.9 shows "99".
        float theTotalStamina = 0;
        foreach (var theRoleInfo in _selectedRoleInfos)
        {
            theRoleInfo.ResetAttrib(true,_selectedRoleInfos);
            theTotalStamina += theRoleInfo.CurrentAttrib.Stamina;
        }
        TotalStaminaLabel.text = Mathf.FloorToInt(theTotalStamina).ToString();
    }
}
