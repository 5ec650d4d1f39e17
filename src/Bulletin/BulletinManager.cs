/*
 * Fetches the news list from the server and keeps a cache of news images, checked against the
 * server's current image list. RequestNewsSync replaces the shared static news list when it
 * succeeds. ProcessNewsPanel first loads the cached image container from a JSON file if one
 * exists. It then asks the server for the current image names, drops cached entries that are no
 * longer listed, and requests data only for names not yet cached, appending the results. The two
 * requests are chained through callbacks, and the caller's callback runs once, either at the step
 * that fails or after the last step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyreVik;
using SyreVik.Framework;
using SyreVik.UUI;
using SyreVik.Util;
using SimpleJson;
using UnityEngine;
using Random = System.Random;

namespace Bulletin
{
    public class BulletinManager : GameFramework
    {
        public const string LocalizeSystemNewsKey = "NEWS_TYPE_SYSTEM";
        public const string LocalizeEventNewsKey = "NEWS_TYPE_EVENT";

        /// <summary>
        /// Static, so every BulletinManager instance reads and replaces the same list through the
        /// News property.
        /// </summary>
        static List<News> _news = new List<News>();
        static NewsDataContainer _newsImageData = new NewsDataContainer();

        public static string FileName
        {
            // The cached image container that ProcessNewsPanel reads at its start.
            get { return Path.Combine(Application.persistentDataPath, "PostData.txt"); }
        }

        public static NewsDataContainer ImageData
        {
            get { return _newsImageData; }
        }

        public List<News> News
        {
            get { return _news; }
        }

        public void RequestNewsSync(Action<WWWError> inCallback)
        {
            // On error the previous list is kept and the error is passed to the callback; on
            // success the list is replaced as a whole by the deserialized one and the callback
            // gets null.
            GameManager.GetFramework<WWWManager>().Request("BulletinHandler.RequestNewsSync", new JsonObject(), (WWWError inError, JsonObject inJsonResponse) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    if (inCallback != null)
                        inCallback(inError);
                    return;
                }

                ResponseNewsSync response = JsonSerializer.s_JsonSerializer.Deserialize<ResponseNewsSync>(inJsonResponse);
                _news = response.NewsList;
                if (inCallback != null)
                    inCallback(null);
            }, true);
        }

        public void ProcessNewsPanel(Action inCallback)
        {
            // If the file is missing or fails to parse, the container already in memory (empty at
            // first) is kept; a parse failure is logged rather than thrown, so the server steps
            // still run.
            FileInfo fileInfo = new FileInfo(FileName);
            if (fileInfo.Exists)
            {
                try
                {
                    using (StreamReader sr = new StreamReader(FileName))
                    {
                        JsonObject json = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(sr.ReadToEnd());
                        _newsImageData = JsonSerializer.s_JsonSerializer.Deserialize<NewsDataContainer>(json);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.Message + e.StackTrace);
                }
            }

            GameManager.GetFramework<WWWManager>().Request("BulletinHandler.GetImageList", new JsonObject(), (WWWError inError, JsonObject inResult) =>
            {
                if (inError != null)
                {
                    Debug.Log(inError.Message);
                    inCallback();
                    return;
                }

                JsonArray imageList = inResult["List"] as JsonArray;
                HashSet<string> imageNames = new HashSet<string>();
                JsonArray queryArray = new JsonArray();
                // Every listed name is recorded so that RemoveNoInclude keeps only those, and only
                // uncached names are queried; with cache {a,b} and server list [b,c], a is removed
                // and only c is requested.
                foreach (string imageName in imageList)
                {
                    imageNames.Add(imageName);
                    if (!_newsImageData.Contains(imageName))
                        queryArray.Add(imageName);
                }
                _newsImageData.RemoveNoInclude(imageNames);

                JsonObject query = new JsonObject();
                query["List"] = queryArray;
                // This request is sent even when queryArray is empty.
                GameManager.GetFramework<WWWManager>().Request("BulletinHandler.GetImageDatas", query, (WWWError inImageError, JsonObject inImagesResult) =>
                {
                    if (inImageError != null)
                    {
                        Debug.Log(inImageError.Message);
                        inCallback();
                        return;
                    }

                    JsonArray images = inImagesResult["List"] as JsonArray;
                    if (images != null)
                    {
                        // Returned items are paired with requested names by position, and the loop
                        // stops at the shorter array, so any surplus items or names are ignored;
                        // ImageLastTime records the local time of the download.
                        for (int i = 0; i < images.Count && i < queryArray.Count; ++i)
                        {
                            NewsData data = new NewsData
                            {
                                ImageName = queryArray[i].ToString(),
                                ImageData = images[i].ToString(),
                                ImageLastTime = DateTimeHelper.GetLocalTime().ToString()
                            };
                            _newsImageData.NewsDatas.Add(data);
                        }
                    }
                    // Reached also when the response has no List array, in which case nothing is
                    // added.
                    inCallback();
                }, true);
            }, true);
        }
    }

    public class ResponseNewsSync
    {
        public List<News> NewsList = new List<News>();
    }
}
