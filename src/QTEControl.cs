/*
 * Runs one quick-time event at a time and reports its outcome through the callback given to
 * RunQTE. The button modes lay out _count numbered buttons at random cells of a 4 by 4 grid, and
 * they must be tapped in order. SingleButton shows one button at a time and reshuffles the whole
 * set when the current one waits over 0.8 s. TimeTrigger restarts a slider until a click lands in
 * range, and TraceLine plays _count random tracks one after another. Success calls the callback
 * with true and clears it, so Close, which reports false for any callback still set, does not
 * report again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QTEControl : MonoBehaviour
{
    public UnityEngine.UI.Button ButtonPrefab;
    public List<UnityEngine.UI.Button> NowButtonList = new List<UnityEngine.UI.Button>();
    /// <summary>
    /// Local button positions, built once by InitPosition and reused by every ResetButton.
    /// </summary>
    private List<Vector3> AllPositions;
    
    public TimeSliderControl TimeSliderControlPrefab;
    public List<TrackControl> TrackControlPrefabList;
    List<TrackControl> TrackControls = new List<TrackControl>();

    private EQTEType _QTEType;
    /// <summary>
    /// Button count for the button modes, track count for TraceLine, and a slider argument for
    /// TimeTrigger.
    /// </summary>
    private float _count;
    private System.Action<bool> _callback;

    // Use this for initialization
    private void Start()
    {
        ButtonPrefab.gameObject.SetActive(false);

        foreach(var theTrack in TrackControlPrefabList)
        {
            theTrack.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// With a 100 by 80 button rect, column i gives x of -200, -100, 0 and 100, and row j gives y
    /// of 160 - 80j shifted down 80, so 80, 0, -80 and -160.
    /// </summary>
    void InitPosition()
    {
        if (AllPositions != null)
            return;

        RectTransform theRle = ButtonPrefab.GetComponent<RectTransform>();
        Rect theRect = theRle.rect;

        theRect.width *= 1f;
        theRect.height *= 1f;

        AllPositions = new List<Vector3>();
        float thex = 4f;
        float they = 4f;
        for (int i = 0; i < they; ++i)
        {
            for (int j = 0; j < thex; ++j)
            {
                Vector3 pos = new Vector3(-they * 0.5f * theRect.width + i * theRect.width,
                    thex * 0.5f * theRect.height - j * theRect.height, 0f);

                pos = pos + new Vector3(0f, -theRect.height, 0f);

                AllPositions.Add(pos);
            }
        }
    }

    private void OnDisable()
    {
        // A zero count makes ResetButton only destroy the current buttons.
        _count = 0f;
        ResetButton();
    }

    public void RunQTE(EQTEType inType, float inCount, System.Action<bool> inCallback)
    {
        _QTEType = inType;
        _callback = inCallback;
        _count = inCount;

        // Tracks left from an earlier run are destroyed here, since Close does not remove them.
        foreach(var theTrackControl in TrackControls)
        {
            Destroy(theTrackControl.gameObject);
        }
        TrackControls.Clear();

        TimeSliderControlPrefab.gameObject.SetActive(false);

        // The object is activated first because Unity does not start coroutines on an inactive
        // object.
        gameObject.SetActive(true);

        if(inType == EQTEType.MultiButton || inType == EQTEType.SingleButton)
        {
            ResetButton();

            StartCoroutine(ProcessButtonQTE());
        }
        else if (inType == EQTEType.TimeTrigger)
        {
            StartTimeSlider();
        }
        else if(inType == EQTEType.TraceLine)
        {
            StartCoroutine(ProcessTrackQTE((int)inCount));
        }
    
        
    }

    /// <summary>
    /// Creates every track hidden under the first prefab's parent, then plays them from the last
    /// index down, polling IsFinish each frame. With inCount 3, tracks 2, 1 and 0 run in turn, and
    /// the callback fires when track 0 finishes, before its 0.6 s pause.
    /// </summary>
    private IEnumerator ProcessTrackQTE(int inCount)
    {
        for (int i = 0; i < inCount; i++)
        {
            TrackControl theTrackControl = Instantiate<TrackControl>(TrackControlPrefabList[Random.Range(0, TrackControlPrefabList.Count)]);
            theTrackControl.transform.SetParent(TrackControlPrefabList[0].transform.parent, false);
            theTrackControl.gameObject.SetActive(false);

            TrackControls.Add(theTrackControl);
        }

        for(int i = inCount - 1; i >= 0; --i)
        {
            TrackControl theTrackControl = TrackControls[i];
            theTrackControl.gameObject.SetActive(true);


            theTrackControl.ReStart();


            while (!theTrackControl.IsFinish())
            {
                yield return new WaitForEndOfFrame();
            }

            if (i == 0)
            {
                UISound.Play(36, "qte_success");
                _callback(true);
                _callback = null;
            }
            

            UISound.Play(36, "qte_correct");
            GameStage.GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 2f, MiscSetting.Instance.BombShakePeriod);
            yield return new WaitForSeconds(0.6f);

            TrackControls.RemoveAt(i);
            Destroy(theTrackControl.gameObject);
        }

        
        gameObject.SetActive(false);
    }

    private IEnumerator ProcessButtonQTE()
    {
        float theSingleButtonTime = 0f;
        // Needs at least one button, so the button modes require a positive count.
        UnityEngine.UI.Button theSingleButton = NowButtonList[0];

        while (NowButtonList.Count > 0)
        {
            //QTE只有1個button每0.8s重新隨機排列button
            if (_QTEType == EQTEType.SingleButton)
            {
                // A changed first button means it was tapped or the set was rebuilt, so the timer
                // restarts; ResetButton recreates the full set, undoing progress.
                if (theSingleButton != NowButtonList[0])
                {
                    theSingleButton = NowButtonList[0];
                    theSingleButtonTime = 0f;
                }
                else
                {
                    theSingleButtonTime += Time.deltaTime;
                    if(theSingleButtonTime > 0.8f)
                    {
                        theSingleButtonTime = 0f;

                        ResetButton();
                    }
                }
            }


            yield return new WaitForEndOfFrame();
        }

        _callback(true);
        _callback = null;

        yield return new WaitForSeconds(1f);

        gameObject.SetActive(false);
        
    }

    void ResetButton()
    {
        // _count must not exceed the 16 grid cells, since each button takes one cell and removes
        // it from the copy.
        InitPosition();

        foreach (var theButton in NowButtonList)
        {
            Destroy(theButton.gameObject);
        }

        NowButtonList.Clear();

        var theAllPositions = new List<Vector3>(AllPositions);
        for (int i = 0; i < _count; ++i)
        {
            UnityEngine.UI.Button theButton = Instantiate<UnityEngine.UI.Button>(ButtonPrefab);
            NowButtonList.Add(theButton);

            theButton.transform.SetParent(ButtonPrefab.transform.parent, false);

            theButton.gameObject.SetActive(true);

            UnityEngine.UI.Text theText = theButton.GetComponentInChildren<UnityEngine.UI.Text>();
            theText.text =  (i + 1).ToString();
            
            int theRandom = Random.Range(0, theAllPositions.Count);
            theButton.transform.localPosition = theAllPositions[theRandom];

            theAllPositions.RemoveAt(theRandom);

            // In SingleButton mode only button 1 starts visible; ProcessClick reveals each next
            // one.
            if (_QTEType == EQTEType.SingleButton && i >= 1)
            {
                theButton.gameObject.SetActive(false);
            }
        
        }
    }

    public void Close()
    {
        StopAllCoroutines();

        // Successful paths clear _callback before this, so only an unfinished QTE reports false.
        if (_callback != null)
            _callback(false);

        foreach (var theButton in NowButtonList)
        {
            Destroy(theButton.gameObject);
        }

        NowButtonList.Clear();

        gameObject.SetActive(false);
    }

    public void OnTimeSliderClick(TimeSliderControl inTimeSliderControl)
    {
        if(inTimeSliderControl.ProcessCheckInRange())
        {
            UISound.Play(36, "qte_success");
            GameStage.GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake * 2f, MiscSetting.Instance.BombShakePeriod);
            TimeSliderControlPrefab.gameObject.SetActive(false);

            // Cleared before Close so Close does not also report false.
            _callback(true);
            _callback = null;
            Close();
        }
        else
        {
            UISound.Play(36, "qte_wrong");
            // A miss hides the slider for 0.5 s, then restarts it with a new random value between
            // 0.5 and 0.8.
            StartCoroutine(RestartTimeSlider());
        }
    }

    private IEnumerator RestartTimeSlider()
    {
        TimeSliderControlPrefab.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        StartTimeSlider();
    }

    void StartTimeSlider()
    {
        TimeSliderControlPrefab.gameObject.SetActive(true);

        TimeSliderControlPrefab.StartTime(Random.Range(0.5f, 0.8f), _count, 0.15f);
    }



    public void OnClick(UnityEngine.UI.Button inClickButton)
    {
        StartCoroutine(ProcessClick(inClickButton));
    }

    IEnumerator ProcessClick(UnityEngine.UI.Button inClickButton)
    {
        Animator theAnimator = inClickButton.GetComponentInChildren<Animator>();
        theAnimator.SetTrigger("touch");

        // Only the front button, the lowest remaining number, counts as correct. It is removed and
        // disabled, then destroyed after 0.7 s, leaving time for its touch animation.
        if (NowButtonList[0] == inClickButton)
        {
            GameStage.GameStageManager.Instance.ShakeCamera(MiscSetting.Instance.BombShake, MiscSetting.Instance.BombShakePeriod);
            NowButtonList.RemoveAt(0);

            inClickButton.interactable = false;

            if (NowButtonList.Count == 0)
            {
                UISound.Play(36, "qte_success");
            }
            else
            {
                // Reveals the next number, which matters in SingleButton mode where it was hidden.
                NowButtonList[0].gameObject.SetActive(true);
                UISound.Play(36, "qte_correct");
            }
                

            yield return new WaitForSeconds(0.7f);
            

            Destroy(inClickButton.gameObject);
        }
        else
        {
            UISound.Play(36, "qte_wrong");

            // A wrong tap locks every remaining button; after 0.7 s ResetButton rebuilds all
            // _count buttons at new cells, restarting from 1.
            foreach (UnityEngine.UI.Button theButton in NowButtonList)
            {
                theButton.interactable = false;
            }

            yield return new WaitForSeconds(0.7f);

            ResetButton();
        }
    }
}
