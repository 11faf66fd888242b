using System.Drawing;

namespace Gooey
{
    /// <summary>
    /// Rigid layout scheme.
    /// </summary>
    public static class Layout
    {
        /// <summary>
        /// Dock to left of screen.
        /// </summary>
        public static void DockLeft( UIElement e, int pad )
        {
            // Each method sets one axis and keeps the other. Positions are relative to Parent, not
            // the screen.
            e.Location = new Point( pad, e.Location.Y );
        }

        /// <summary>
        /// Dock to right of screen.
        /// </summary>
        public static void DockRight( UIElement e, int pad )
        {
            // Needs Parent set. Example: parent width 240, element width 30, pad 5 gives X = 205.
            e.Location = new Point( e.Parent.Size.Width - (e.Size.Width + pad), e.Location.Y );
        }

        /// <summary>
        /// Dock to top of screen.
        /// </summary>
        public static void DockTop( UIElement e, int pad )
        {
            e.Location = new Point( e.Location.X, pad );
        }

        /// <summary>
        /// Dock to bottom of screen.
        /// </summary>
        public static void DockBottom( UIElement e, int pad )
        {
            // Needs Parent set. Example: parent height 400, element height 30, pad 5 gives Y =
            // 365.
            e.Location = new Point( e.Location.X, e.Parent.Size.Height - (e.Size.Height + pad) );
        }

        /// <summary>
        /// Center the widget horizontally
        /// </summary>
        /// <param name="e"></param>
        public static void CenterHorizontal( UIElement e )
        {
            // Integer division rounds down. Example: (240 - 110) / 2 gives X = 65.
            e.Location = new Point(
                    (e.Parent.Size.Width - e.Size.Width) / 2,
                    e.Location.Y
                );
        }

        /// <summary>
        /// Center the widget vertically
        /// </summary>
        /// <param name="e"></param>
        public static void CenterVertical( UIElement e )
        {
            e.Location = new Point(
                    e.Location.X,
                    (e.Parent.Size.Height - e.Size.Height) / 2
                );
        }

    }
}
