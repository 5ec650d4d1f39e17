using System.Globalization;
using SyreVik;

namespace Player
{
    /// <summary>
    /// The endless stage of one chapter: challenges left today, recharges bought today, and when the count is refilled.
    /// </summary>
    public class EndlessAllow
    {
        public int ChapterID;
        public int AllowChallengeNum;
        public int RechargeCount;
        // 下次補滿挑戰次數的時間 "yyyy/MM/dd HH:mm:ss"（隔日 0 點）
        public string NextRefreshTime = string.Empty;

        public bool AllowChallenge()
        {
            return AllowChallengeNum > 0;
        }

        // 到了補滿時間就補滿次數、清除購買次數，並排下一次
        public void CheckRecharge()
        {
            var now = DateTimeHelper.GetLocalTime();
            if (!string.IsNullOrEmpty(NextRefreshTime) && now < DateTimeHelper.TimeStringToDate(NextRefreshTime))
                return;

            AllowChallengeNum = GlobalSetting.Setting.EndlessStageDaliyNum;
            RechargeCount = 0;
            NextRefreshTime = now.Date.AddDays(1).ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public void SetData(EndlessAllow inOther)
        {
            AllowChallengeNum = inOther.AllowChallengeNum;
            RechargeCount = inOther.RechargeCount;
            NextRefreshTime = inOther.NextRefreshTime;
        }
    }
}
