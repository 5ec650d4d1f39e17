/*
 * Loads the daily quest table once, caching it in a static field, and keys each row by category
 * and id.
 */
using SyreVik.Util;
using SyreVik.Framework;

namespace Quest {
	public class DailyQuestTableData : BaseQuestTableData {
		private static DataTableSource<DailyQuestTableData> _stDataSource = null;
		public static DataTableSource<DailyQuestTableData> DataSource {
			get {
				if (_stDataSource != null)
					return _stDataSource;

				_stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<DailyQuestTableData>("DailyQuestTableData", GetKey);
				return _stDataSource;
			}
		}

		public static string GetKey(DailyQuestTableData inData) {
			// Category 1 with Id 5 gives "1_5", so ids only need to be unique within a category.
			return string.Format("{0}_{1}", inData.Category, inData.Id);
		}
	}
}
