/*
 * Shows a list of localized story pages one at a time: Refresh starts from the first key, each
 * Next click advances, and running past the last page or skipping closes the panel and fires the
 * stored callback.
 */
using System;
using System.Collections.Generic;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine.UI;

namespace SyreVik.Tutorial
{
    // 開場故事：依序顯示每一頁的文字，看完或跳過後關閉並回呼
    public class StoryPanel : BaseUiPanel
    {
        public Text StoryText;
        public List<string> StoryKeys = new List<string>();

        private int _page;
        private Action _onFinished;

        public void Refresh(Action inOnFinished)
        {
            _onFinished = inOnFinished;
            _page = 0;
            ShowPage();
        }

        void ShowPage()
        {
            // An empty StoryKeys list finishes at once, inside Refresh.
            if (_page >= StoryKeys.Count)
            {
                Finish();
                return;
            }
            StoryText.text = WelviraLocalization.Localize(StoryKeys[_page]);
        }

        public void OnNextClicked()
        {
            UISound.Button();
            _page++;
            ShowPage();
        }

        public void OnSkipClicked()
        {
            UISound.Button();
            Finish();
        }

        void Finish()
        {
            ClosePanel();
            // Cleared before the call, so a second Finish runs no callback and a Refresh made from
            // the callback keeps its new one.
            Action callback = _onFinished;
            _onFinished = null;
            if (callback != null)
            {
                callback();
            }
        }
    }
}
