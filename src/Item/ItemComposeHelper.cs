/*
 * Checks whether an inventory list holds the inputs a composable item's recipe needs, and builds
 * per-input amount rows for display. Both paths look up each input id through GetItemData, which
 * appends a zero-count ItemData to the caller's list when the id is missing, so the passed list
 * can grow. A one-input recipe compares the count with ComposeNum. A recipe with two to four
 * inputs takes one unit per input, tracked in a TempAmount list so that repeated ids draw from one
 * running total. Any other input count gives false or an empty list.
 */
using System.Linq;
using System.Collections.Generic;

namespace Item
{
	public class ItemComposeHelper 
	{
		public static bool IsComposeEnough(string inItemId, List<ItemData> inAllItems, bool inRecursive = false)
        {
			return IsComposeEnough(ItemTableData.GetTableData(inItemId), inAllItems, inRecursive);
        }

        /// <summary>
        /// check all items count;
        /// </summary>
        public static bool IsComposeEnough(ItemTableData inTableData, List<ItemData> inAllItems, bool inRecursive = false)
		{
			if(inTableData == null || inTableData.IsCompose() == false)
			{
				return false;
			}
			// The list stays null unless recursion is requested, and IsComposeEnoughtRecursive
			// treats a non-null list as recursive mode.
			List<TempAmount> tempAmounts = null;
			if(inRecursive)
			{
				tempAmounts = new List<TempAmount>();
			}
			return IsComposeEnoughtRecursive(inTableData, inAllItems, tempAmounts);
		}

		static bool IsComposeEnoughtRecursive(ItemTableData inTableData, List<ItemData> inAllItems, List<TempAmount> inRecursiveTmepAmouts)
		{
			if(inTableData == null || inTableData.IsCompose() == false)
			{
				return false;
			}

			// A null list means non-recursive mode: a fresh tally is made and any input short of
			// one unit fails at once.
			bool isRecursive = true;
			if (inRecursiveTmepAmouts == null) 
			{
				inRecursiveTmepAmouts = new List<TempAmount>();
				isRecursive = false;
			}

			switch(inTableData.InputParts.Count) 
			{
			case 1:
				var inputPart = inTableData.InputParts[0];
				var itemData = GetItemData (inputPart.Id, inAllItems);
				// The single-input case checks ComposeNum against the raw count and neither reads
				// nor changes the shared tally.
				return itemData.Count >= inputPart.ComposeNum;

			case 2:
			case 3:
			case 4:
				var isEnough = true;
				for (var i=0; i< inTableData.InputParts.Count; i++) 
				{
					var row = GetItemData (inTableData.InputParts [i].Id, inAllItems);

					// Repeated ids share one tally entry; for inputs [A, A] with A count 1, the
					// first pass takes A from 1 to 0 and the second finds 0.
					var temp = inRecursiveTmepAmouts.Find (x => x.Id == row.Id);
					if (temp == null) {
						temp = new TempAmount {
							Id = row.Id,
							Amount = row.Count,
						};
						inRecursiveTmepAmouts.Add (temp);
					}

					if (temp.Amount < 1) {
						if (isRecursive) {
							// When an input has run out, this checks whether that input can itself
							// be composed from the same list, sharing the tally so units already
							// taken stay taken. The loop keeps going after a failure, and &= keeps
							// the result false.
							isEnough &= IsComposeEnoughtRecursive (row.ItemTableData, inAllItems, inRecursiveTmepAmouts);
						} else {
							isEnough = false;
						}
					} else {
						temp.Amount--;
					}
				}
				return isEnough;

			default:
				//error
				return false;
			}
		}

        public static ItemData GetItemData(string inItemId, List<ItemData> inAllItems)
        {
            // A missing id is never reported as absent: a zero-count entry is added to inAllItems
            // and returned, so later lookups find it.
            var data = inAllItems.Find(x => x.Id == inItemId);

            if (data != null)
            {
                return data;
            }

            //failed to find item
            data = new ItemData();//Alloc
            data.Id = inItemId;
            data.Count = 0;
			inAllItems.Add (data);

            return data;
        }

        public static List<ItemComposeAmount> GetComposePartAmounts(ItemTableData inTableData, List<ItemData> inAllItems)
        {
            var ret = new List<ItemComposeAmount>();

            // One input gives a single row with the full count against ComposeNum. Two to four
            // inputs give one row per input, each requiring 1.
            switch (inTableData.InputParts.Count)
            {
                case 1:
                {
                        var item = new ItemComposeAmount();
                        var formula = inTableData.InputParts[0];
                        item.Data = GetItemData(formula.Id, inAllItems);
                        item.ComposeAmount = item.Data.Count;
                        item.RequireAmount = formula.ComposeNum;

                        ret.Add(item);
                    }
                    break;

                case 2:
                case 3:
				case 4:
					var tempAmounts = new List<TempAmount>();

					for (var i=0; i< inTableData.InputParts.Count; i++) 
					{
						var itemData = GetItemData (inTableData.InputParts [i].Id, inAllItems);

						var item = new ItemComposeAmount () {
							Data = itemData,
							ComposeAmount = itemData.Count,
							RequireAmount = 1
						};

						// The tally here counts occurrences of each id, starting at 0.
						var temp = tempAmounts.Find (x => x.Id == itemData.Id);
						if (temp == null) {
							temp = new TempAmount {
								Id = itemData.Id,
								Amount = 0
							};
							tempAmounts.Add (temp);
						}

						temp.Amount++;
						// A repeated input is zeroed once its occurrence number passes the owned
						// count; for [B, B] with B count 1, the first row shows 1 and the second
						// row, at occurrence 2, shows 0.
						if (item.ComposeAmount < temp.Amount) {
							item.ComposeAmount = 0;
						}

						ret.Add (item);
					}
                    break;

                default:
                    //Error;
                    break;
            }
            return ret;
        }
    }
}
