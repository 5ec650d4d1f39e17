/*
 * Quest definition table, loaded lazily through TableDataManager on first access to DataSource.
 * InitByFile instead sets it from QuestTableData.csv in a given folder, replacing any table
 * already loaded.
 */
using SyreVik;
using SyreVik.Util;
using SyreVik.Framework;
using UnityEngine;

namespace Quest {
	public class QuestTableData : BaseQuestTableData {
		private static DataTableSource<QuestTableData> _stDataSource = null;
		public static DataTableSource<QuestTableData> DataSource {
			get {
				if (_stDataSource != null)
					return _stDataSource;

				_stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<QuestTableData>("QuestTableData", GetKey);
				return _stDataSource;
			}
		}

		public static void InitByFile(string inPath) {
			using (var tableResource = new System.IO.StreamReader(inPath + "/" + "QuestTableData.csv")) {
				_stDataSource = new DataTableSource<QuestTableData>(tableResource, GetKey);
			}
		}

		public static string GetKey(QuestTableData inData) {
			// Rows are keyed by category and id, so category 2 with id 15 gives "2_15".
			return string.Format("{0}_{1}", inData.Category, inData.Id);
		}

		public static BaseQuestTableData GetData(int inCategory, int inId) {
			// Linear search that returns null when no row matches.
			return DataSource.Datas.Find(x => {
				return (x.Category == inCategory) && (x.Id == inId);
			});
		}
	}
}
