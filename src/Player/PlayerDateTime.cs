/*
 * Empty request and the reply carrying a date-time string.
 */
namespace Player
{
    public class RequestDateTime
    {
    }

    public class ResponseDateTime
    {
        public string DateTimeString = string.Empty;
    }
}
