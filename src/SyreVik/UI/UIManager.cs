/*
 * Loads panel prefabs from Resources by name, parents each under a root object found or created by
 * anchor name, and caches both so later calls reuse them; ShowPanel activates the panel and
 * HidePanel deactivates it through UIBasePanel.Hide.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using UnityEngine;

namespace SyreVik.UI
{
    // The older panel manager: panels by prefab name, each under a named anchor object.
    public class UIManager : GameFramework
    {
        private readonly Dictionary<string, Transform> _anchors = new Dictionary<string, Transform>();
        private readonly Dictionary<string, UIBasePanel> _panels = new Dictionary<string, UIBasePanel>();

        public Transform GetAnchor(string inAnchorName)
        {
            Transform anchor;
            // A cached anchor whose object was destroyed compares equal to null in Unity and is
            // rebuilt as a new root GameObject.
            if (!_anchors.TryGetValue(inAnchorName, out anchor) || anchor == null)
            {
                anchor = new GameObject(inAnchorName).transform;
                _anchors[inAnchorName] = anchor;
            }
            return anchor;
        }

        public UIBasePanel ShowPanel(string inPanelName, string inAnchorName)
        {
            UIBasePanel panel;
            // The same holds for panels: a destroyed panel is loaded again.
            if (!_panels.TryGetValue(inPanelName, out panel) || panel == null)
            {
                GameObject panelObject = (GameObject)Object.Instantiate(Resources.Load<GameObject>(inPanelName), GetAnchor(inAnchorName));
                panel = panelObject.GetComponent<UIBasePanel>();
                _panels[inPanelName] = panel;
            }
            panel.gameObject.SetActive(true);
            return panel;
        }

        public void HidePanel(string inPanelName)
        {
            UIBasePanel panel;
            // Names never shown do nothing.
            if (_panels.TryGetValue(inPanelName, out panel) && panel != null)
            {
                panel.Hide();
            }
        }
    }
}
