/// <summary>
/// Sound channels named by use.
/// </summary>
public static class UISoundType
{
    public const int Combat = 9;
}
