/*
 * Parallax: each frame this moves the object left of its starting local position by the shared
 * scroll offset times ScrollRate.
 */
using UnityEngine;

//遠景背景: 隨地圖捲動, 以較慢的速度移動 (視差)
public class Background : MonoBehaviour
{
    //地圖捲動的累計量, Map.LateUpdate 更新
    public static float OffsetValue;

    //背景移動量相對地圖捲動量的比例
    public float ScrollRate = 0.5f;

    private Vector3 _startPosition;

    private void Start()
    {
        _startPosition = transform.localPosition;
    }

    private void LateUpdate()
    {
        // An offset of 10 with ScrollRate 0.5 puts the object 5 units left of its start.
        transform.localPosition = _startPosition - new Vector3(OffsetValue * ScrollRate, 0f, 0f);
    }
}
