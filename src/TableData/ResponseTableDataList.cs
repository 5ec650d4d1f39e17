/*
 * Wraps a list of TableDataList entries, starting empty, for a response.
 */
using System.Collections.Generic;

namespace TableData
{
    public class ResponseTableDataList
    {
        public List<TableDataList> DataList = new List<TableDataList>();
    }
}
