namespace SyreVik.Util.Animation.AnimationOrTween
{
    /// <summary>
    /// Which way the animation will play.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Forward and Reverse are 1 and -1, so negating the int value swaps them while Toggle
        /// stays 0.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }

    /// <summary>
    /// What to do when you un-hover or un-press an object.
    /// </summary>

    public enum EnableCondition
    {
        DoNothing = 0,
        EnableThenPlay = 1,
    }

    /// <summary>
    /// What to do with the collider after the animation completes.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Values match Direction: -1 goes with Reverse and 1 with Forward.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }

    /// <summary>
    /// What will trigger the animation.
    /// </summary>

    public enum Trigger
    {
        OnClick,
        OnHover,
        OnPress,
        OnHoverTrue,
        OnHoverFalse,
        OnPressTrue,
        OnPressFalse,
        OnActivate,
        OnActivateTrue,
        OnActivateFalse,
        OnDoubleClick,
        OnSelect,
        OnSelectTrue,
        OnSelectFalse,
    }
}
