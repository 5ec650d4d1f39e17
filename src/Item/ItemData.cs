/*
 * Pairs an item id with a count and lazily caches its table row, using an empty row when the
 * lookup finds none.
 */
using System;
using UnityEngine;

namespace Item
{
	public class ItemData
	{
		public string Id;
		public int Count;
		[NonSerialized]
		private ItemTableData _tableData;

		public ItemData()
		{

		}

		public ItemData( string inID, int inCount)
		{
			Id = inID;
			Count = inCount;
		}

		public ItemTableData ItemTableData
		{
			get
			{
				if (_tableData != null)
				{
					return _tableData;
				}
				_tableData = ItemTableData.GetTableData(Id);
				if (_tableData != null)
				{
					return _tableData;
				}
				_tableData = new ItemTableData();
				return _tableData;
			}
		}

		public void SetId(string inId)
		{
			Id = inId;
			// Use this rather than assigning Id, which leaves the cached row stale.
			_tableData = ItemTableData.GetTableData(Id);
		}
	}
}
