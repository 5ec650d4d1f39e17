/*
 * One row in the news list: it shows the localized title and type of a News and a "new" badge
 * until the row is clicked. The seen state is stored in PlayerPrefs under IS_NEW_NEWS_ followed by
 * the news UId, with the value 1, so it persists between sessions. A click marks the row as seen
 * and passes the News to OnClickCallback, which BulletinPanel sets to its detail view.
 */
using System;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class BulletinListUI : MonoBehaviour
{
    private const string IS_NEW_NEWS_ID = "IS_NEW_NEWS";
    public GameObject NewIcon;
    public Text TypeLabel;
    public Text TitleLabel;
    public Toggle ListToggle;
    public ToggleGroup ListGroup;
    public Action<Bulletin.News> OnClickCallback;

    Bulletin.News _news;
    Bulletin.NewsData _newsData;
    int _newNews;

    public void Refresh(Bulletin.News inData)
    {
        // Without an assigned group, the nearest ToggleGroup up the hierarchy is used and the
        // toggle joins it, so the rows' toggles act as one exclusive set.
        if (ListGroup == null)
        {
            ListGroup = GetComponentInParent<ToggleGroup>();
            ListToggle.group = ListGroup;
        }

        _news = inData;
        string currentLanguage = SyreVik.Localization.WelviraLocalization.instance.currentLanguage;
        _newsData = _news.GetLocalizeNewsData(currentLanguage);
        UICommon.SetLabel(TitleLabel, _newsData.Title);
        RefreshTypeLabel();

        // GetInt returns 0 for a missing key, so news that has never been clicked shows the badge.
        _newNews = PlayerPrefs.GetInt(string.Format("{0}_{1}", IS_NEW_NEWS_ID, _news.UId));
        NewIcon.SetActive(_newNews != 1);
    }

    void RefreshTypeLabel()
    {
        if (_news.Type == Bulletin.News.TypeSystem)
        {
            UICommon.SetLabel(TypeLabel, SyreVik.Localization.WelviraLocalization.Localize(Bulletin.BulletinManager.LocalizeSystemNewsKey));
        }
        else if (_news.Type == Bulletin.News.TypeEvent)
        {
            UICommon.SetLabel(TypeLabel, SyreVik.Localization.WelviraLocalization.Localize(Bulletin.BulletinManager.LocalizeEventNewsKey));
        }
        else
        {
            UICommon.SetLabel(TypeLabel, SyreVik.Localization.WelviraLocalization.Localize(Bulletin.BulletinManager.LocalizeSystemNewsKey));
        }
    }

    public void OnClicked()
    {
        UISound.Button();
        NewIcon.SetActive(false);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", IS_NEW_NEWS_ID, _news.UId), 1);

        if (OnClickCallback != null)
            OnClickCallback(_news);
    }

}
