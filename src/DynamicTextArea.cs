/*
 * Lays out rich text as a row of 3D text clones per line, each clone spawned from a prefab.
 * Setting Text, or Start, calls ResetAllText, which destroys the previous clones. It then splits
 * the string into lines and each line into tag and text tokens. Each text run gets its own clone,
 * placed left to right along a cursor. GetFontColor then tints a run when the tokens on either
 * side are a matching font color tag pair.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using SyreVik.UI;

public class DynamicTextArea : MonoBehaviour
{
    /// <summary>
    /// Template for every run. Its world position is the top-left start of the layout, and its
    /// renderer height sets the line spacing.
    /// </summary>
    public Dynamic3DText Dynamic3DTextPrefabe;
    public string m_Text = null;
    /// <summary>
    /// Line spacing multiplier applied to the prefab's rendered text height.
    /// </summary>
    public float FontHeight = 1.3f;

    public string Text
    {
        get { return m_Text; }
        set
        {
            m_Text = value;
            ResetAllText();
        }
    }

    /// <summary>
    /// Clones owned by this area. They are destroyed and the list is cleared on every rebuild, so
    /// repeated Text assignments do not pile up objects.
    /// </summary>
    List<Dynamic3DText> m_Dynamic3DTextList = new List<Dynamic3DText>();

    // Use this for initialization
    void Start()
    {
        ResetAllText();
    }

    void ResetAllText()
    {
        foreach(Dynamic3DText text in m_Dynamic3DTextList)
        {
            Destroy(text.gameObject);
        }
        m_Dynamic3DTextList.Clear();

        // Text
        string[] aryLines = m_Text.Split(new string[] { "<br>", "<BR>", "\n" }, StringSplitOptions.None);

        for (int i = 0; i < aryLines.Length; i++)
		{
            Vector3 position = Dynamic3DTextPrefabe.transform.position;
            position.y -= i * Dynamic3DTextPrefabe.TextMesh.gameObject.GetComponent<Renderer>().bounds.size.y * FontHeight;

            // Splitting on both brackets turns "<font color=rgb(255,0,0)>Hi</font>" into "", "font
            // color=rgb(255,0,0)", "Hi", "/font", "". Tags and text alternate as tokens, and the
            // empty tokens are skipped below.
            string[] aryColumns = aryLines[i].Split(new string[]{"<",">"}, StringSplitOptions.None);
            for(int j = 0; j < aryColumns.Length; ++j)
            {
                string strColText = aryColumns[j].Trim();
                if(strColText == string.Empty)
                    continue;

                if(strColText.IndexOf("font color=") == 0)
                    continue;

                if(strColText.IndexOf("/font") == 0)
                    continue;

                // Each surviving run is cloned and parented under this area at the current cursor.
                // Its text is set before its width is measured.
                Dynamic3DText textClone = (Dynamic3DText)GameObject.Instantiate(Dynamic3DTextPrefabe);
                textClone.transform.parent = transform;
                textClone.transform.position = position;
                textClone.Text = strColText;
                
                m_Dynamic3DTextList.Add(textClone);

                // The cursor advances by this run's rendered width, so the next run on the same
                // line starts where this one ends.
                position.x += textClone.TextMesh.gameObject.GetComponent<Renderer>().bounds.size.x;

                // Color
                Color fontColor;
                // The color is set after instantiation but still shows. Dynamic3DText copies
                // TextColor into its material only in its own Start, which runs later.
                if(GetFontColor(j, aryColumns, out fontColor) == true)
                {
                    textClone.TextColor = fontColor;
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the token before columnIndex starts with "font color=" and the token
    /// after is exactly "/font". The tag must also contain rgb(d,d,d) with digits only and no
    /// spaces. Otherwise the color stays white and it returns false. Because preColIndex must be at
    /// least 1, a tag at token 0 is not used.
    /// </summary>
    bool GetFontColor(int columnIndex, string[] theColorTokens, out Color theFontColor)
    {
        theFontColor = Color.white;
        int preColIndex = columnIndex - 1;
        if(preColIndex <= 0)
            return false;

        int nextColIndex = columnIndex + 1;
        if(nextColIndex >= theColorTokens.Length)
            return false;

        if(theColorTokens[nextColIndex].Trim() != "/font")
            return false;

        if(theColorTokens[preColIndex].Trim().IndexOf("font color=") != 0)
            return false;

        Regex reg = new Regex(@"rgb\((?<color>\d+,\d+,\d+)\)");
        Match m = reg.Match(theColorTokens[preColIndex].Trim());
        string strColor = m.Groups["color"].Value;
        if(strColor == string.Empty)
            return false;

        string[] aryRGB = strColor.Split(',');
        if(aryRGB.Length != 3)
            return false;

        // Each channel is divided by 255, so rgb(255,128,0) gives r 1, g about 0.502, b 0, with
        // alpha left at white's 1. Values above 255 are not clamped, and a failed TryParse sets
        // the channel to 0.
        int data = 0;
        int.TryParse(aryRGB[0], out data);
        theFontColor.r = data / 255.0f;

        int.TryParse(aryRGB[1], out data);
        theFontColor.g = data / 255.0f;

        int.TryParse(aryRGB[2], out data);
        theFontColor.b = data / 255.0f;

        return true;
    }
}
