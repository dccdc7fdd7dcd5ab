/*
 * Pairs tab headers with menus: Select marks one tab selected and shows its menu, deselects and
 * hides every other tab, then reports the shown menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TabGroup : MonoBehaviour
{
    [Serializable]
    public struct Tab
    {
        public TabHeader Header;
        public MenuBase Menu;
    }

    [SerializeField] private List<Tab> tabs = new List<Tab>();

    public UnityEvent<MenuBase> onTabMenuSelected;

    public void Select(int index)
    {
        for (int i = 0; i < tabs.Count; i++)
        {
            if (i != index)
            {
                tabs[i].Header.SetSelected(false);
                tabs[i].Menu.Hide();
            }
        }

        // index must be inside the list; otherwise the loop above hides every tab and this line
        // throws.
        tabs[index].Header.SetSelected(true);
        tabs[index].Menu.Show();
        onTabMenuSelected.Invoke(tabs[index].Menu);
    }
}
