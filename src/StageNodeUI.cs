/*
 * Shows LockObject whenever PlayerManager reports ChapterId as locked; the state is read only when
 * the node is enabled.
 */
using Player;
using SyreVik.Framework;
using UnityEngine;

/// <summary>
/// 章節地圖上的一個節點（MapNodeControl 收集）：章節未解鎖時蓋上鎖。
/// </summary>
public class StageNodeUI : MonoBehaviour
{
    public string ChapterId;
    public GameObject LockObject;

    void OnEnable()
    {
        LockObject.SetActive(!GameManager.GetFramework<PlayerManager>().IsChapterUnlocked(ChapterId));
    }
}
