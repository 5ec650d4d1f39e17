/*
 * Tallies what the player picks up during one stage. StartGame zeroes every tally, and OnItemGet
 * sorts each nugget by its item type: HP, SP and Coin are not tallied here, boxes and keys raise
 * their counters, and any other type is merged by id into PickUpList. PickUpCurrencyReset later
 * overwrites the element counts in PickUpList with values from a Currency.
 */
using System.Collections.Generic;
using Item;
using SyreVik.Framework;

namespace Drop
{
    // 記錄本關撿到的掉落物
    public class DropManager : GameFramework
    {
        public List<ItemData> PickUpList = new List<ItemData>();
        public int BronzeBoxCount;
        public int SliverBoxCount;
        public int GoldBoxCount;
        public int KeyCount { get; set; }

        // 開始關卡，清空上一關的掉落
        public void StartGame(StageBlockData inStageBlockData)
        {
            PickUpList.Clear();
            BronzeBoxCount = 0;
            SliverBoxCount = 0;
            GoldBoxCount = 0;
            KeyCount = 0;
        }

        // 撿到掉落物
        public void OnItemGet(Nugget inNugget)
        {
            var tableData = inNugget.ItemTableData;
            var count = inNugget.ItemCount;
            switch (tableData.Type)
            {
            case EItemType.HP:
            case EItemType.SP:
            case EItemType.Coin:
                // 即時生效或算入關卡貨幣
                return;
            case EItemType.GoldBox:
                GoldBoxCount += count;
                return;
            case EItemType.SliverBox:
                SliverBoxCount += count;
                return;
            case EItemType.BronzeBox:
                BronzeBoxCount += count;
                return;
            case EItemType.Key:
                KeyCount += count;
                return;
            }

            // Types not matched above reach this point. A repeated id adds to its existing entry,
            // so PickUpList holds one entry per id: picking up 2 and then 3 of one id gives a
            // single entry of 5.
            var item = PickUpList.Find(x => x.Id == tableData.Id);
            if (item == null)
            {
                PickUpList.Add(new ItemData(tableData.Id, count));
            }
            else
            {
                item.Count += count;
            }
        }

        // 以關卡貨幣(加成後)重設撿到的元素數量
        public void PickUpCurrencyReset(Currency inCurrency)
        {
            var values = inCurrency.ToElementArray();
            // The code pairs values with ElementItemIds by index, so the i-th id takes values[i].
            // Ids never picked up are not added to the list.
            for (int i = 0; i < ItemTableData.ElementItemIds.Count; i++)
            {
                var id = ItemTableData.ElementItemIds[i];
                var item = PickUpList.Find(x => x.Id == id);
                if (item != null)
                {
                    item.Count = values[i];
                }
            }
        }
    }
}
