/*
 * Declares managed versions of the Windows alpha-blend descriptor: the four-byte BlendFunction
 * struct plus byte enums naming the values its fields take.
 */
using Imaging;
using Caxixi.Utility;

namespace AlphaExample
{
    #region Alpha format windows API

    // see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/gdi/bitmaps_9za3.asp
    public enum AlphaFormat : byte
    {
        AC_SRC_ALPHA = 0x01,
    }

    public enum BlendFlags : byte
    {
        Zero = 0x00,
    }

    /// <summary>
    /// Its fields are plain bytes, so the enum values above must be cast to byte when filling them
    /// in.
    /// </summary>
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    public enum BlendOperation : byte
    {
        AC_SRC_OVER = 0x00,
    }

    public enum SourceConstantAlpha : byte
    {
        Transparent = 0x00,
        Opaque = 0xFF,
    }
        #endregion

}
