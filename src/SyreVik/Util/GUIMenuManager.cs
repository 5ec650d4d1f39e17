/*
 * Holds debug menus in the order added and, on each IMGUI pass, draws their buttons in a row;
 * clicking one selects it, and the selected menu draws its own GUI.
 */
using System.Collections.Generic;
using SyreVik.Framework;
using UnityEngine;

namespace SyreVik.Util
{
    /// <summary>
    /// Draws a row of buttons, one per menu; the selected menu draws itself below it.
    /// </summary>
    public class GUIMenuManager : GameFramework
    {
        private const float ButtonWidth = 100f;
        private const float ButtonHeight = 40f;

        private readonly List<BaseGUIMenu> _menus = new List<BaseGUIMenu>();
        private BaseGUIMenu _selected;

        public void AddGuiMenu(BaseGUIMenu inMenu)
        {
            _menus.Add(inMenu);
        }

        private void OnGUI()
        {
            for (int i = 0; i < _menus.Count; ++i)
            {
                BaseGUIMenu menu = _menus[i];
                // Buttons sit side by side, 100 wide: the third is at x 200.
                if (GUI.Button(new Rect(i * ButtonWidth, 0, ButtonWidth, ButtonHeight), menu.Name))
                    _selected = (_selected == menu) ? null : menu;
            }

            if (_selected != null)
                _selected.OnGUI();
        }
    }
}
