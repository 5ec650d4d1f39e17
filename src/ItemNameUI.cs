/*
 * Name tooltip for a long press: Refresh sets the text and SetActive shows or hides the whole
 * object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 長按時浮出的名稱提示。
/// </summary>
public class ItemNameUI : MonoBehaviour
{
    public Text NameText;

    public void Refresh(string inName)
    {
        NameText.text = inName;
    }

    public void SetActive(bool inActive)
    {
        gameObject.SetActive(inActive);
    }
}
