/*
 * Records the cell's local position in Awake as its resting place. PlayEnterAnimation moves the
 * cell right to x = 500 + 50 * (Index + 1) and tweens it back over 0.2 + 0.02 * (Index + 1)
 * seconds. For Index 2 that is x 650 and 0.26 seconds, so higher-indexed cells start farther out
 * and arrive later.
 */
using UnityEngine;

namespace SyreVik.UI
{
    public class UIItemCell : MonoBehaviour
    {
        public int Index { get; set; }

        private Vector3 mOriginPos;

        void Awake()
        {
            mOriginPos = transform.localPosition;
        }

        protected virtual void OnEnable()
        {
        }
        
        void PlayEnterAnimation()
        {
            Vector3 pos = mOriginPos;
            pos.x = 500f + 50f * (Index + 1);
            transform.localPosition = pos;
            SyreVik.Util.Animation.TweenPosition.Begin(gameObject, 0.2f + 0.02f * (Index + 1), mOriginPos);
        }
    }
}
