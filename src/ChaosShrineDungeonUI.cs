/// <summary>
/// Uses TrialDungeonUI unchanged under a type name specific to Chaos Shrine.
/// </summary>
public class ChaosShrineDungeonUI : TrialDungeonUI
{

}
