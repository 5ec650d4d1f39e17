/*
 * Keeps one EndlessAllow per chapter and creates a refreshed entry on first lookup, so
 * GetAllowData never returns null.
 */
using System.Collections.Generic;

namespace Player
{
    /// <summary>
    /// The player's endless stages, one EndlessAllow per chapter.
    /// </summary>
    public class EndlessProfile
    {
        public List<EndlessAllow> AllowDatas = new List<EndlessAllow>();

        // 沒有紀錄的章節視為今日尚未挑戰
        public EndlessAllow GetAllowData(int inChapterId)
        {
            EndlessAllow data = AllowDatas.Find(x => x.ChapterID == inChapterId);
            if (data == null)
            {
                data = new EndlessAllow() { ChapterID = inChapterId };
                data.CheckRecharge();
                AllowDatas.Add(data);
            }
            return data;
        }

        public void SetData(EndlessProfile inOther)
        {
            // Merging goes through GetAllowData, so chapters missing locally are created first,
            // and local chapters absent from inOther are kept.
            foreach (EndlessAllow other in inOther.AllowDatas)
            {
                GetAllowData(other.ChapterID).SetData(other);
            }
        }
    }
}
