/*
 * Describes how a game session starts: start type, entry, stage, team and an optional callback.
 * The private constructor leaves the static factories as the only way to build one. Normal, chaos
 * shrine and heroic trial runs share CreateNormalData and differ only in GameEntry. Tutorial runs
 * look the stage up by ID and carry a start callback, and PvP picks its team by whether the PvP
 * tutorial is finished.
 */
using Stage;
using Role;
using Game;
using System.Collections.Generic;
using System;
using SyreVik.Framework;

public class GameStartData
{
	public EGameStartType StartType;
	public EGameEntry GameEntry;
	public StageTableData StageTableData = new StageTableData();
	public StageBlockData StageBlockData = new StageBlockData();
	public Action GameStartCallback;
	public List<RoleInfo> TeamRoleInfos = new List<RoleInfo>();
	public List<string> TeamRoles = new List<string>();

    private GameStartData() { }

    public static GameStartData CreateChaosShrineData(StageTableData inStageTableData)
    {
        GameStartData data = CreateNormalData(inStageTableData);
        data.GameEntry = EGameEntry.ChaosShrine;
        return data;
    }

    public static GameStartData CreateHeroicTrialData(StageTableData inStageTableData)
    {
        GameStartData data = CreateNormalData(inStageTableData);
        data.GameEntry = EGameEntry.HeroicTrial;
        return data;
    }

    public static GameStartData CreateNormalData(StageTableData inStageTableData)
    {
        // StartType and GameEntry stay at their defaults here; the special-entry factories
        // overwrite GameEntry afterward.
        GameStartData ret = new GameStartData();
        ret.StageTableData = inStageTableData;
        ret.TeamRoleInfos = RoleManager.GetSelectTeamRoleInfos(ERoleSelectMode.Normal);
        ret.TeamRoles = RoleManager.GetSelectTeamRoles(ERoleSelectMode.Normal);
        return ret;
    }

    public static GameStartData CreateTutorialData(string inStageId, Action inStartCallback)
    {
        GameStartData ret = new GameStartData();
        ret.StageTableData = StageTableData.GetTableData(inStageId);
        ret.StartType = EGameStartType.Tutorial;
        ret.GameStartCallback = inStartCallback;
        ret.TeamRoleInfos = RoleManager.GetSelectTeamRoleInfos(ERoleSelectMode.Normal);
        ret.TeamRoles = RoleManager.GetSelectTeamRoles(ERoleSelectMode.Normal);
        return ret;
    }

    /// <summary>
    /// No stage is set, so StageTableData stays the empty instance from its initializer. Before the
    /// tutorial is finished, the tutorial roles fill both team lists, the infos through the out
    /// parameter; afterward the PvP team selection is used.
    /// </summary>
    public static GameStartData CreatePvpData()
    {
        GameStartData data = new GameStartData();
        data.StartType = EGameStartType.PVP;

        PvpTutorialManager manager = GameManager.GetFramework<PvpTutorialManager>();
        if (!manager.IsTutorialFinished)
        {
            data.TeamRoles = RoleManager.GetPvpTutorialRoles(out data.TeamRoleInfos);
        }
        else
        {
            data.TeamRoleInfos = RoleManager.GetSelectTeamRoleInfos(ERoleSelectMode.Pvp);
            data.TeamRoles = RoleManager.GetSelectTeamRoles(ERoleSelectMode.Pvp);
        }
        return data;
    }
}
