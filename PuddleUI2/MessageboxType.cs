/*
 * Chooses which buttons a message box offers: Ok alone, or Yes and No.
 */
using Gooey;

namespace PuddleUI2
{
    public enum MessageboxType
    {
        Ok = 0,
        YesNo,
    }
}
