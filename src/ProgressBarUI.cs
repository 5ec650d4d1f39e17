/*
 * Fills a slider and a label from current and max values.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 進度條：條長為 目前/最大，文字為 "目前/最大"（呼叫者可再改寫 ProgressText）。
/// </summary>
public class ProgressBarUI : MonoBehaviour
{
    public Slider Bar;
    public Text ProgressText;

    public void SetProgress(int inCurrent, int inMax)
    {
        // A max of 0 or less shows a full bar; e.g. 3 of 4 gives 0.75, and 5 of 4 clamps to 1.
        Bar.value = inMax > 0 ? Mathf.Clamp01((float)inCurrent / inMax) : 1f;
        ProgressText.text = inCurrent + "/" + inMax;
    }
}
