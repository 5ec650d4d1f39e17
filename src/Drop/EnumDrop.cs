/*
 * Stage drop enums: Must/Maybe drop type and Common/Mine category, each numbered 0 and 1.
 */
namespace Drop
{
    public enum EStageDropType
    {
        Must,
        Maybe,
    };

    public enum EStageCommonType
    {
        Common,
        Mine,
    };
}
