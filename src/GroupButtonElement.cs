/*
 * A tab button whose selection state is whichever of its two objects is active. A click asks the
 * nearest GroupButton up the hierarchy to select this button's Index.
 */
using UnityEngine;

/// <summary>
/// GroupButton 中的一個按鈕；按下時選取自己（面板另以 prefab 接上自己的處理，如 OnTeamChange(GroupButtonElement)）。
/// </summary>
public class GroupButtonElement : MonoBehaviour
{
    public int Index;
    public GameObject SelectedObject;
    public GameObject UnselectedObject;

    public bool Selected
    {
        get { return SelectedObject.activeSelf; }
        set
        {
            SelectedObject.SetActive(value);
            UnselectedObject.SetActive(!value);
        }
    }

    public void OnClicked()
    {
        GroupButton group = GetComponentInParent<GroupButton>();
        // Without a GroupButton above it, a click changes nothing.
        if (group != null)
        {
            group.SetButtonSelected(Index);
        }
    }
}
