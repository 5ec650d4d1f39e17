/*
 * Builds show and hide animations for a UI object. BaseUIAnimation holds the target and an
 * optional listener object and method name. Create maps a show or hide enum value to a concrete
 * subclass and returns null for values it does not handle, so callers must check the result.
 * SetEventListenter must be called before Play, because Play copies the listener into the tween
 * when it starts.
 */
using UnityEngine;

namespace SyreVik.UI
{
	public abstract class BaseUIAnimation
	{
        protected GameObject mTarget = null;

        /// <summary>
        /// Passed to the tween as eventReceiver together with mEventMethodName. Both stay null or
        /// empty unless SetEventListenter is called.
        /// </summary>
        protected GameObject mEventListener = null;
        protected string mEventMethodName = string.Empty;

        public BaseUIAnimation(GameObject target)
		{
			mTarget = target;
		}

		public abstract void Play(float duration);
		
		public void SetEventListenter(GameObject listener, string methodName)
		{
            mEventListener = listener;
            mEventMethodName = methodName;
		}
	}

    public class UIAnimationCreator
    {
        public static BaseUIAnimation Create(UIShowAnimationType type, GameObject target)
        {
            BaseUIAnimation animation = null;
            switch (type)
            {
                case UIShowAnimationType.GROW:
                    animation = new UIAnimationGrow(target);
                    break;
				case UIShowAnimationType.SLIDE_IN_R:
					animation = new UIAnimationSlideInR(target);
					break;
				case UIShowAnimationType.SLIDE_IN_L:
					animation = new UIAnimationSlideInL(target);
					break;
				case UIShowAnimationType.SLIDE_IN_D:
					animation = new UIAnimationSlideInD(target);
					break;
                default:
                    break;
            }
            return animation;
        }

        public static BaseUIAnimation Create(UIHideAnimationType type, GameObject target)
        {
            BaseUIAnimation animation = null;
            switch (type)
            {
                case UIHideAnimationType.SHRINK:
                    animation = new UIAnimationShrink(target);
                    break;
				case UIHideAnimationType.SLIDE_OUT_R:
					animation = new UIAnimationSlideOutR(target);
					break;
				case UIHideAnimationType.SLIDE_OUT_L:
					animation = new UIAnimationSlideOutL(target);
					break;
				case UIHideAnimationType.SLIDE_OUT_D:
					animation = new UIAnimationSlideOutD(target);
					break;
                default:
                    break;
            }
            return animation;
        }
    }
}
