/*
 * Framework entry events: scene advance at 0, transition display at 1.
 */
namespace SyreVik.Framework
{
    public enum EntryEvent
    {
        UI_GO_NEXT_SCENE,
        UI_SHOW_TRANSITION,
    }
}
