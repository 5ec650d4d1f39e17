/*
 * Runs a timing bar: while IsStart is set, the slider bounces between 0 and 1 at Speed per second,
 * and a target zone is drawn at a chosen position and width along the bar. ProcessCheckInRange
 * stops the bar and reports whether the slider is inside the zone. Start begins one run with the
 * zone centred at 0.75 with a width of 0.2.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TimeSliderControl : MonoBehaviour
{
    public Slider Slider;

    public RectTransform HitRange;

    public float PositionValue;

    public float Range;
	
	public bool IsStart = false;

    public float Speed = 10f;
	
	/// <summary>
	/// +1 moves right and -1 moves left; Update flips it at each end of the bar.
	/// </summary>
	int NowDirection = 1;

    // Use this for initialization
    void Start()
    {
        StartTime(0.75f, 10f, 0.2f);
    }

    /// <summary>
    /// 確認是否命中
    /// </summary>
    /// <returns></returns>
    public bool ProcessCheckInRange()
    {
        IsStart = false;

        // Range is the full width of the zone, so half of it is used on each side: position 0.75
        // with range 0.2 accepts values from 0.65 to 0.85 inclusive.
        var range = this.Range * 0.5f;

        if ((this.PositionValue - range <= this.Slider.value) && (this.Slider.value <= (this.PositionValue + range)))
        {
            //Pass
            return true;
        }
        return false;
    }

    /// <summary>
    /// 開始RUN動畫
    /// </summary>
    /// <param name="inPosition">命中位置</param>
    /// <param name="inSpeed">移動速度</param>
    /// <param name="inRange">命中範圍</param>
    public void StartTime(float inPosition, float inSpeed, float inRange)
    {
        IsStart = true;

        //命中位置
        this.PositionValue = inPosition;

        //命中範圍
        this.Range = inRange;
        
        // Every run starts from the left end of the bar.
        this.Slider.value = 0;
        var bar = HitRange.parent.GetComponent<RectTransform>();

        //修改命中範圍位置
        Vector3 position = HitRange.localPosition;
        // The x position is measured from the bar's centre, so on a 400-wide bar position 0.75
        // gives 300 - 200 = 100.
        position.x = bar.rect.width * inPosition - bar.rect.width * 0.5f;
        HitRange.localPosition = position;

        //修改命中範圍大小
        Vector2 size = HitRange.sizeDelta;
        // The zone width is a share of the bar width, so range 0.2 on a 400-wide bar gives 80.
        size.x = bar.rect.width * inRange;
        HitRange.sizeDelta = size;

    }

    void Update()
    {
        if (!IsStart)
            return;

        //計算移動加上方向
        var moveDistance = NowDirection * Speed * Time.deltaTime;

        //到達最右邊
        if (Slider.value + moveDistance > 1)
        {
            //修正方向往左
            NowDirection = -1;
            // The overshoot is reflected back: at 0.95 with a step of 0.1, the value becomes 0.95
            // + (1 - 1.05) = 0.9.
            Slider.value += 1 - (moveDistance + Slider.value);
        }
        else if (Slider.value + moveDistance < 0)
        {
            //修正方向往右
            NowDirection = 1;
            // A step past 0 is mirrored back: at 0.02 with a step of -0.05, the value becomes
            // -(-0.03) = 0.03.
            Slider.value = -(moveDistance + Slider.value);
        }
        else
        {
            Slider.value += moveDistance;
        }
    }


}
