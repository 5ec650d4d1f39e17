/// <summary>
/// Uses TrialDifficultyUI unchanged under a type name specific to Chaos Shrine.
/// </summary>
public class ChaosShrineDifficultyUI : TrialDifficultyUI
{

}
