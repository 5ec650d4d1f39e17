/*
 * Holds one stage row and loads all stage rows once from the "StageTableData" table, keyed by the
 * numeric ID written as a string. Static helpers look up a stage by ID, list the stages of one
 * chapter, and list the adventure chapters in table order. The instance unlock checks compare a
 * given id against this stage's UnlockChapter and UnlockStage.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

namespace Stage
{
    public class StageTableData
    {
        public int ID;
        public int ChapterID;
        public string StageName = string.Empty;
        public string StageDescription = string.Empty;
        public string StageType = string.Empty;
        public string Style = string.Empty;
        public int Energy;
        public int FinishEnergy;
        public float DigCostRate = 1f;
        public bool Scrolling;
        public float ScrollSpeed;
        public bool IsEndless;
        public bool Tutorial;
        public string Underground = string.Empty;
        public string Torch = string.Empty;
        public string SkyBackground = string.Empty;
        // 通過本關後開放的章節與關卡
        public int UnlockChapter;
        public int UnlockStage;

        private static DataTableSource<StageTableData> _stDataSource;
        public static DataTableSource<StageTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                _stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<StageTableData>("StageTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(StageTableData inData)
        {
            // Keys are the decimal form of ID, so stage 101 is looked up as "101", and a padded
            // string such as "0101" finds nothing.
            return inData.ID.ToString();
        }

        public static StageTableData GetTableData(string inId)
        {
            StageTableData data = null;
            DataSource.DataMaps.TryGetValue(inId, out data);
            return data;
        }

        public static List<StageTableData> GetChapterTableData(string inChapterId)
        {
            // Chapter numbers are compared as strings, so inChapterId must be written the way
            // ToString writes ChapterID, for example "2" and not "02".
            return DataSource.Datas.FindAll(x => x.ChapterID.ToString() == inChapterId);
        }

        // 章節 0 是試煉（混沌神殿、英雄試煉）的關卡，不屬於冒險章節
        public static List<string> GetAllChapters()
        {
            List<string> chapters = new List<string>();
            foreach (StageTableData data in DataSource.Datas)
            {
                string chapter = data.ChapterID.ToString();
                // Keeps only positive chapter ids, each once, in the order they first appear in
                // the table. Contains scans the list again for every row.
                if (data.ChapterID > 0 && !chapters.Contains(chapter))
                {
                    chapters.Add(chapter);
                }
            }
            return chapters;
        }

        public bool IsTutorial
        {
            get { return Tutorial; }
        }

        // 以下兩者以「最後通過的關卡」呼叫
        public bool IsChapterUnlocked(int inChapterId)
        {
            // The test is inclusive: with UnlockChapter 3, chapters 1 to 3 count as unlocked and
            // chapter 4 does not.
            return inChapterId <= UnlockChapter;
        }

        public bool IsStageUnlocked(int inStageId)
        {
            return inStageId <= UnlockStage;
        }
    }
}
