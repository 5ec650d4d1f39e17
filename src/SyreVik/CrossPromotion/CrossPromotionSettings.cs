/*
 * Two static strings, an app name and an Android push id, both empty by default.
 */
namespace SyreVik.CrossPromotion
{
    public static class CrossPromotionSettings
    {
        public static string AppName = string.Empty;
        public static string AndroidServerPushId = string.Empty;
    }
}
