namespace DailyLogin
{
    // 某個月的登入紀錄
    public class DailyLoginInfo
    {
        // 該月的日期字串(DateTimeHelper.GetDate 可解析)
        public string LoginDate = string.Empty;
        // 該月最後登入的日
        public int LastLoginDay;
    }
}
