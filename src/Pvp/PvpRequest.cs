/*
 * Defines the request and response message pairs the client exchanges with the server for a
 * player's PvP base: querying its data, placing, buying, levelling up, seeding, collecting and
 * instantly finishing objects, and resetting the data. Each request names the player by PlayerId.
 * Where one object is targeted, the request also carries a PvpObjectDataIndex that starts as
 * PvpObjectDataIndex.Default. Responses carry back the changed objects, currency, items, rank data
 * and quest progress for the caller to apply. Every reference field starts as an empty string, an
 * empty list, Currency.Zero or a new object, so a freshly built message holds no nulls.
 */
namespace Pvp
{
    #region RequestQueryPlayerPvpData
    public class RequestQueryPlayerPvpData
    {
        public string PlayerId = string.Empty;
    }

    #region response

    public class ResponseQueryPlayerPvpData
    {
        public PlayerPvpData Data = new PlayerPvpData();
        public PvpRankData RankData = new PvpRankData();
        public System.Collections.Generic.List<Quest.QuestProgress> UpdateQuestProgress = new System.Collections.Generic.List<Quest.QuestProgress>();
    }

    #endregion
    #endregion

    #region RequestPlaceObject
    public class RequestPlaceObject
    {
        public string PlayerId = string.Empty;
        /// <summary>
        /// Carries a whole list of objects whose placement changed, so several moves go in one
        /// request; the response returns a list of the same type.
        /// </summary>
        public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();
    }

    #region response

    public class ResponsePlaceObject
    {
        public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();
    }

    #endregion
    #endregion

    #region RequestBuyObject
    public class RequestBuyObject
    {
        public string PlayerId = string.Empty;
        /// <summary>
        /// The product id is the only input besides the player. The reply returns the single new
        /// object, the updated currency and rank data rather than a list of changed objects.
        /// </summary>
        public string PvpProductId = string.Empty;
    }

    #region response

    public class ResponseBuyObject
    {
        public int RolePalceCount;
        public PvpObjectData NewObject = new PvpObjectData();
        public Currency UpdateCurrency = Currency.Zero;
        public PvpRankData RankData = new PvpRankData();
        public System.Collections.Generic.List<Quest.QuestProgress> UpdateQuestProgress = new System.Collections.Generic.List<Quest.QuestProgress>();
    }

    #endregion
    #endregion

    #region RequestLevelUpObject
    public class RequestLevelUpObject
    {
        public string PlayerId = string.Empty;
        /// <summary> set if blockobjdata is null  </summary>
        public PvpObjectDataIndex ObjectIndex = PvpObjectDataIndex.Default;
    }

    #region response

    public class ResponseLevelUpObject
    {
        /// <summary> update all index-object in the same blockSerial, 
        /// Objects locked by block will get 'empty' </summary>
        public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();
        public Currency UpdateCurrency = Currency.Zero;
        public System.Collections.Generic.List<Quest.QuestProgress> UpdateQuestProgress = new System.Collections.Generic.List<Quest.QuestProgress>();
    }

    #endregion
    #endregion

    #region RequestSeedObject
    public class RequestSeedObject
    {
        public string PlayerId = string.Empty;
        public PvpObjectDataIndex ObjectIndex = PvpObjectDataIndex.Default;
		/// <summary>
		/// The seed id travels with the target index. Unlike level-up and finish-now, the reply
		/// returns changed objects and item data but no currency.
		/// </summary>
		public string SeedId = string.Empty;
    }

    #region response

    public class ResponseSeedObject
	{
		public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();
		public System.Collections.Generic.List<Item.ItemData> UpdateItemDatas = new System.Collections.Generic.List<Item.ItemData>();
	}

    #endregion
    #endregion

    #region RequestCollectObject
    public class RequestCollectObject
    {
        public string PlayerId = string.Empty;
        /// <summary>
        /// Unlike the single-object requests, collection takes a list of indices, so several
        /// objects are collected in one round trip.
        /// </summary>
        public System.Collections.Generic.List<PvpObjectDataIndex> ObjectIndexs = new System.Collections.Generic.List<PvpObjectDataIndex>();
    }

    #region response

    public class ResponseCollectObject
    {
        public bool InAttacked;

        /// <summary> update all index-object in the same blockSerial, 
        /// Objects locked by block will get 'empty' </summary>
        public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();

        public Currency UpdateCurrency = Currency.Zero;
        public System.Collections.Generic.List<Item.ItemData> UpdateItemDatas = new System.Collections.Generic.List<Item.ItemData>();

        /// <summary>
        /// CollectCurrency and CollectItemDatas form a pair separate from UpdateCurrency and
        /// UpdateItemDatas, so one collection reply can report two currency values and two item
        /// lists.
        /// </summary>
        public Currency CollectCurrency = Currency.Zero;
        public System.Collections.Generic.List<Item.ItemData> CollectItemDatas = new System.Collections.Generic.List<Item.ItemData>();

        public System.Collections.Generic.List<Quest.QuestProgress> UpdateQuestProgress = new System.Collections.Generic.List<Quest.QuestProgress>();
    }

    #endregion
    #endregion

    #region RequestFinishNowObject
    public class RequestFinishNowObject
    {
        public string PlayerId = string.Empty;
        public PvpObjectDataIndex ObjectIndex = PvpObjectDataIndex.Default;
    }

    #region response

    public class ResponseFinishNowObject
    {
        public System.Collections.Generic.List<PvpObjectData> UpdateDatas = new System.Collections.Generic.List<PvpObjectData>();
        public Currency UpdateCurrency = Currency.Zero;
        public System.Collections.Generic.List<Quest.QuestProgress> UpdateQuestProgress = new System.Collections.Generic.List<Quest.QuestProgress>();
    }

    #endregion
    #endregion

    #region RequestResetPlayerPvpData
    public class RequestResetPlayerPvpData
    {
        public string PlayerId = string.Empty;
    }

    #region response

    public class ResponseResetPlayerPvpData
    {
        /// <summary>
        /// Reset returns the whole PlayerPvpData, the same type the query returns, so a caller can
        /// replace its copy outright.
        /// </summary>
        public PlayerPvpData Data = new PlayerPvpData();
    }

    #endregion
    #endregion
}
