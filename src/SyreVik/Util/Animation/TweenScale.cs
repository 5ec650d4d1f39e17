/*
 * Tweens local scale linearly from its value at Begin to the target, using UITweener's restart and
 * timing; at factor 0.5, a scale of (1,1,1) heading to (2,2,2) samples (1.5,1.5,1.5).
 */
using UnityEngine;

namespace SyreVik.Util.Animation
{
    /// <summary>
    /// Scales the local scale to a value.
    /// </summary>
    public class TweenScale : UITweener
    {
        private Vector3 _from;
        private Vector3 _to;

        public static TweenScale Begin(GameObject inTarget, float inDuration, Vector3 inScale)
        {
            TweenScale tween = Begin<TweenScale>(inTarget, inDuration);
            tween._from = inTarget.transform.localScale;
            tween._to = inScale;
            return tween;
        }

        protected override void Sample(float inFactor)
        {
            transform.localScale = Vector3.Lerp(_from, _to, inFactor);
        }
    }
}
