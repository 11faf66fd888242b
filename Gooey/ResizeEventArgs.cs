/*
 * Event arguments that carry one Point offset.
 */
using System;
using System.Drawing;

namespace Gooey
{
    public class ResizeEventArgs : EventArgs
    {
        public Point Offset;

        public ResizeEventArgs(Point offset)
        {
            Offset = offset;
        }
    }
}
