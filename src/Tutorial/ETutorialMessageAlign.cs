/*
 * Side a tutorial message aligns to: Left 0, Right 1.
 */
namespace Tutorial
{
    public enum ETutorialMessageAlign
    {
        Left,
        Right
    }
}
