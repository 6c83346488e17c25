using System.Collections.Generic;

namespace GUIAndroid.Screens
{
    /// <summary>
    /// One entry of the drawer menu: its id, title and icon, and the entries shown under it.
    /// </summary>
    public class IconMenuItem
    {
        public Dictionary<MenuItemId, IconMenuItem> subItems = new Dictionary<MenuItemId, IconMenuItem>();

        public IconMenuItem(MenuItemId id, string title, int imageResourceId)
        {
            Id = id;
            Title = title;
            ImageResourceId = imageResourceId;
        }

        public MenuItemId Id { get; private set; }

        public string Title { get; private set; }

        public int ImageResourceId { get; private set; }
    }
}
