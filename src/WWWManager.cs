/*
 * Each request runs as a coroutine. The optional before-request hooks run first, then the JSON
 * body is posted, with a PlayerId header when one is set. The answer is turned into a JsonObject
 * or a WWWError before the after-response hooks and the caller's callback run. The hooks are
 * multicast delegates that accumulate through the Register methods. The server address is cached
 * statically and shared by every instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SimpleJson;
using SyreVik.Framework;
using SyreVik.Network;
using UnityEngine;

/// <summary>
/// Posts JSON requests to the game server at ServerAddress + "/" + route and hands the answer back.
/// An answer holding "ErrorCode" is a server error: its "ErrorMessage" (or the code's name) becomes the WWWError message.
/// </summary>
public class WWWManager : GameFramework
{
    public const string ServerSettingPath = "Settings/Server";
    public const string ErrorCodeKey = "ErrorCode";
    public const string ErrorMessageKey = "ErrorMessage";

    private static string _serverAddress;

    public string PlayerId;

    private Action _beforeRequest;
    private Action _afterResponse;

    /// <summary>
    /// The server address, read from Resources/Settings/Server.txt unless set.
    /// </summary>
    public static string ServerAddress
    {
        get
        {
            if (_serverAddress == null)
            {
                TextAsset setting = Resources.Load<TextAsset>(ServerSettingPath);
                // Without the settings asset the address falls back to a local one; Trim drops a
                // trailing newline from the text file.
                _serverAddress = setting != null ? setting.text.Trim() : "http://127.0.0.1:5080";
            }
            return _serverAddress;
        }
        set { _serverAddress = value; }
    }

    public void RegisterBeforeRequest(Action inCallback)
    {
        _beforeRequest += inCallback;
    }

    public void RegisterAfterResponse(Action inCallback)
    {
        _afterResponse += inCallback;
    }

    /// <param name="inShowWaiting">Run the before-request and after-response hooks (the waiting panel) around this request.</param>
    public void Request(string inRoute, JsonObject inJson, Action<WWWError, JsonObject> inCallback, bool inShowWaiting = false)
    {
        // Returns at once, and the callback runs on a later frame when the coroutine ends, which
        // needs this component's object to stay active.
        StartCoroutine(ProcessRequest(inRoute, inJson, inCallback, inShowWaiting));
    }

    private IEnumerator ProcessRequest(string inRoute, JsonObject inJson, Action<WWWError, JsonObject> inCallback, bool inShowWaiting)
    {
        if (inShowWaiting && _beforeRequest != null)
        {
            _beforeRequest();
        }

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        if (!string.IsNullOrEmpty(PlayerId))
        {
            headers["PlayerId"] = PlayerId;
        }
        // A null payload is sent as an empty JSON object.
        byte[] body = Encoding.UTF8.GetBytes((inJson ?? new JsonObject()).ToString());
        // Trailing slashes are trimmed, so an address ending in / and the route login join with a
        // single slash between them.
        WWW www = new WWW(ServerAddress.TrimEnd('/') + "/" + inRoute, body, headers);
        yield return www;

        WWWError error = null;
        JsonObject result = null;
        if (!string.IsNullOrEmpty(www.error))
        {
            error = new WWWError(NetworkErrorCode.ERR_WWW, www.error);
        }
        else
        {
            try
            {
                // A valid JSON answer that is not an object fails this cast and lands in the catch
                // as a deserialize error.
                result = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(www.text);
            }
            catch (Exception e)
            {
                error = new WWWError(NetworkErrorCode.ERR_DESERIALIZE_JSON, e.Message);
            }

            object code;
            if (result != null && result.TryGetValue(ErrorCodeKey, out code))
            {
                object message;
                // Convert accepts whatever numeric type the parser produced; a code with no named
                // NetworkErrorCode member prints as its number when no message is given.
                int id = Convert.ToInt32(code);
                result.TryGetValue(ErrorMessageKey, out message);
                error = new WWWError(id, message != null ? message.ToString() : ((NetworkErrorCode)id).ToString());
                // The body is dropped, so a server error answer never reaches the callback as a
                // result.
                result = null;
            }
        }

        if (error != null)
        {
            Debug.Log(inRoute + " failed: " + error);
        }
        // The after-response hooks run on success and failure alike, so they stay paired with the
        // before-request hooks.
        if (inShowWaiting && _afterResponse != null)
        {
            _afterResponse();
        }
        if (inCallback != null)
        {
            inCallback(error, result);
        }
    }
}
