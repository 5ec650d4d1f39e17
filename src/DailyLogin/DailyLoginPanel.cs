/*
 * Shows today's date and this month's login day, fetched again each time the panel is enabled, and
 * runs a one-shot callback after the panel closes.
 */
using System;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine.UI;

namespace DailyLogin
{
    // 每日登入：今天的日期與本月的登入紀錄；關閉後回呼(主畫面接著顯示公告)
    public class DailyLoginPanel : BaseUiPanel
    {
        public Text DateText;
        public Text LastLoginDayText;

        public Action OnPanelCloseCb;

        void OnEnable()
        {
            DateTime today = DateTimeHelper.GetLocalTime();
            DateText.text = DateTimeHelper.GetCurrentDate();
            // Cleared first so an earlier value isn't shown while the request is pending or after
            // it fails.
            LastLoginDayText.text = string.Empty;

            GameManager.GetFramework<DailyLoginManager>().RequestDailyLoginSync((inResult, inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }
                // Matches year and month only, e.g. a day in March picks any record dated in March
                // of the same year; with no match the text stays blank.
                DailyLoginInfo info = inResponse.DailyLoginData.DailyLoginInfos.Find(x =>
                    DateTimeHelper.GetDate(x.LoginDate).Year == today.Year && DateTimeHelper.GetDate(x.LoginDate).Month == today.Month);
                LastLoginDayText.text = info != null ? info.LastLoginDay.ToString() : string.Empty;
            });
        }

        public void OnCloseButtonClicked()
        {
            UISound.ButtonBack();
            ClosePanel();
        }

        public override void AfterClose()
        {
            // Cleared before the call so the callback runs once per close, even if it sets a new
            // one.
            Action callback = OnPanelCloseCb;
            OnPanelCloseCb = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
