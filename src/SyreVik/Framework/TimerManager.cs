/*
 * Runs callbacks after a delay as coroutines on this manager; DestroyAllTimerControl cancels every
 * pending one.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SyreVik.Framework
{
    public class TimerManager : GameFramework
    {
        public void WaitTime(float inSeconds, Action inCallback)
        {
            StartCoroutine(ProcessWaitTime(inSeconds, inCallback));
        }

        public void DestroyAllTimerControl()
        {
            StopAllCoroutines();
        }

        private IEnumerator ProcessWaitTime(float inSeconds, Action inCallback)
        {
            // WaitForSeconds counts scaled time, so a paused or slowed Time.timeScale delays the
            // callback.
            yield return new WaitForSeconds(inSeconds);
            if (inCallback != null)
                inCallback();
        }
    }
}
