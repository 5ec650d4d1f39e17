// Part of the game-server stand-in: the "BulletinHandler.*" routes (the news and their images).
using System;
using System.Collections.Generic;
using System.IO;
using Bulletin;
using SimpleJson;
using SyreVik.Util;

namespace GameServer
{
    public class BulletinHandler
    {
        private readonly Server _server;

        public BulletinHandler(Server inServer)
        {
            _server = inServer;
            inServer.Routes["BulletinHandler.RequestNewsSync"] = RequestNewsSync;
            inServer.Routes["BulletinHandler.GetImageList"] = GetImageList;
            inServer.Routes["BulletinHandler.GetImageDatas"] = GetImageDatas;
        }

        // The news of GameServerData/News.csv, one News per Id with a NewsData per language.
        private List<News> GetNews()
        {
            List<News> newsList = new List<News>();
            foreach (NewsRow row in _server.Tables.GetOwn<NewsRow>("News", NewsRow.GetKey).Datas)
            {
                News news = newsList.Find(x => x.Id == row.Id);
                if (news == null)
                {
                    news = new News { Id = row.Id, UId = row.UId, Type = row.Type, Date = row.Date, ImageName = row.ImageName };
                    newsList.Add(news);
                }
                news.NewsDatas[row.Language] = new NewsData { Title = row.Title, Content = row.Content };
            }
            return newsList;
        }

        private JsonObject RequestNewsSync(JsonObject inJson)
        {
            return JsonSerializer.s_JsonSerializer.SerializeToJson(new ResponseNewsSync { NewsList = GetNews() });
        }

        // {"List": the names of the news images}
        private JsonObject GetImageList(JsonObject inJson)
        {
            JsonArray names = new JsonArray();
            foreach (News news in GetNews())
            {
                if (news.ImageName.Length > 0 && !names.Contains(news.ImageName))
                {
                    names.Add(news.ImageName);
                }
            }
            JsonObject answer = new JsonObject();
            answer["List"] = names;
            return answer;
        }

        // {"List": [names]} -> {"List": the images (GameServerData/BulletinImages/<name>.png) in base64, in the same order}
        private JsonObject GetImageDatas(JsonObject inJson)
        {
            JsonArray images = new JsonArray();
            foreach (object name in (JsonArray)inJson["List"])
            {
                images.Add(Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Server.DataPath, "BulletinImages", name + ".png"))));
            }
            JsonObject answer = new JsonObject();
            answer["List"] = images;
            return answer;
        }
    }

    /// <summary>
    /// A row of GameServerData/News.csv: one language of one news.
    /// </summary>
    public class NewsRow
    {
        public int Id;
        public string UId = string.Empty;
        public int Type;
        public string Date = string.Empty;
        public string ImageName = string.Empty;
        public string Language = string.Empty;
        public string Title = string.Empty;
        public string Content = string.Empty;

        public static string GetKey(NewsRow inRow)
        {
            return inRow.Id + "_" + inRow.Language;
        }
    }
}
