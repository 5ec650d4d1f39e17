using System.Collections.Generic;
using Item;

/// <summary>
/// BlockInfoData類別
/// 原本是字串轉換來的Block資料，這裡改為能像BlockData直接包含Id與預設物品資料
/// 此類別可以被 產個新關新沒的原產生方法 與 BossSection產生方法共用
/// </summary>
public class BlockInfoData
{
	/// <summary>
	/// Block在關卡上的位置
	/// </summary>
	public string Locate = string.Empty;
	/// <summary>
	/// Block的ID
	/// </summary>
	public string BlockID = string.Empty;
	/// <summary>
	/// 物品類別
	/// </summary>
	public int CategoryId;
	/// <summary>
	/// 掉落物
	/// </summary>
	public List<ItemData> DropList = new List<ItemData>();
	/// <summary>
	/// 用來判斷是否為BossBox用
	/// </summary>
	public bool IsBossBox;

	private BlockTableData _tableData ;
	
	public BlockTableData TableData {
		// Looked up once and then cached. BlockID must parse as an int or int.Parse throws. A null
		// result is looked up again on the next access.
		get { return _tableData ?? ( _tableData = BlockTableData.GetTableData(int.Parse(this.BlockID))); }
	}

	public EBlockCategory Category
	{
		// The category is stored as a raw int, so any value casts, even one with no matching enum
		// member.
		get	{ return (EBlockCategory)CategoryId; }
		set	{ CategoryId = (int)value;}
	}
}
