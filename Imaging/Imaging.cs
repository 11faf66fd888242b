/*
 * Declares managed mirrors of the Windows imaging COM interfaces and structures used to load and
 * draw images. IImage and IBitmapImage are imported by GUID as IUnknown-based interfaces, so their
 * members are matched to the native vtable by position. ImageInfo and BitmapData use sequential
 * layout, so they marshal field by field to their native counterparts.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace Imaging
{
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageInfo
    {
        public uint GuidPart1;
        public uint GuidPart2;
        public uint GuidPart3;
        public uint GuidPart4;
        public PixelFormatID pixelFormat;
        public uint Width;
        public uint Height;
        public uint TileWidth;
        public uint TileHeight;
        public double Xdpi;
        public double Ydpi;
        public uint Flags;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BitmapData
    {
        public uint Width;
        public uint Height;
        /// <summary>
        /// Stride is signed because bottom-up bitmaps report a negative stride; a row's address is
        /// Scan0 plus the row number times Stride.
        /// </summary>
        public int Stride;
        public PixelFormatID PixelFormat;
        public IntPtr Scan0;
        public IntPtr Reserved;
    }

    /// <summary>
    /// Pixel format of an image or locked bitmap, as the imaging factory reports it.
    /// </summary>
    public enum PixelFormatID
    {
    }

    /// <summary>
    /// Creates IImage objects from image files; Visuals holds the one it uses.
    /// </summary>
    public interface IImagingFactory
    {
        /// <summary>
        /// The image comes back through the out parameter, and the uint result carries the status.
        /// </summary>
        uint CreateImageFromFile(string filename, out IImage image);
    }

    public enum BufferDisposalFlag
    {
        BufferDisposalFlagNone = 0,
        BufferDisposalFlagGlobalFree = 1,
        BufferDisposalFlagCoTaskMemFree = 2,
        BufferDisposalFlagUnmapView = 3,
    }

    public enum InterpolationHint
    {
        InterpolationHintDefault = 0,
        InterpolationHintNearestNeighbor = 1,
        InterpolationHintBilinear = 2,
        InterpolationHintAveraging = 3,
        InterpolationHintBicubic = 4,
    }

    // interface for WM6 image interfaces with image processing capability
    [ComVisible(true)]
    [ComImport]
    [Guid("327ABDAA-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IBitmapImage
    {
        /// <summary>
        /// Methods map to vtable slots by position, so inserting or reordering members breaks every
        /// call.
        /// </summary>
        uint GetSize(out Size size);
        uint GetPixelFormatID(out PixelFormatID pixelFormat);
        /// <summary>
        /// Each successful LockBits must be matched by UnlockBits with the same BitmapData.
        /// </summary>
        uint LockBits(
            ref Rectangle rect, 
            uint flags, 
            PixelFormatID pixelFormat, 
            out BitmapData lockedBitmapData);

        uint UnlockBits(ref BitmapData lockedBitmapData);
        uint GetPalette();
        uint SetPalette();
    };

    [ComVisible(true)]
    [ComImport]
    [Guid("327ABDA9-072B-11D3-9D7B-0000F81EF32E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IImage
    {
        /// <summary>
        /// As in IBitmapImage, the member order must match the native vtable exactly.
        /// </summary>
        uint GetPhysicalDimension(out Size size);
        uint GetImageInfo(out ImageInfo info);
        uint SetImageFlags(uint flags);
        uint Draw(IntPtr hdc, ref Rectangle dstRect, IntPtr NULL);
        uint PushIntoSink();
        uint GetThumbnail(uint thumbWidth, uint thumbHeight, out IImage thumbImage);
    }
}
