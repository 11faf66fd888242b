using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AlphaExample
{
    public class PlatformAPIs
    {
        /// <summary>
        /// Native alpha blend from coredll. BlendFunction is passed by value, so its layout must
        /// match the native struct.
        /// </summary>
        [DllImport("coredll.dll")]
        public static extern int AlphaBlend(
            IntPtr hdcDest,     // handle to destination DC
            int xDest,          // x-coord of upper-left corner
            int yDest,          // y-coord of upper-left corner
            int cxDest,         // destination width
            int cyDest,         // destination height
            IntPtr hdcSrc,      // handle to source DC
            int xSrc,           // x-coord of upper-left corner
            int ySrc,           // y-coord of upper-left corner
            int cxSrc,          // source width
            int cySrc,          // source height
            BlendFunction blendFunction);   // alpha-blending function
    } //PlatformAPIs
}
