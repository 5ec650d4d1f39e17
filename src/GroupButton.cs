/*
 * Marks the element whose Index matches as selected and every other element as unselected; an
 * index that no element has leaves all of them unselected.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一組頁籤按鈕：同時只有一個被選取。
/// </summary>
public class GroupButton : MonoBehaviour
{
    public List<GroupButtonElement> Buttons;

    public int SelectIndex;

    public void SetButtonSelected(int inIndex)
    {
        SelectIndex = inIndex;
        foreach (GroupButtonElement button in Buttons)
        {
            button.Selected = button.Index == inIndex;
        }
    }
}
