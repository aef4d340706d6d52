// Stand-in for the host's menus: widgets describe the window they open in a MenuContext and put
// it on a menu; a plain menu manager keeps those entries for the host.
using System;
using System.Collections.Generic;
using Puzzle.Predefine.Domains.Menu;
using Puzzle.Predefine.Enum.Menu;

namespace Puzzle.Predefine.Enum.Menu
{
    /// <summary>
    /// Menu groups; widgets pass the host's numbers by cast.
    /// </summary>
    public enum MenuGroup
    {
    }

    /// <summary>
    /// Kinds of menu entry; widgets also pass the host's numbers by cast.
    /// </summary>
    public enum MenuGroupItems
    {
        RightTitle
    }
}

namespace Puzzle.Predefine.Domains.Menu
{
    /// <summary>
    /// A menu entry and the window it opens.
    /// </summary>
    public class MenuContext
    {
        public string WindowTitle { get; set; }

        public MenuGroup Group { get; set; }

        public MenuGroupItems WidgetType { get; set; }

        public int MenuGroupItemIndex { get; set; }

        public string ControlName { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double MinHeight { get; set; }

        public double MinWidth { get; set; }

        /// <summary>The view registered for the region that the window shows.</summary>
        public Type RegionType { get; set; }

        public string MdiChildTitleRegionType { get; set; }

        public string MdiChildMaskRegionType { get; set; }

        public bool EnableMaximize { get; set; }

        public bool Topmost { get; set; }
    }
}

namespace Puzzle.Predefine.Interfaces.Menu
{
    public interface IMenuManager
    {
        void UpdateMenuItem(MenuGroup group, int index, MenuContext context);
    }

    public interface IMenuManagerFactory
    {
        string GetMainMenuName();

        IMenuManager FetchMenuManager(string menuName);
    }

    /// <summary>
    /// One menu: keeps each entry by group and index; a later update replaces the entry.
    /// </summary>
    public class MenuManager : IMenuManager
    {
        private readonly Dictionary<KeyValuePair<MenuGroup, int>, MenuContext> items = new Dictionary<KeyValuePair<MenuGroup, int>, MenuContext>();

        public IEnumerable<MenuContext> MenuItems
        {
            get { return items.Values; }
        }

        public void UpdateMenuItem(MenuGroup group, int index, MenuContext context)
        {
            items[new KeyValuePair<MenuGroup, int>(group, index)] = context;
        }
    }

    /// <summary>
    /// The host's menus by name.
    /// </summary>
    public class MenuManagerFactory : IMenuManagerFactory
    {
        private readonly string mainMenuName;
        private readonly Dictionary<string, MenuManager> menus = new Dictionary<string, MenuManager>();

        public MenuManagerFactory(string mainMenuName)
        {
            this.mainMenuName = mainMenuName;
        }

        public string GetMainMenuName()
        {
            return mainMenuName;
        }

        public IMenuManager FetchMenuManager(string menuName)
        {
            MenuManager menu;
            if (!menus.TryGetValue(menuName, out menu))
            {
                menu = new MenuManager();
                menus[menuName] = menu;
            }
            return menu;
        }
    }
}
