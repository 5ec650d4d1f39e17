/*
 * Lets a key be translated as "KEY".Localize(); a key with no entry is returned as it is.
 */
namespace SyreVik.Localization
{
    public static class LocalizationExtensions
    {
        public static string Localize(this string inKey)
        {
            return WelviraLocalization.Localize(inKey);
        }
    }
}
