/*
 * Receives events from the intro animation: IsEnd tracks whether the intro has finished, and the
 * fade-out end event runs FadeOutEndCallback when one is set.
 */
using UnityEngine;
using System;

public class InitialAnimationEventReceiver : MonoBehaviour
{
    public bool IsEnd = false;
    public Action FadeOutEndCallback;

    void OnAnimationStart()
    {
        IsEnd = false;
    }

    void OnAnimationEnd()
    {
        IsEnd = true;
    }

    public void OnFadeoutAnimationEnd()
    {
        if (FadeOutEndCallback != null)
        {
            FadeOutEndCallback();
        }
    }
}
