/*
 * Drives the editor's detail drawer through an Animator. The drawer starts in the Close state, and
 * a change to DetailOnOff plays ToOpen or ToClose. The switch button flips the flag.
 */
using UnityEngine;

//------------------------------------------------------------
// Class
//------------------------------------------------------------
public class PvpEditorMainUI : MonoBehaviour
{
    public PvpEditorPanel EditorPanel;
    public const string OpenState = "Open";
    public const string ToOpenState = "ToOpen";
    public const string CloseState = "Close";
    public const string ToCloseState = "ToClose";

    private bool _detailOnOff = false;
    public bool DetailOnOff
    {
        get
        {
            return _detailOnOff;
        }
        set
        {
            // Only a real change plays an animation, so setting the same value again just stores
            // it and does not restart the transition.
            if (value == true && _detailOnOff == false)
                Animator.Play(ToOpenState);
            else if (value == false && _detailOnOff == true)
                Animator.Play(ToCloseState);

            _detailOnOff = value;
        }
    }

    public Animator Animator;

    //------------------------------------------------------------
    void Start()
    {
        this.Animator.enabled = true;
        this.Animator.Play(CloseState);
        // The backing field is set directly, so Start jumps to Close without playing ToClose.
        _detailOnOff = false;
    }

    //------------------------------------------------------------
    // Callback
    //------------------------------------------------------------
    public void OnSwitchButtonClicked()
    {
        DetailOnOff = !DetailOnOff;
    }
}
