/*
 * Request and response payloads of the daily login sync; every field starts non-null.
 */
namespace DailyLogin
{
    public class RequestDailyLoginSync
    {
        public string PlayerId = string.Empty;
    }

    public class ResponseDailyLoginSync
    {
        public DailyLoginData DailyLoginData = new DailyLoginData();
    }
}
