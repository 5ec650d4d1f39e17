/*
 * Sends a present key to the server for exchange and reports the outcome through an optional
 * callback. On error it calls back with false and shows the localized error message; on success it
 * shows a localized success message and then calls back with true and the response.
 */
using System;
using UnityEngine;
using SyreVik;
using SyreVik.Util;
using SyreVik.Localization;
using SyreVik.UUI;
using PresentSystem;
using SimpleJson;
using Item;

public class PresentManager : SyreVik.Framework.GameFramework
{
	public void RequestPresentExchange(string inKey,Action<bool,ResponsePresentExchange>inCallback)
	{
		Player.PlayerManager playerManager = SyreVik.Framework.GameManager.GetFramework<Player.PlayerManager>();
		RequestPresentExchange requestData = new RequestPresentExchange()
		{
			PlayerId = playerManager.PlayerInfo._id,
			Key = inKey,
		};
		
		JsonObject requestJson = JsonSerializer.s_JsonSerializer.SerializeToJson (requestData);
		
		Debug.Log ("PresentHandler.RequestPresentExchange");
		SyreVik.Framework.GameManager.GetFramework<WWWManager> ().Request ("PresentHandler.RequestPresentExchange", requestJson, 
		                                                           (WWWError inError, JsonObject inResponseDoc) => 
		{
			if (inError != null) {
				if(inCallback != null)
				{
					inCallback.Invoke(false,null);
				}
				// The message box is shown after the callback on error, but before it on success.
				MessageBox.ShowMessage (string.Empty,WelviraLocalization.Localize( inError.Message ),null);

				return;
			}

			ResponsePresentExchange responseData = JsonSerializer.s_JsonSerializer.Deserialize<ResponsePresentExchange> (inResponseDoc);

			MessageBox.ShowMessage (string.Empty,WelviraLocalization.Localize( "PRESENT_EXCHANGE_SUCCESS" ),null);

			if(inCallback != null)
			{
				inCallback.Invoke(true,responseData);
			}
		}, true);
	}
}
