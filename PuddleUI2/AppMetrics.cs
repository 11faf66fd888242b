/*
 * Holds the fixed screen dimensions: 240 wide by 400 high.
 */
using Gooey;

namespace PuddleUI2
{
    public static class AppMetrics
    {
        public const int ScreenHeight = 400;
        public const int ScreenWidth = 240;
    }   
}
