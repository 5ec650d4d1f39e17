using System.Collections.Generic;
using Item;
using Role;
using Shop;
using Summon;

namespace Player
{
    /// <summary>
    /// Everything the server sends of a player's account at login (public fields), kept up to date by the managers.
    /// </summary>
    public class AccountData
    {
        public PlayerInfo Player = new PlayerInfo();
        public List<RoleInfo> Roles = new List<RoleInfo>();
        public List<ItemData> ItemDatas = new List<ItemData>();
        public TutorialProfile Tutorial = new TutorialProfile();
        public TrialProfile ChaosShrineProfileData = new TrialProfile();
        public TrialProfile HeroicTrialProfileData = new TrialProfile();
        public EndlessProfile EndlessProfileData = new EndlessProfile();
        public PvpRankData PvpRankData = new PvpRankData();
        public PvpProfile PvpProfileData = new PvpProfile();
        public PlayerSummonProfile SummonProfiles = new PlayerSummonProfile();
        public PlayerShopInfo ShopInfo = new PlayerShopInfo();
        public List<string> IapFirstBuy = new List<string>();

        // 沒有的道具以數量 0 加入清單，呼叫者可直接修改數量
        public ItemData GetItemData(string inId)
        {
            return ItemComposeHelper.GetItemData(inId, ItemDatas);
        }

        public int GetItemCount(string inId)
        {
            ItemData data = ItemDatas.Find(x => x.Id == inId);
            return data == null ? 0 : data.Count;
        }

        public List<ItemData> GetItemDatas(EItemType inItemType)
        {
            return ItemDatas.FindAll(x => x.ItemTableData.Type == inItemType && x.Count > 0);
        }

        /// <summary>
        /// Takes in what a finished stage changed: the player's level, experience and energy, the items and the endless stages.
        /// (Currency and trials are taken by PlayerManager.)
        /// </summary>
        public void AddGameResult(Game.ResponseEndGameStage inResponse)
        {
            Player.Level = inResponse.Player.Level;
            Player.Exp = inResponse.Player.Exp;
            Player.Energy = inResponse.Player.Energy;
            Player.EnergyTime = inResponse.Player.EnergyTime;
            Player.ConvertToEnergy();

            foreach (ItemData item in inResponse.ModifiedItemList)
            {
                GetItemData(item.Id).Count = item.Count;
            }

            if (inResponse.EndlessProfile != null)
            {
                EndlessProfileData.SetData(inResponse.EndlessProfile);
            }
        }
    }
}
