/*
 * Keeps one lazily created instance that records, for each notification id, the next local time at
 * which a daily energy quest's window opens. QuestTimeNotify reads the window from the quest table
 * and stores that time, replacing any earlier entry for the id. Init empties the record.
 */
using System;
using System.Collections.Generic;
using Quest;
using SyreVik;
using UnityEngine;

//體力任務時段開始時的本機通知排程
public class EnergyNotification
{
    private static EnergyNotification _instance;

    public static EnergyNotification Instance
    {
        get { return _instance ?? (_instance = new EnergyNotification()); }
    }

    //已排定的通知: 通知 id -> 通知時間
    private readonly Dictionary<ENotifyId, DateTime> _notifyTimes = new Dictionary<ENotifyId, DateTime>();

    //取消所有已排定的通知, 重新排程
    public void Init()
    {
        _notifyTimes.Clear();
    }

    //在每日體力任務的時段 ("[h1:h2]") 開始時通知, 今天已過就排到明天
    public static void QuestTimeNotify(EDailyQuestId inQuestId, ENotifyId inNotifyId)
    {
        DailyQuestTableData data = DailyQuestTableData.DataSource.Datas.Find(x => x.Id == (int)inQuestId);
        if (data == null)
        {
            return;
        }

        // GoalValue must look like "[h1:h2]" with whole hours, and only h1 is used, e.g. "[12:14]"
        // checked at 13:00 gives 12:00 today, which has passed, so 12:00 tomorrow.
        string[] hours = data.GoalValue.Trim('[', ']').Split(':');
        DateTime now = DateTimeHelper.GetLocalTime();
        DateTime notifyTime = now.Date.AddHours(int.Parse(hours[0]));
        if (notifyTime <= now)
        {
            notifyTime = notifyTime.AddDays(1);
        }

        Instance._notifyTimes[inNotifyId] = notifyTime;
        Debug.Log("EnergyNotification: " + inNotifyId + " at " + notifyTime);
    }
}
