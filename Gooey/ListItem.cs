/*
 * Holds one list entry's display name and icon; constructors default the name to an empty string
 * and the icon to null.
 */
namespace Gooey
{
    public class ListItem
    {
        public ListItem()
        {
            Name = "";
            Icon = null;
        }

        public ListItem(string name)
        {
            Name = name;
            Icon = null;
        }

        public ListItem(string name, string icon)
        {
            Name = name;
            Icon = icon;
        }

        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
