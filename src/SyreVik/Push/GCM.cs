/*
 * Registers the device for push notifications and reports the resulting ID to a server. On
 * Android, Awake registers with GCM using the configured sender ID. A coroutine then polls every
 * half second until a registration ID appears, posts it with OS, app name and system language, and
 * stores it in PlayerPrefs if the response has no error. RequestSavePlayerId can link a player
 * only after ServerPushID is filled. Calls made before then log a warning and send nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SyreVik;
using SyreVik.CrossPromotion;
using SyreVik.Framework;
using SyreVik.Push;
using SyreVik.Util;
using SimpleJson;
using UnityEngine;

namespace SyreVik.Push
{
    public class ServerPushManager : GameFramework
    {
        public string ServerPushID = string.Empty;

        /// <summary>
        /// PlayerPrefs key written with the push ID after an error-free save response. This class
        /// writes it but does not read it.
        /// </summary>
        static string SERVER_PUSH_ID_KEY = "push_id";

        void Awake()
        {
            gameObject.name = "GCMReceiver";

            // register for push notifications
            if (Application.platform == RuntimePlatform.Android)
                InitAndoird();
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
                InitIOS();
        }

        void InitIOS()
        {
        }

        IEnumerator ProcessIOS(byte[] inToken)
        {                
            yield return new WaitForSeconds(0.5f);

            {
                byte[] token = new byte[0];
                if (token == null)
                    yield break;

                ServerPushID = Convert.ToBase64String(token);

                RequestSavePushInfo request = new RequestSavePushInfo();
                request.PushInfo._id = ServerPushID;
                request.PushInfo.OS = "ios";
                request.PushInfo.App = CrossPromotionSettings.AppName;
                request.PushInfo.Language = Application.systemLanguage.ToString();

                JsonObject jsonRequest = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

                GameManager.GetFramework<WWWManager>().Request("PushHandler.RequestSavePushInfo", jsonRequest, delegate(WWWError inError, JsonObject inJsonResponse)
                {
                    if (inError == null)
                    {
                        PlayerPrefs.SetString(SERVER_PUSH_ID_KEY, ServerPushID);
                    }
                }, true);
            }
        }

        void InitAndoird()
        {
            try
            {
                // If Register throws, the exception is logged and the polling coroutine is never
                // started, so ServerPushID stays empty.
                GCM.Register(new string[] { CrossPromotionSettings.AndroidServerPushId });
                StartCoroutine(ProcessAndroidID());
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message + e.StackTrace);
            }
        }

        IEnumerator ProcessAndroidID()
        {
            // The loop ends only after a non-empty ID has been sent. Until GCM returns one, it
            // keeps polling every 0.5 seconds for as long as this object lives.
            while (true)
            {
                yield return new WaitForSeconds(0.5f);

                {
                    // ServerPushID is overwritten on every poll, so it can read as empty between
                    // polls. During that time RequestSavePlayerId returns early.
                    ServerPushID = GCM.GetRegistrationId();

                    if (string.IsNullOrEmpty(ServerPushID))
                        continue;

                    RequestSavePushInfo request = new RequestSavePushInfo();
                    request.PushInfo._id = ServerPushID;
                    request.PushInfo.OS = "android";
                    request.PushInfo.App = CrossPromotionSettings.AppName;
                    request.PushInfo.Language = Application.systemLanguage.ToString();

                    JsonObject jsonRequest = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

                    GameManager.GetFramework<WWWManager>().Request("PushHandler.RequestSavePushInfo", jsonRequest, delegate(WWWError inError, JsonObject inJsonResponse)
                    {
                        if (inError == null)
                        {
                            // The callback reads ServerPushID when the response arrives. The loop
                            // has already exited, so the value sent and the value saved are the
                            // same.
                            PlayerPrefs.SetString(SERVER_PUSH_ID_KEY, ServerPushID);
                        }
                    }, true);

                    break;
                }
            }
        }

        /// <summary>
        /// Requires ServerPushID to be set, which on Android happens in ProcessAndroidID. The
        /// response callback logs without inspecting inError.
        /// </summary>
        public void RequestSavePlayerId(string inPlayerId)
        {
            if (string.IsNullOrEmpty(ServerPushID))
            {
                Debug.LogWarning("ServerPushManager RequestSavePlayerId failed! ServerPushId is empty.");
                return;
            }

            RequestSavePlayerId request = new RequestSavePlayerId();
            request.PushId = ServerPushID;
            request.PlayerId = inPlayerId;

            JsonObject jsonRequest = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

            GameManager.GetFramework<WWWManager>().Request("PushHandler.RequestSavePlayerId", jsonRequest, delegate(WWWError inError, JsonObject inJsonResponse)
            {
                Debug.Log("ServerPushManager RequestSavePlayerId success");
            }, true);
        }

        /// <summary>
        /// Sends the same payload shape as RequestSavePlayerId to the test handler without checking
        /// whether ServerPushID is empty.
        /// </summary>
        public void RequestTest(string inPlayerId)
        {
            RequestSavePlayerId request = new RequestSavePlayerId();
            request.PushId = ServerPushID;
            request.PlayerId = inPlayerId;

            JsonObject jsonRequest = Util.JsonSerializer.s_JsonSerializer.SerializeToJson(request);

            GameManager.GetFramework<WWWManager>().Request("PushHandler.RequestTest", jsonRequest, delegate(WWWError inError, JsonObject inJsonResponse)
            {
                Debug.Log("Request Test Push success");
            }, true);
        }
    }

    /// <summary>
    /// Payload serialized for PushHandler.RequestSavePushInfo.
    /// </summary>
    public class RequestSavePushInfo
    {
        public PlayerServerPushInfo PushInfo = new PlayerServerPushInfo();
    }

    /// <summary>
    /// Payload serialized for both PushHandler.RequestSavePlayerId and PushHandler.RequestTest.
    /// </summary>
    public class RequestSavePlayerId
    {
        public string PushId = string.Empty;
        public string PlayerId = string.Empty;
    }

}
