/*
 * Ranking panel that shows the player's own rank info above a paged list of ranking rows. Refresh
 * disables the friend and guild buttons and resets the scroll. It then refreshes the player info,
 * builds one row per entry of PvpRankManager's rankings under the list container, works out the
 * page count and shows the current page. Paging hides every row and shows only the slice for the
 * chosen page, twenty rows per page. BeforeOpen captures the list's starting position, which
 * BindPage restores on each page change.
 */
using System;
using System.Collections.Generic;
using SyreVik.UUI;
using SyreVik.Framework;
using UnityEngine.UI;
using UnityEngine;
using SyreVik;
using Player;

public class PvpRankPanel : BaseUiPanel {
    
    public static string Name = "UIPrefabs/Pvp/PvpRankPanel";

    public PvpRankListUI RankListUiPrefab;
    public PvpPlayerInfoUI PlayerRankInfo;
    public List<PvpRankData> PvpRankList = new List<PvpRankData>();
    public LayoutGroup ListContainer;
    public RectTransform RankingRectTransform;
    public ScrollRect RankingScrollRect;
    public Button FriendRecordButton;
    public Button GuildRecordButton;
    public Text PageText;

    private Vector3 _rankingPos;
    /// <summary>
    /// Number of rows shown on each page.
    /// </summary>
    private const int _pageItemCount = 20;
    private int _pageCount;
    private int _itemCount;
    /// <summary>
    /// One-based page number; it is kept across refreshes and pulled back to the last page when the
    /// list shrinks.
    /// </summary>
    private int _pageIndex = 1;
    private List<PvpRankListUI> _rankListUi;

    public void Refresh()
    {
        FriendRecordButton.interactable = false;
        GuildRecordButton.interactable = false;
        RankingScrollRect.horizontalNormalizedPosition = 0;
        RefreshPlayerInfo();
        RefreshListUi();
        RefreshPage();
    }

    private void RefreshPlayerInfo()
    {
        var rank = GameManager.GetFramework<PlayerManager>();
        var data = rank.AccountData.PvpRankData;
        PlayerRankInfo.Refresh(data);
    }

    private void RefreshListUi()
    {
        PvpRankManager rankingDatabase = GameManager.GetFramework<PvpRankManager>();

        List<PvpRankData> rankDatas = rankingDatabase.RankingDatas.Rankings;

        _rankListUi = ListContainer.gameObject.GetComponentsInChildren(RankListUiPrefab, rankDatas.Count);
        for (int i = 0; i < _rankListUi.Count; i++)
        {
            if (i >= _rankListUi.Count) continue;
            PvpRankData data = rankDatas[i];
            PvpRankTableData tableData = PvpRankTableData.GetId(data.Score);
            PvpRankListUI rankListUi = _rankListUi[i];
            // Every row starts hidden; BindPage decides which rows become visible.
            rankListUi.gameObject.SetActive(false);
            // Passes the list position plus one as the ranking, so the first entry is rank 1.
            rankListUi.Refresh(tableData, data, i + 1);
        }
        if (_rankListUi.Count > 100)
        {
            _rankListUi.Remove(_rankListUi[100]);
        }
    }

    private void BindPage(int index)
    {
        if (_rankListUi == null || _itemCount <= 0)
            return;

        // Page 0 passes this check; only negative pages and pages past the last one are rejected.
        if (index < 0 || index > _pageCount)
            return;

        RankingRectTransform.localPosition = _rankingPos;

        foreach (PvpRankListUI item in _rankListUi)
        {
            item.gameObject.SetActive(false);
        }

        //只有一页
        if (_pageCount == 1)
        {
            for (int i = 0; i < _rankListUi.Count; i++)
            {
                _rankListUi[i].gameObject.SetActive(true);
            }
        }
        //多页的情况
        else if (_pageCount > 1)
        {
            // The last page may be short, so each index is checked against the row count; with 45
            // rows, page 3 starts at 40 and shows rows 40 to 44.
            if (index == _pageCount)
            {
                int curIndex = _pageItemCount * (index - 1);
                for (int i = 0; i < _pageItemCount; i++)
                {
                    if (curIndex < _rankListUi.Count)
                        _rankListUi[curIndex].gameObject.SetActive(true);
                    curIndex++;
                }
            }
            else
            {
                // Earlier pages are always full, so the rows are shown without a bounds check;
                // page 2 shows rows 20 to 39.
                for (int i = 0; i < _pageItemCount; i++)
                {
                    _rankListUi[i + _pageItemCount * (index - 1)].gameObject.SetActive(true);
                }
            }
        }
    }

    private void RefreshPage()
    {
        _itemCount = _rankListUi.Count;
        // Rounds up: 45 rows give 3 pages, 40 give 2, and 0 give 0.
        _pageCount = _itemCount % _pageItemCount == 0 ? _itemCount / _pageItemCount : (_itemCount / _pageItemCount) + 1;
        // With no rows the page index is left as it is and BindPage returns early, so the label
        // reads something like "1/0".
        if (_pageCount > 0 && _pageIndex > _pageCount)
            _pageIndex = _pageCount;

        BindPage(_pageIndex);

        PageText.text = string.Format("{0}/{1}", _pageIndex, _pageCount);
    }

    public void OnNextPageClicked()
    {
        if (_pageCount <= 0) return;
        if (_pageIndex >= _pageCount) return;
        _pageIndex++;
        if (_pageIndex >= _pageCount)
        {
            _pageIndex = _pageCount;
        }

        BindPage(_pageIndex);

        PageText.text = string.Format("{0}/{1}", _pageIndex, _pageCount);
    }

    public void OnPrePageClicked()
    {
        if (_pageCount <= 0) return;
        if (_pageIndex <= 1) return;
        _pageIndex--;
        if (_pageIndex < 1)
        {
            _pageIndex = 1;
        }

        BindPage(_pageIndex);

        PageText.text = string.Format("{0}/{1}", _pageIndex, _pageCount);
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }

    public override void BeforeOpen()
    {
        base.BeforeOpen();

        // The container's transform and starting position are read only when no transform was
        // assigned, before any paging moves the list.
        if (RankingRectTransform == null)
        {
            RankingRectTransform = ListContainer.gameObject.GetComponent<RectTransform>();
            _rankingPos = RankingRectTransform.localPosition;
        }
    }
}
