using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyreVik.UUI
{
    // The scene's canvas root: loads each panel prefab once, keeps it as a child and shows it above the others.
    public class CanvasControl : MonoBehaviour
    {
        public static CanvasControl Instance { get; private set; }

        public Action<string> OnShowPanelCallback;

        private readonly Dictionary<string, BaseUiPanel> _panelMap = new Dictionary<string, BaseUiPanel>();

        // In show order: the last active one is on top.
        private readonly List<BaseUiPanel> _panels = new List<BaseUiPanel>();

        void Awake()
        {
            Instance = this;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public T ShowPanel<T>(string inPath) where T : BaseUiPanel
        {
            T panel = LoadPanel<T>(inPath);
            Show(panel, inPath);
            return panel;
        }

        // Gets the panel of that prefab, loading it if needed, and shows or hides it.
        public T GetPanel<T>(string inPath, bool inIsActive) where T : BaseUiPanel
        {
            T panel = LoadPanel<T>(inPath);
            if (inIsActive && !panel.gameObject.activeSelf)
            {
                Show(panel, inPath);
            }
            else if (!inIsActive && panel.gameObject.activeSelf)
            {
                panel.ClosePanel();
            }
            return panel;
        }

        public T FindPanel<T>() where T : BaseUiPanel
        {
            foreach (BaseUiPanel panel in _panels)
            {
                if (panel != null && panel is T)
                {
                    return (T)panel;
                }
            }
            return null;
        }

        public void HidePanel<T>() where T : BaseUiPanel
        {
            T panel = FindPanel<T>();
            if (panel != null && panel.gameObject.activeSelf)
            {
                panel.ClosePanel();
            }
        }

        public void HideAllPanels()
        {
            foreach (BaseUiPanel panel in _panels.ToArray())
            {
                if (panel != null && panel.gameObject.activeSelf)
                {
                    panel.ClosePanel();
                }
            }
        }

        // The panel of that prefab, loaded (hidden) on first use.
        internal T LoadPanel<T>(string inPath) where T : BaseUiPanel
        {
            BaseUiPanel panel;
            if (!_panelMap.TryGetValue(inPath, out panel) || panel == null)
            {
                panel = CreatePanel<T>(inPath);
                _panelMap[inPath] = panel;
            }
            return (T)panel;
        }

        // A new hidden copy of the prefab under the canvas; its Awake runs when it is first shown.
        internal T CreatePanel<T>(string inPath) where T : BaseUiPanel
        {
            // A panel's prefab holds its component; with no prefab file the panel comes blank, its fields filled as Unity's loader does.
            T asset = Resources.Load<T>(inPath);
            GameObject prefab = asset != null ? asset.gameObject : Resources.Load<GameObject>(inPath);
            bool isPrefabActive = prefab.activeSelf;
            prefab.SetActive(false);
            GameObject panelObject = (GameObject)Instantiate(prefab, transform);
            prefab.SetActive(isPrefabActive);

            T panel = panelObject.GetComponent<T>();
            if (panel == null)
            {
                panel = panelObject.AddComponent<T>();
            }
            _panels.Add(panel);
            return panel;
        }

        internal void Show(BaseUiPanel inPanel, string inPath)
        {
            _panels.Remove(inPanel);
            _panels.Add(inPanel);
            inPanel.transform.SetAsLastSibling();

            inPanel.BeforeOpen();
            inPanel.OpenPanel();
            Resort();
            inPanel.OnTop(true);

            if (OnShowPanelCallback != null)
            {
                OnShowPanelCallback(inPath);
            }
        }

        // Gives the panel now on top OnTop(false) when the closed one was the top.
        internal void OnPanelClosed(BaseUiPanel inPanel)
        {
            int closedIndex = _panels.IndexOf(inPanel);
            for (int i = _panels.Count - 1; i >= 0; i--)
            {
                BaseUiPanel panel = _panels[i];
                if (panel == null || !panel.gameObject.activeSelf)
                {
                    continue;
                }
                if (i < closedIndex)
                {
                    panel.OnTop(false);
                }
                return;
            }
        }

        private void Resort()
        {
            _panels.RemoveAll(panel => panel == null);
            int order = 0;
            foreach (BaseUiPanel panel in _panels)
            {
                if (panel.gameObject.activeSelf)
                {
                    order = panel.AddSortOrder(order);
                }
            }
        }
    }
}
