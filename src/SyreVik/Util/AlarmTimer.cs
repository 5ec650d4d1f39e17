/*
 * GetTimer reuses the object's AlarmTimer or adds one, and each StartTimer runs its callback as a
 * separate coroutine, so several delays can overlap; the wait is WaitForSeconds, which counts
 * scaled game time, and the callback may be null.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SyreVik.Util
{
    /// <summary>
    /// Runs callbacks after a delay on a GameObject; they die with it.
    /// </summary>
    public class AlarmTimer : MonoBehaviour
    {
        public static AlarmTimer GetTimer(GameObject inTarget)
        {
            AlarmTimer timer = inTarget.GetComponent<AlarmTimer>();
            if (timer == null)
                timer = inTarget.AddComponent<AlarmTimer>();
            return timer;
        }

        public void StartTimer(float inSeconds, Action inCallback)
        {
            StartCoroutine(ProcessTimer(inSeconds, inCallback));
        }

        private IEnumerator ProcessTimer(float inSeconds, Action inCallback)
        {
            yield return new WaitForSeconds(inSeconds);
            if (inCallback != null)
                inCallback();
        }
    }
}
