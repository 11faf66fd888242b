// Stand-in for the Windows CE imaging factory, an OS component reached by COM activation on the
// device; there is no COM here. It loads image files with System.Drawing and draws them into the
// HDC it is given.
using System;
using System.Drawing;

namespace Imaging
{
    public class ImagingFactory : IImagingFactory
    {
        public uint CreateImageFromFile(string filename, out IImage image)
        {
            image = new FileImage(new Bitmap(filename));
            return 0;
        }

        private class FileImage : IImage
        {
            private const uint E_NOTIMPL = 0x80004001;
            private readonly Bitmap _bitmap;

            public FileImage(Bitmap bitmap)
            {
                _bitmap = bitmap;
            }

            public uint GetImageInfo(out ImageInfo info)
            {
                info = new ImageInfo();
                info.Width = (uint)_bitmap.Width;
                info.Height = (uint)_bitmap.Height;
                return 0;
            }

            /// <summary>
            /// dstRect holds left, top, right and bottom in X, Y, Width and Height.
            /// </summary>
            public uint Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr NULL)
            {
                using (Graphics g = Graphics.FromHdc(hdc))
                {
                    g.DrawImage(_bitmap, Rectangle.FromLTRB(dstRect.X, dstRect.Y, dstRect.Width, dstRect.Height));
                }
                return 0;
            }

            public uint GetPhysicalDimension(out Size size) { size = Size.Empty; return E_NOTIMPL; }
            public uint SetImageFlags(uint flags) { return E_NOTIMPL; }
            public uint PushIntoSink() { return E_NOTIMPL; }
            public uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage) { thumbImage = null; return E_NOTIMPL; }
        }
    }
}
