/*
 * Panel that lists the news held by BulletinManager and shows one item's detail. Refresh sorts the
 * shared list by Id, newest first, and gets one row per item from the grid. It wires each row's
 * click to ShowContentDetail and then shows the first item. BeforeOpen records the starting
 * positions of the list and content rects, and Refresh and ShowContentDetail move them back to
 * those positions.
 */
using System.Collections.Generic;
using Bulletin;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class BulletinPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/Bulletin/BulletinPanel";

    public BulletinListUI ItemPrefab;
    public BulletinContentUI Content;
    public GridLayoutGroup GridRoot;
    public RectTransform ListRectTransform;
    public VerticalLayoutGroup VerticalRoot;
    public RectTransform ContentRectTransform;

    public Text NoNewsText;

    Vector3 _listRectPos;
    Vector3 _contentRectPos;

    public void Refresh()
    {
        BulletinManager m = GameManager.GetFramework<BulletinManager>();
        List<News> newsList = m.News;

        // With no news, the panel hides itself, shows a message, closes the waiting panel and
        // stops here.
        if (IsNoNews(newsList))
        {
            return;
        }

        // sort reverse
        newsList.Sort((x, y) =>
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            return y.Id.CompareTo(x.Id);
        });

        List<BulletinListUI> itemUIs = GridRoot.gameObject.GetComponentsInChildren<BulletinListUI>(ItemPrefab, newsList.Count);
        // Rows are matched by index to the sorted list, and each toggle is switched off before the
        // row is filled.
        for (int i = 0; i < itemUIs.Count; ++i)
        {
            if (i >= itemUIs.Count)
                continue;

            BulletinListUI item = itemUIs[i];
            item.OnClickCallback = ShowContentDetail;
            News data = newsList[i];
            item.name = "NewsUI_" + data.Id;
            item.ListToggle.isOn = false;
            item.Refresh(data);
        }

        // Shows the newest item through the callback directly rather than through OnClicked, so
        // that row's new badge and its PlayerPrefs flag stay unchanged.
        if (itemUIs.Count > 0)
        {
            itemUIs[0].OnClickCallback(newsList[0]);
            itemUIs[0].ListToggle.isOn = true;
        }

        // Moves both areas back to their recorded positions, which resets any scrolling.
        ListRectTransform.localPosition = _listRectPos;
        ContentRectTransform.localPosition = _contentRectPos;
    }

    public void ShowContentDetail(News inData)
    {
        if (Content == null)
            return;
        Content.Refresh(inData);
        ContentRectTransform.localPosition = _contentRectPos;
    }

    public override void BeforeOpen()
    {
        base.BeforeOpen();

        // The position is recorded only when the rect is found here; if it was already assigned,
        // the stored position keeps its default of zero.
        if (ListRectTransform == null)
        {
            ListRectTransform = GridRoot.gameObject.GetComponent<RectTransform>();
            _listRectPos = ListRectTransform.localPosition;
        }

        if (ContentRectTransform == null)
        {
            ContentRectTransform = VerticalRoot.gameObject.GetComponent<RectTransform>();
            _contentRectPos = ContentRectTransform.localPosition;
        }
    }

    bool IsNoNews(List<News> inNewsList)
    {
        if (inNewsList == null || inNewsList.Count == 0)
        {
            gameObject.SetActive(false);
            MessageBox.ShowMessage(string.Empty, "BULLETIN_IS_NO_NEWS".Localize(), null);
            CanvasControl.Instance.HidePanel<WaitingPanel>();
            return true;
        }
        return false;
    }

    public override void ClosePanel()
    {
        UISound.ButtonBack();
        base.ClosePanel();
    }


}
