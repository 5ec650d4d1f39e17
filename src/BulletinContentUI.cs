/*
 * Fills a bulletin page with the current language's title and content, the date, and whether the
 * image is shown.
 */
using Bulletin;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 公告內容：目前語言的標題、日期、內文，以及公告圖片(有下載到才顯示)
public class BulletinContentUI : MonoBehaviour
{
    public Text TitleLabel;
    public Text DateLabel;
    public Text ContentLabel;
    public Image ContentImage;

    public void Refresh(News inData)
    {
        string currentLanguage = SyreVik.Localization.WelviraLocalization.instance.currentLanguage;
        NewsData newsData = inData.GetLocalizeNewsData(currentLanguage);

        UICommon.SetLabel(TitleLabel, newsData.Title);
        UICommon.SetLabel(DateLabel, inData.Date);
        string content = newsData.Content;
        // Content is formatted only when there are parameters, so braces stay literal otherwise.
        // When there are parameters, any brace that is not a valid placeholder makes string.Format
        // throw.
        if (inData.FormatParams.Count > 0)
        {
            content = string.Format(content, inData.FormatParams.ToArray());
        }
        UICommon.SetLabel(ContentLabel, content);

        // The image shows only for a non-empty name that is listed in BulletinManager.ImageData.
        bool hasImage = !string.IsNullOrEmpty(inData.ImageName) && BulletinManager.ImageData.Contains(inData.ImageName);
        ContentImage.gameObject.SetActive(hasImage);
    }
}
