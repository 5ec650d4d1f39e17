/*
 * CheckLocked labels and wires the map's chapter buttons from the chapter list. A click goes
 * through OnSelect, which checks the unlock state again before opening the stage list for that
 * chapter.
 */
using System.Collections.Generic;
using Player;
using Stage;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

// 冒險章節選擇：每章一個按鈕，未解鎖的章節不能進入；選擇章節後開啟關卡列表(StageInfoPanel)
public class StageSelectPanel : BaseUiPanel
{
    public const string Name = "UIPrefabs/StageSelectPanel";

    public MapNodeControl MapNode;
    public Button ChapterButtonPrefab;

    void Awake()
    {
        // The template button is hidden so that it never shows up as a chapter of its own.
        ChapterButtonPrefab.gameObject.SetActive(false);
    }

    public void CheckLocked()
    {
        PlayerManager playerManager = GameManager.GetFramework<PlayerManager>();
        List<string> chapters = StageTableData.GetAllChapters();
        List<Button> buttons = MapNode.gameObject.GetComponentsInChildren<Button>(ChapterButtonPrefab, chapters.Count);
        for (int i = 0; i < buttons.Count; i++)
        {
            // Buttons and chapters are paired by index, so the call above must return no more
            // buttons than there are chapters.
            string chapterId = chapters[i];
            Button button = buttons[i];
            button.name = "Chapter_" + chapterId;
            button.interactable = playerManager.IsChapterUnlocked(chapterId);
            // Chapter captions come from localization keys such as "CHAPTER_2".
            button.GetComponentInChildren<Text>().text = WelviraLocalization.Localize("CHAPTER_" + chapterId);
            // Clearing the listeners first stops repeated CheckLocked calls from stacking handlers
            // on the same button.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => OnSelect(chapterId));
        }
    }

    public void OnSelect(string inChapterId)
    {
        // The check runs again here because OnSelect is public, and the unlock state may have
        // changed since CheckLocked ran.
        if (!GameManager.GetFramework<PlayerManager>().IsChapterUnlocked(inChapterId))
        {
            Debug.Log("Chapter " + inChapterId + " is locked.");
            return;
        }

        UISound.Button();
        StageInfoPanel panel = CanvasControl.Instance.ShowPanel<StageInfoPanel>(StageInfoPanel.Name);
        panel.Refresh(inChapterId);
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }
}
