/*
 * A UI container whose default size is 240 by 320.
 */
using System.Drawing;

namespace Gooey
{
    public class Canvas: UIContainer
    {
        public Canvas() : base()
        {
            Size = new Size(240, 320);
        }
    }
}
