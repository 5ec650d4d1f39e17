/*
 * Debug menu page whose button adds the buff "D02" with argument 10 to every partner role of the
 * current game stage, looping by index over GameStageManager's PartnerRoles list.
 */
using SyreVik.Util;
using UnityEngine;

public class DebugGuiDailyQuest : BaseGUIMenu
{
    public DebugGuiDailyQuest() : base("DailyQuest")
    {
    }

    public override void OnGUI()
    {
        if (GUI.Button(new Rect(0, 40, 100, 40), "Add Debuff sleep"))
        {
            for (int i = 0; i < GameStage.GameStageManager.Instance.GameStage.PartnerRoles.Count; ++i)
            {                
                PartnerRoleControl partner = GameStage.GameStageManager.Instance.GameStage.PartnerRoles[i];
                partner.Buffs.AddBuff("D02", 10);
            }
        }
    }
}
