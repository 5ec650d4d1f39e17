/*
 * Data shapes for bulletin news. News carries its text per language in NewsDatas, keyed by
 * language. NewsData holds either text fields or image fields. NewsDataContainer is the list of
 * cached images that BulletinManager filters by image name.
 */
using System;
using System.Collections.Generic;

namespace Bulletin
{
    [Serializable]
    public class News
    {
        public const int TypeSystem = 0;
        public const int TypeEvent = 1;

        public int Id;
        public string UId;
        public int Type;

        public string Date;


        public int ImageId;
        public string ImageName;

        /// <summary>
        /// Looks up the text for the given language key; when the key is absent it returns a new
        /// placeholder with "Empty" title and content instead of null, so callers can read its
        /// fields directly.
        /// </summary>
        public NewsData GetLocalizeNewsData(string inLocalizeLanguageKey)
        {
            NewsData data;
            if (NewsDatas.TryGetValue(inLocalizeLanguageKey, out data))
            {
                return data;
            }

            return new NewsData
            {
                Title = "Empty",
                Content = "Empty"
            };
        }

        public List<string> FormatParams = new List<string>();
        public Dictionary<string, NewsData> NewsDatas = new Dictionary<string, NewsData>();

        public static string FormDate(DateTime inDateTime)
        {
            // Four-digit year, then two-digit month and day, joined by hyphens.
            return inDateTime.ToString("yyyy-MM-dd");
        }
    }

    [Serializable]
    public class NewsData
    {
        public string ImageName = string.Empty;
        public string ImageData = string.Empty;
        public string ImageLastTime = string.Empty;

        public string Title = string.Empty;
        public string Content = string.Empty;

        /// <summary>
        /// Only Content is copied; Title and the image fields keep their current values.
        /// </summary>
        public void SetData(NewsData inData)
        {
            Content = inData.Content;
        }
    }

    public class NewsDataContainer
    {
        public List<NewsData> NewsDatas = new List<NewsData>();

        public bool Contains(string inName)
        {
            // Linear search by exact ImageName match.
            return NewsDatas.Find((x) => x.ImageName == inName) != null;
        }

        public void RemoveNoInclude(HashSet<string> inSet)
        {
            // Walks backwards so that RemoveAt does not shift entries that have not yet been
            // checked.
            for (int i = NewsDatas.Count - 1; i >= 0; --i)
            {
                if (!inSet.Contains(NewsDatas[i].ImageName))
                {
                    NewsDatas.RemoveAt(i);
                }
            }
        }
    }
}
