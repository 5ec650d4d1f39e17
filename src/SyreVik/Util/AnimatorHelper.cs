using System.Collections;
using UnityEngine;

namespace SyreVik.Util
{
    public static class AnimatorHelper
    {
        public static bool IsAnimationPlaying(Animator inAnimator)
        {
            if (inAnimator == null || !inAnimator.gameObject.activeInHierarchy)
                return false;
            return inAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f;
        }

        /// <summary>
        /// Waits a frame for the state to start, then until it has played once.
        /// </summary>
        public static IEnumerator WaitAnimationEnd(Animator inAnimator)
        {
            yield return null;
            while (IsAnimationPlaying(inAnimator))
                yield return null;
        }
    }
}
