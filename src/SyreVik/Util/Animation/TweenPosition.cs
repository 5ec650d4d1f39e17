/*
 * Tweens a transform's local position in a straight line from where it stands at Begin to the
 * given point; UITweener.Begin reuses the component and restarts it, and UITweener's Update feeds
 * Sample its factor.
 */
using UnityEngine;

namespace SyreVik.Util.Animation
{
    /// <summary>
    /// Moves the local position to a point.
    /// </summary>
    public class TweenPosition : UITweener
    {
        private Vector3 _from;
        private Vector3 _to;

        public static TweenPosition Begin(GameObject inTarget, float inDuration, Vector3 inPosition)
        {
            TweenPosition tween = Begin<TweenPosition>(inTarget, inDuration);
            tween._from = inTarget.transform.localPosition;
            tween._to = inPosition;
            return tween;
        }

        protected override void Sample(float inFactor)
        {
            transform.localPosition = Vector3.Lerp(_from, _to, inFactor);
        }
    }
}
