/*
 * Holds player level rows from a table keyed by level as a string and looks them up by level.
 * DataSource loads the table lazily through TableDataManager unless InitByFile has already filled
 * it.
 */
using System.IO;
using SyreVik.Util;
using SyreVik;

namespace Player
{   
	public class PlayerTableData
	{
		private static DataTableSource<PlayerTableData> _stDataSource;
		
		public static DataTableSource<PlayerTableData> DataSource
		{
			get
			{
				if (_stDataSource != null)
					return _stDataSource;
				
				_stDataSource = SyreVik.Framework.GameManager.GetFramework<TableDataManager>()
					.LoadDataTableSource<PlayerTableData>("PlayerTableData", GetKey);
				return _stDataSource;
			}
		}
		
		public static void InitByFile(string inPath)
		{
			// Reads PlayerTableData.csv under inPath and replaces any cached source.
			using (StreamReader stream = new StreamReader(inPath + "/" + "PlayerTableData" + ".csv"))
			{
				_stDataSource = new DataTableSource<PlayerTableData>(stream, GetKey);
			}
		}
		
		public static string GetKey(PlayerTableData inData)
		{
			return inData.Level.ToString();
		}
		
		public static PlayerTableData GetTableData(int inLevel)
		{
			PlayerTableData data = null;
			// An unknown level leaves data null, so null is returned.
			DataSource.DataMaps.TryGetValue(inLevel.ToString(), out data);
			return data;
		}
		
		public int Level;
		public int MaxEnergy;
		public int NextExp;
		public int LevelUpGift;
		public int HeroMaxLevel;
	}
}
