using UnityEngine;

namespace SyreVik.Util.Animation
{
    /// <summary>
    /// Base of the tweens: runs from 0 to 1 over the duration, then calls callWhenFinished on eventReceiver.
    /// </summary>
    public abstract class UITweener : MonoBehaviour
    {
        public GameObject eventReceiver;
        public string callWhenFinished;
        public bool ignoreTimeScale = true;

        private float _duration;
        private float _factor;
        private float _lastRealTime;

        protected static T Begin<T>(GameObject inTarget, float inDuration) where T : UITweener
        {
            T tween = inTarget.GetComponent<T>();
            if (tween == null)
                tween = inTarget.AddComponent<T>();
            tween._duration = inDuration;
            tween._factor = 0f;
            tween._lastRealTime = Time.realtimeSinceStartup;
            tween.eventReceiver = null;
            tween.callWhenFinished = null;
            tween.enabled = true;
            return tween;
        }

        private void Update()
        {
            // Time that ignores the time scale, as realtimeSinceStartup counts it.
            float now = Time.realtimeSinceStartup;
            float delta = ignoreTimeScale ? now - _lastRealTime : Time.deltaTime;
            _lastRealTime = now;
            _factor = _duration > 0f ? _factor + delta / _duration : 1f;
            if (_factor < 1f)
            {
                Sample(_factor);
                return;
            }

            Sample(1f);
            // Disabled before the callback, so a Begin from the callback starts again.
            enabled = false;
            if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
                eventReceiver.SendMessage(callWhenFinished, SendMessageOptions.DontRequireReceiver);
        }

        protected abstract void Sample(float inFactor);
    }
}
