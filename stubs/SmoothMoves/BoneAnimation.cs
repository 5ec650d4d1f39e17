// Stand-in for the SmoothMoves bone animation asset (SmoothMoves.BoneAnimation): the clips of a role model and their states; a clip that is played runs to its end at once (nothing is drawn), so none is ever still playing and no user trigger is keyed.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    /// <summary>
    /// Each clip's state is built once, on first use, from mAnimationClips and keyed by clip name.
    /// Unlike SmoothMoves, which plays clips over time and fires user triggers at their keyed
    /// frames, here Play only sets a clip's normalizedTime to 1, IsPlaying is always false, Stop
    /// does nothing, and registered trigger delegates are never called.
    /// </summary>
    public class BoneAnimation : MonoBehaviour
    {
        public AnimationClipSM_Lite[] mAnimationClips;

        private Dictionary<string, AnimationStateSM> _states;
        private UserTriggerDelegate _userTriggerDelegate;

        public AnimationStateSM this[string animationName]
        {
            get
            {
                AnimationStateSM state;
                States.TryGetValue(animationName, out state);
                return state;
            }
        }

        private Dictionary<string, AnimationStateSM> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new Dictionary<string, AnimationStateSM>();
                    foreach (AnimationClipSM_Lite clip in mAnimationClips)
                    {
                        _states[clip.animationName] = new AnimationStateSM(clip);
                    }
                }
                return _states;
            }
        }

        public int GetClipCount()
        {
            return mAnimationClips.Length;
        }

        public int GetAnimationClipIndex(string animationName)
        {
            for (int i = 0; i < mAnimationClips.Length; i++)
            {
                if (mAnimationClips[i].animationName == animationName)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Play(int clipIndex)
        {
            Play(mAnimationClips[clipIndex].animationName);
        }

        public void Play(string animationName)
        {
            AnimationStateSM state = this[animationName];
            if (state != null)
            {
                state.normalizedTime = 1f;
            }
        }

        public void CrossFade(string animationName)
        {
            Play(animationName);
        }

        public void CrossFadeQueued(string animationName)
        {
            Play(animationName);
        }

        public bool IsPlaying(string animationName)
        {
            return false;
        }

        public void Stop()
        {
        }

        public void Stop(string animationName)
        {
        }

        public void RegisterUserTriggerDelegate(UserTriggerDelegate userTriggerDelegate)
        {
            _userTriggerDelegate += userTriggerDelegate;
        }

        public void UnregisterUserTriggerDelegate(UserTriggerDelegate userTriggerDelegate)
        {
            _userTriggerDelegate -= userTriggerDelegate;
        }
    }
}
