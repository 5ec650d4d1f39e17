/// <summary>
/// Tells listeners that an object's data changed.
/// </summary>
public class ObjectEventControl
{
    public delegate void DataUpdateHandler(object inSender, object inData);

    private static ObjectEventControl _instance;

    public static ObjectEventControl Instance
    {
        // Creates the single shared instance on first access, so senders and listeners reach the
        // same event.
        get { return _instance ?? (_instance = new ObjectEventControl()); }
    }

    public event DataUpdateHandler DataUpdateEvent;

    public void FireDataUpdateEvent(object inSender, object inData)
    {
        // The null check skips raising the event when nobody has subscribed.
        if (DataUpdateEvent != null)
            DataUpdateEvent(inSender, inData);
    }
}
