namespace TableData
{
    // ResponseTableDataList 的資料項
    public class TableDataList
    {
    }
}
