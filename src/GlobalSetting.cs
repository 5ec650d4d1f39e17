using System;
using SimpleJson;
using SyreVik.Util;
using UnityEngine;

/// <summary>
/// Game-wide rules, read once from Resources/Settings/GlobalSetting.txt (JSON).
/// </summary>
public class GlobalSetting
{
    public const string SettingPath = "Settings/GlobalSetting";

    private static GlobalSetting _setting;

    public int PvpUnlockLevel;
    public int EndlessStageDaliyNum;
    /// <summary> Percent of a production's lootable count a raider takes. </summary>
    public int PvpRobbedRate;
    /// <summary> Seconds of waiting that one cash buys off when finishing a PvP object now. </summary>
    public int SecondsPerCash;

    public static GlobalSetting Setting
    {
        get
        {
            if (_setting == null)
            {
                TextAsset asset = Resources.Load<TextAsset>(SettingPath);
                _setting = JsonSerializer.s_JsonSerializer.Deserialize<GlobalSetting>((JsonObject)SimpleJson.SimpleJson.DeserializeObject(asset.text));
            }
            return _setting;
        }
    }

    /// <summary>
    /// The cash that finishes a wait of inSeconds now: one cash for each started SecondsPerCash.
    /// </summary>
    public int TimeToCash(int inSeconds)
    {
        if (inSeconds <= 0)
        {
            return 0;
        }
        return (int)Math.Ceiling(inSeconds / (double)SecondsPerCash);
    }

    public Currency TimeToCurrency(int inSeconds)
    {
        return new Currency(0, 0, 0, 0, 0, 0, TimeToCash(inSeconds));
    }
}
