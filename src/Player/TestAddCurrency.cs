/*
 * Request adding Count currency for a player; the reply returns the updated currency and any
 * changed quest progress.
 */
using System.Collections.Generic;
using Quest;

namespace Player
{
    public class RequestTestAddCurrency
    {
        public string PlayerId = string.Empty;
        public int Count;
    }

    public class ResponseTestAddCurrency
    {
        public Currency UpdateCurrency = Currency.Zero;
        public List<QuestProgress> UpdateQuestProgress = new List<QuestProgress>();
    }
}
