// Stand-in for the GCM push plug-in (GCM): registration never yields an id.
public static class GCM
{
    public static void Register(params string[] senderIds)
    {
    }

    public static string GetRegistrationId()
    {
        return string.Empty;
    }
}
