/// <summary>
/// Sound channels named by letter; each is the channel the same sounds use elsewhere.
/// </summary>
public static class UISoundInfo
{
    public const int B = 34;
    public const int C = 5;
}
