/*
 * Declares a parameterless navigation callback and whether preset selection loads, saves or does
 * neither.
 */
using Gooey;

namespace PuddleUI2
{
    public delegate void NavigationEventHandler();
    public enum PresetSelectionMode
    {
        None = 0,
        Load,
        Save,
    }
}
