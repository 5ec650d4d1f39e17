/*
 * Records analytics events by writing them to the Unity log, prefixed by a player id that is
 * shared by all callers and stays empty until SetPlayerId is called.
 */
using SyreVik.Framework;
using UnityEngine;

/// <summary>
/// Game analytics: logs each event it is given.
/// </summary>
public class GameAnalysisManager : GameFramework
{
    private static string _playerId = string.Empty;

    public void Init()
    {
        Debug.Log("GameAnalysis Init");
    }

    public static void SetPlayerId(string inPlayerId)
    {
        _playerId = inPlayerId;
        Debug.Log("GameAnalysis SetPlayerId " + inPlayerId);
    }

    public static void LogNewUserProgress(NewUserProgress inProgress, LogAction inAction)
    {
        // The action becomes "NewUserProgress_" plus the action name; the label is the progress
        // name and the value is its number.
        LogEvent(AnalyticsCategory.NewUserProgress, AnalyticsCategory.NewUserProgress + "_" + inAction, inProgress.ToString(), (int)inProgress);
    }

    public static void LogEvent(AnalyticsCategory inCategory, string inAction, string inLabel, int inValue)
    {
        Debug.Log(string.Format("GameAnalysis [{0}] {1} {2} {3} {4}", _playerId, inCategory, inAction, inLabel, inValue));
    }
}
