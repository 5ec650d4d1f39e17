/*
 * Plays one talk from the talk table line by line. Refresh loads the lines and shows the first
 * one, and each Next click advances the index and shows the following line. Passing the last line
 * or pressing Skip closes the panel.
 */
using System.Collections.Generic;
using SyreVik.Localization;
using SyreVik.UUI;
using Tutorial;
using UnityEngine;
using UnityEngine.UI;
using Util;

// 教學對話：逐行顯示對話表中的一段對話，最後一行之後關閉
public class TalkPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/Tutorial/TalkPanel";

    public Text SpeakerText;
    public Text MessageText;
    public Image LeftIcon;
    public Image RightIcon;

    private List<TalkTableData> _lines = new List<TalkTableData>();
    private int _index;

    public void Refresh(string inTalkId)
    {
        _lines = TalkTableData.GetTalk(inTalkId);
        _index = 0;
        if (_lines.Count == 0)
        {
            Debug.LogWarning("Talk " + inTalkId + " has no lines.");
            ClosePanel();
            return;
        }
        ShowLine();
    }

    void ShowLine()
    {
        TalkTableData line = _lines[_index];
        SpeakerText.text = WelviraLocalization.Localize(line.SpeakerKey);
        MessageText.text = WelviraLocalization.Localize(line.MessageKey);

        // Only one portrait shows per line, and any align value other than Left uses the right
        // icon.
        bool isLeft = line.Align == ETutorialMessageAlign.Left;
        Image icon = isLeft ? LeftIcon : RightIcon;
        LeftIcon.gameObject.SetActive(isLeft);
        RightIcon.gameObject.SetActive(!isLeft);
        icon.sprite = SpriteHelper.GetRoleSprite(line.IconName);
    }

    public void OnNextClicked()
    {
        UISound.Button();
        _index++;
        if (_index >= _lines.Count)
        {
            ClosePanel();
            return;
        }
        ShowLine();
    }

    public void OnSkipClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
