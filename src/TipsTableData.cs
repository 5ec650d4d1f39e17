/*
 * Holds tip table rows keyed by TipsId. DataSource loads the table from the table manager on first
 * access, unless InitByFile has already filled it from TipsTableData.csv in the given folder. The
 * localization helpers build their lookup keys from the tip id.
 */
using SyreVik.Util;
using SyreVik.Framework;
using SyreVik.Localization;

using System.IO;

public class TipsTableData
{
	static DataTableSource<TipsTableData> _stDataSource = null;
	public static DataTableSource<TipsTableData> DataSource
	{
		get
		{
			if (_stDataSource != null)
				return _stDataSource;

			_stDataSource = GameManager.GetFramework<TableDataManager>().LoadDataTableSource<TipsTableData>("TipsTableData", GetKey);

			return _stDataSource;
		}
	}

	public static void InitByFile(string inPath)
	{
		using (StreamReader stream = new StreamReader(inPath + "/TipsTableData.csv"))
		{
			_stDataSource = new DataTableSource<TipsTableData>(stream, GetKey);
		}
	}

	public static string GetKey(TipsTableData inData)
	{
		return inData.TipsId.ToString ();
	}
	
	public static TipsTableData GetTableData(int inId)
	{
		foreach (var item in DataSource.Datas)
		{
			if (item.TipsId == inId)
				return item;
		}
		
		// An unknown id falls back to the last row. For example, with no match among ids 1 to 5,
		// the row with id 5 is returned.
		return DataSource.Datas[DataSource.Datas.Count - 1];
	}
	
	public static string GetTipLocalName(int inId)
	{
		return WelviraLocalization.Localize (string.Format("TIPS_NAME_{0}",inId));
	}
	
	public static string GetTipLocalDesc(int inId)
	{
		return WelviraLocalization.Localize (string.Format("TIPS_DESC_{0}",inId));
	}
	
	public int TipsId;
	public string TipsImage = string.Empty;
}
