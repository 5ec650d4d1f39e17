/*
 * Hide and show animation kinds for UI, matched by value: SHRINK and GROW are 1, slides 2 to 4.
 */
namespace SyreVik.UI
{

    public enum UIHideAnimationType
    {
        NONE,
        SHRINK,
        SLIDE_OUT_R,
        SLIDE_OUT_L,
        SLIDE_OUT_D,
    }

    public enum UIShowAnimationType
    {
        NONE,
        GROW,
        SLIDE_IN_R,
        SLIDE_IN_L,
        SLIDE_IN_D,
    }
}
