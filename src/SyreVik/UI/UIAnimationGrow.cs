/*
 * Concrete show and hide animations. Each Play puts the target into a start state, starts a scale
 * or position tween via Begin and passes on the listener from the base class. Slide-in classes
 * treat the target's current localPosition as its resting place. They jump it offscreen along one
 * axis and tween it back. Slide-out classes tween from wherever the target is to a fixed offscreen
 * coordinate on one axis. With a null target, Play only logs a warning and starts no tween, so the
 * listener's method is not called.
 */
using UnityEngine;
using SyreVik.Util.Animation;

namespace SyreVik.UI
{
	public class UIAnimationGrow : BaseUIAnimation
	{
		public UIAnimationGrow(GameObject target):base(target)
		{
		}

		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");
                return;
            }
            
			// Grow snaps the scale to 0.3 in x and y before tweening up to 1. Any scale left from
			// an earlier animation is discarded.
			mTarget.transform.localScale = new Vector3(0.3f, 0.3f, 1.0f);
			TweenScale tween = TweenScale.Begin(mTarget, duration, new Vector3(1.0f, 1.0f, 1.0f));
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}
    
	public class UIAnimationShrink : BaseUIAnimation
	{
		public UIAnimationShrink(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }            
            
			mTarget.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// The end scale includes z of 0 as well, so the target ends fully collapsed.
			TweenScale tween = TweenScale.Begin(mTarget, duration, new Vector3(0f, 0f, 0f));
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}

	public class UIAnimationSlideInD : BaseUIAnimation
	{
		public UIAnimationSlideInD(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			// The current local position is the tween's end point. If an earlier slide is still
			// moving the target, its mid-flight position becomes the new rest position.
			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 pos = targetPos;
			// The start is placed one screen height plus 300 below the origin. For example, on a
			// 1080-pixel-tall screen the start y is -1380, read as local units.
			pos.y = -( Screen.height + 300);
			mTarget.transform.localPosition = pos;
			
			TweenPosition tween = TweenPosition.Begin(mTarget, duration, targetPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}


	public class UIAnimationSlideInL : BaseUIAnimation
	{
		public UIAnimationSlideInL(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 pos = targetPos;
			// The start x is fixed at -300 whatever the screen width; y and z keep their resting
			// values.
			pos.x = -300;
			mTarget.transform.localPosition = pos;

			TweenPosition tween = TweenPosition.Begin(mTarget, duration, targetPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}


	public class UIAnimationSlideInR : BaseUIAnimation
	{
		public UIAnimationSlideInR(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 pos = targetPos;
			// The start x is fixed at 650, the same distance SlideOutR and SlideOutL use for their
			// end points.
			pos.x = 650;
			mTarget.transform.localPosition = pos;

			TweenPosition tween = TweenPosition.Begin(mTarget, duration, targetPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}

	public class UIAnimationSlideOutD : BaseUIAnimation
	{
		public UIAnimationSlideOutD(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 endPos = targetPos;
			// Only y changes, to a fixed -1200. Unlike SlideInD, this does not depend on screen
			// height.
			endPos.y = -(1200) ;

			TweenPosition tween = TweenPosition.Begin(mTarget, duration, endPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}

	public class UIAnimationSlideOutL : BaseUIAnimation
	{
		public UIAnimationSlideOutL(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 endPos = targetPos;
			endPos.x = -650;
			
			TweenPosition tween = TweenPosition.Begin(mTarget, duration, endPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}

	public class UIAnimationSlideOutR : BaseUIAnimation
	{
		public UIAnimationSlideOutR(GameObject target):base(target)
		{
		}
		
		public override void Play(float duration)
		{
			if(mTarget == null)
            {
                Debug.LogWarning("Play UIAnimation failed. target is null.");   
                return;             
            }

			Vector3 targetPos = mTarget.transform.localPosition;
			Vector3 endPos = targetPos;
			endPos.x = 650;
			
			TweenPosition tween = TweenPosition.Begin(mTarget, duration, endPos);
            tween.eventReceiver = mEventListener;
            tween.callWhenFinished = mEventMethodName;
		}
	}

}
