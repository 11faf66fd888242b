/*
 * A type whose constructor accepts a file path and stores nothing.
 */
using System.Windows.Forms;

namespace Imaging
{
    public class ImageEx
    {
        public ImageEx(string file)
        {

        }
    }
}
