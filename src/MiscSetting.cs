/*
 * Loads the tuning values on first access by parsing the JSON text asset with SimpleJson and
 * mapping it through the project's serializer, then keeps that one instance. The asset must exist
 * under Resources.
 */
using System.Collections.Generic;
using SimpleJson;
using SyreVik.Util;
using UnityEngine;

/// <summary>
/// Tuning values of the game stage and the main screen, read once from Resources/Settings/MiscSetting.txt (JSON).
/// </summary>
public class MiscSetting
{
    public const string SettingPath = "Settings/MiscSetting";

    private static MiscSetting _instance;

    public int MaxSP;
    public float SpAdditionSpeed;
    public float ActiveSkillCameraMoveSpeed;
    public float BaseMoveDuration;
    public float RightSideX;
    public float RightSideSpeedRate;
    public float RepulseSpeed;
    public float BossSize;
    public float SpellItemSpeed;
    public float NuggetForce;
    public Vector3 BombShake;
    public int BombShakePeriod;
    public float DarkValue;
    public float WalkRange;
    public List<EffectSetting> ShaderSettings = new List<EffectSetting>();

    public static MiscSetting Instance
    {
        get
        {
            if (_instance == null)
            {
                // Resources.Load takes the path without the .txt extension.
                TextAsset asset = Resources.Load<TextAsset>(SettingPath);
                _instance = JsonSerializer.s_JsonSerializer.Deserialize<MiscSetting>((JsonObject)SimpleJson.SimpleJson.DeserializeObject(asset.text));
            }
            return _instance;
        }
    }

    public EffectSetting GetShaderSetting(string inType)
    {
        // Returns the first setting whose EffectType equals inType, or null when none does.
        return ShaderSettings.Find(x => x.EffectType == inType);
    }
}
