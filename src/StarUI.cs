/*
 * Refresh(3) on five stars shows the first three; a count of zero or less hides all of them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 星數（英雄稀有度）：亮起前 n 顆星。
/// </summary>
public class StarUI : MonoBehaviour
{
    public List<GameObject> Stars;

    public void Refresh(int inCount)
    {
        for (int i = 0; i < Stars.Count; i++)
        {
            Stars[i].SetActive(i < inCount);
        }
    }
}
