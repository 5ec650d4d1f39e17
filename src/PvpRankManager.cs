/*
 * Keeps the PvP ranking list cached in memory and in PlayerPrefs, and replaces it only when the
 * server reports a change. The first read of RankingDatas loads the saved copy, and
 * RequestRankDataSync sends that copy's last update time. An updated reply replaces both the cache
 * and the saved copy.
 */
using SyreVik.Framework;
using Pvp;
using Player;
using UnityEngine;

/// <summary>
/// PvP排名數據
/// </summary>
public class PvpRankManager : GameFramework
{
	const string LocalRankingDatasKey = "LocalRankingDatas";
	PvpRankingDatas _rankingDatas;


	#region manage RankingDatas

	/// <summary>
	/// Never returns null: a missing key, an empty string, a parse that yields null or any
	/// exception all give a new empty PvpRankingDatas. The stored value is URL-escaped JSON, so it
	/// is unescaped before parsing.
	/// </summary>
	PvpRankingDatas LoadLocalRankingDatas()
	{
		try
		{
			var jsonString = WWW.UnEscapeURL(PlayerPrefs.GetString(LocalRankingDatasKey, string.Empty));
			if (string.IsNullOrEmpty(jsonString))
			{
				Debug.LogWarning("Local PvpRankingDatas data is null or empty.Return empty PvpRankingDatas");
				return new PvpRankingDatas();
			}

			SimpleJson.JsonObject jsonObject = (SimpleJson.JsonObject)SimpleJson.SimpleJson.DeserializeObject(jsonString);
			var value = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<PvpRankingDatas>(jsonObject);
			if (value != null)
				return value;

			Debug.LogWarning("Parse Local PvpRankingDatas failed.Return empty PvpRankingDatas.");
			return new PvpRankingDatas();
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("LoadLocalRankingDatas exception:\n" + e.ToString());
			return new PvpRankingDatas();
		}
	}

	void SaveLocalRankingDatas(PvpRankingDatas inDatas)
	{
		if (inDatas == null)
			return;

		var jsonString = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(inDatas).ToString();
		PlayerPrefs.SetString(LocalRankingDatasKey, WWW.EscapeURL(jsonString));
	}

	public PvpRankingDatas RankingDatas
	{
		get
		{
			// Loaded from PlayerPrefs once; later reads return the cached object, which only an
			// updated sync replaces.
			if (_rankingDatas != null)
				return _rankingDatas;

			_rankingDatas = LoadLocalRankingDatas();
			return _rankingDatas;
		}
	}

	#endregion

	#region Request

	public void RequestRankDataSync(System.Action<bool, ResponseRankDataSync> inCallback)
	{
		PlayerManager playerMgr = SyreVik.Framework.GameManager.GetFramework<PlayerManager>();
		PvpRankingDatas rankingDatas = RankingDatas;

		///requestData
		RequestRankDataSync request = new RequestRankDataSync()
		{
			PlayerId = playerMgr.AccountData.Player._id,
			LastUpdateDateTimeString = rankingDatas.LastUpdateTimeString
		};
		// serialize the requestData to jsonObject
		var requestJsonObject = SyreVik.Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

		SyreVik.Framework.GameManager.GetFramework<WWWManager>().Request("PvpRankHandler.RequestRankDataSync", requestJsonObject, (inServerError, inJsonResponse) =>
		{
			if (inServerError != null)
			{
				Debug.Log(inServerError.Message);
				if(inCallback != null)
				  inCallback(false, null);
				return;
			}

			// deserialize from jsonObject to responseData
			ResponseRankDataSync responseData = SyreVik.Util.JsonSerializer.s_JsonSerializer.Deserialize<ResponseRankDataSync>(inJsonResponse);

			// do the sync datas
			if (responseData.IsUpdated)
			{
				// Only an updated reply replaces the cache and the saved copy; otherwise the local
				// data and its last update time stay as they were.
				_rankingDatas = responseData.Rankings;     // update 

				SaveLocalRankingDatas(_rankingDatas);   // save
			}

			if(inCallback != null)
            inCallback(true, responseData);
		});
	}
	#endregion
}
