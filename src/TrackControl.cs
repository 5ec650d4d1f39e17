/*
 * Drives a trace-the-path gesture: an Animator clip is scrubbed by hand so that its normalized
 * time follows the pointer's progress along a chain of track points. Each point in TrackList owns
 * an equal share of the clip. Each frame, the pointer's distance from the previous point, divided
 * by that point's distance to the current target, gives the progress within the current share.
 * OnPress starts a trace; OnRelease before completion resets progress and plays a wrong-answer
 * sound. Reaching FinishTime stops tracing, lets the animator run at normal speed and fires the
 * Finish trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrackControl : MonoBehaviour
{
    public string TrackAnimationName = "Base Layer.Track01";

    /// <summary>
    /// 動畫容器
    /// </summary>
    public Animator TrackAnimator;

    /// <summary>
    /// 手指圖示
    /// </summary>
    public RectTransform Slider;

    /// <summary>
    /// 螢幕比例容器
    /// </summary>
    public RectTransform SizeRectTransform;

    /// <summary>
    /// 路徑容器
    /// </summary>
    public List<RectTransform> TrackList;

    /// <summary>
    /// 籌碼
    /// A,B,C,D,X
    /// T1,T2,T3,T4,??
    /// HitCorrection
    /// </summary>
    public float Correct = 0.7f;
    /// <summary>
    /// Normalized clip time at or above which the track counts as finished.
    /// </summary>
    public float FinishTime = 0.9f;

    /// <summary>
    /// 記錄上一次掃過的區間
    /// </summary>
    private Vector3 LastTrackPoint;

    /// <summary>
    /// 是否開始滑動
    /// </summary>
    private bool IsStart = false;

    /// <summary>
    /// 滑到哪一個路徑區間
    /// </summary>
    private int NowIndex = 0;

    #region 畫面管理

	void Start () 
    {
        TrackAnimator.Play(TrackAnimationName, 0, 0);
        // Speed 0 freezes the clip, so only the Play calls in Update move it.
        TrackAnimator.speed = 0;
	}

    /// <summary>
    /// 按下執行
    /// </summary>
    public void OnPress()
    {
        // A completed track ignores further presses until ReStart.
        if(IsFinish() == true)
        {
            return;
        }

        this.IsStart = true;
        this.NowIndex = 0;

        TrackAnimator.Play(TrackAnimationName, 0, 0);
        // Progress is measured from the finger icon's world position, with z cleared so distances
        // stay in the XY plane.
        LastTrackPoint = Slider.transform.position;
        LastTrackPoint.z = 0;

        _lastPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        _lastPosition.z = 0;
    }

    /// <summary>
    /// 是否完成該項目
    /// </summary>
    /// <returns></returns>
    public bool IsFinish()
    {
        return _nowTime >= FinishTime;
    }

    /// <summary>
    /// 重新開始
    /// </summary>
    public void ReStart()
    {
        gameObject.SetActive(false);
        // Turning the object off and on again lets the Animator start over from its default state.
        gameObject.SetActive(true);

        IsStart = false;
        TrackAnimator.speed = 0;
        _nowTime = 0;
        this.NowIndex = 0;
    }

    /// <summary>
    /// 結束執行後_動畫重播
    /// </summary>
    public void OnRelease()
    {
        IsStart = false;

        if(IsFinish() == false)
        {
            // Channel 36 and qte_wrong are the same values as GameDefine.CHANNEL_QTE and
            // SOUND_QTE_WRONG.
            UISound.Play(36, "qte_wrong");

            // With progress reset, the next idle Update rewinds the clip to its start.
            this._nowTime = 0;
        }
    }

    #endregion

    float _nowTime = 0;
    private Vector3 _lastPosition;

    void Update()
    {
        if (IsFinish())
        {
            return;
        }

        if (IsStart == false)
        {
            // While not tracing, the clip is held at the stored progress.
            TrackAnimator.Play(TrackAnimationName, 0, _nowTime);
            return;
        }

        // Share of the clip per track point: four points give 0.25 each.
        var index = 1f / (float)TrackList.Count;
        Vector3 screenInPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        screenInPoint.z = 0;

        float drawPer = GetRate(screenInPoint);

        if (drawPer < 0.98f)
        {
            // With four points, NowIndex 1 and half the way to point 1 give 0.25 * 1 + 0.25 * 0.5
            // = 0.375.
            _nowTime = index * NowIndex + index * drawPer;
        }
        else
        {
            // Reaching 98% or more of the segment makes the target point the new origin and
            // advances to the next point.
            Vector3 screenTrackStart = TrackList[NowIndex].position;
            screenTrackStart.z = 0;
            LastTrackPoint = screenTrackStart;

            NowIndex++;
            // After the last point the rate is 0, so _nowTime becomes index * Count = 1 and the
            // track completes.
            drawPer = NowIndex < TrackList.Count ? GetRate(screenInPoint) : 0f;

            // A pointer already more than one whole segment beyond the new origin restarts the
            // trace from the beginning.
            if (drawPer > 1)
            {
                OnPress();
                return;
            }
            _nowTime = index * NowIndex + index * drawPer;

        }

        _lastPosition = screenInPoint;

        if (IsFinish())
        {
            // The clip is held just short of its end while the Finish trigger plays; with the
            // default FinishTime of 0.9, a value of 0.99 still counts as finished.
            _nowTime = 0.99f;
            IsStart = false;
            TrackAnimator.speed = 1;
            TrackAnimator.SetTrigger("Finish");
        }
        else
        {
            TrackAnimator.Play(TrackAnimationName, 0, _nowTime);
        }
    }

    float GetRate(Vector3 theMousePosition)
    {
        var _endEffectPos = TrackList[NowIndex].position;
        _endEffectPos.z = 0;
        
        // Straight-line pointer distance from LastTrackPoint divided by the segment length;
        // direction is ignored, so moving the same distance in any direction counts as the same
        // progress.
        return (theMousePosition - LastTrackPoint).magnitude / (_endEffectPos - LastTrackPoint).magnitude;
    }
}
