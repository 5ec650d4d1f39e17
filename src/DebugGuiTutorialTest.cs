/*
 * Debug menu page with a text area for a talk id; pressing ShowTalk shows TalkPanel through
 * CanvasControl and, when a panel comes back, refreshes it with that id.
 */
using SyreVik.UUI;
using SyreVik.Util;
using UnityEngine;

public class DebugGuiTutorialTest : BaseGUIMenu
{
    private string _talkId = string.Empty;

    public DebugGuiTutorialTest() : base("Tutorial")
    {
    }

    public override void OnGUI()
    {
        _talkId = GUI.TextArea(new Rect(0, 40, 200, 40), _talkId);

        if (GUI.Button(new Rect(210, 40, 100, 40), "ShowTalk"))
        {
            var canvas = CanvasControl.Instance;
            var panel = canvas.ShowPanel<TalkPanel>(TalkPanel.Name);
            if (panel != null)
            {
                panel.Refresh(_talkId);
            }
        }
    }
}
