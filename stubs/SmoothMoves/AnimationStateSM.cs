// Stand-in for the SmoothMoves bone animation asset (SmoothMoves.AnimationStateSM): the play state of one clip; a clip runs to its end at once, so its length is 0.
using UnityEngine;

namespace SmoothMoves
{
    public class AnimationStateSM
    {
        public AnimationStateSM(AnimationClipSM_Lite clip)
        {
            name = clip.animationName;
            wrapMode = clip.wrapMode;
        }

        public string name { get; private set; }

        public WrapMode wrapMode { get; set; }

        public float speed { get; set; } = 1f;

        public float normalizedTime { get; set; }

        /// <summary>
        /// Always 0 in this stub, whereas in SmoothMoves it is the clip's length in seconds.
        /// </summary>
        public float length
        {
            get { return 0f; }
        }

        public int layer { get; set; }
    }
}
