namespace SyreVik.Localization
{
    // The same text table under the other name the game uses: everything is WelviraLocalization's.
    public class MilloLocalization : WelviraLocalization
    {
    }
}
