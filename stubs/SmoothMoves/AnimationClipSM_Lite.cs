// Stand-in for the SmoothMoves bone animation asset (SmoothMoves.AnimationClipSM_Lite): a clip's name and wrap mode, as given in a role's prefab file.
using System;
using UnityEngine;

namespace SmoothMoves
{
    [Serializable]
    public class AnimationClipSM_Lite
    {
        public string animationName;
        public WrapMode wrapMode;
    }
}
