/*
 * Rows of the talk table, keyed by each row's Id and loaded lazily the first time DataSource is
 * read; GetTalk collects the rows that share a TalkId.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using SyreVik.Util;

namespace Tutorial
{
    // 對話表：一段對話(TalkId)由多行組成，依表中順序顯示
    public class TalkTableData
    {
        public string Id = string.Empty;
        public string TalkId = string.Empty;
        public string SpeakerKey = string.Empty;
        public string IconName = string.Empty;
        public string MessageKey = string.Empty;
        public ETutorialMessageAlign Align = ETutorialMessageAlign.Left;

        private static DataTableSource<TalkTableData> _stDataSource;
        public static DataTableSource<TalkTableData> DataSource
        {
            get
            {
                if (_stDataSource != null)
                    return _stDataSource;

                TableDataManager tableMgr = GameManager.GetFramework<TableDataManager>();
                _stDataSource = tableMgr.LoadDataTableSource<TalkTableData>("TalkTableData", GetKey);
                return _stDataSource;
            }
        }

        public static string GetKey(TalkTableData inData)
        {
            return inData.Id;
        }

        // 取得一段對話的所有行
        public static List<TalkTableData> GetTalk(string inTalkId)
        {
            // FindAll keeps table order and returns a new list, empty but not null when nothing
            // matches; for example, rows for talk t1 at positions 3 and 7 come back as [row 3, row
            // 7].
            return DataSource.Datas.FindAll(x => x.TalkId == inTalkId);
        }
    }
}
