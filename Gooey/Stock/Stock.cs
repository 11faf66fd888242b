/*
 * Holds shared, process-wide GDI+ brushes, pens, fonts and string formats, each created once by
 * its class's static initialisation, so controls can reuse them instead of allocating their own.
 * Because they are shared, callers must not dispose them. The brush, pen and font fields are not
 * readonly, so assigning one replaces it for every user.
 */
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Gooey.Stock
{
    public static class Brushes
    {
    	public static Brush Black  = new SolidBrush(Color.Black);
        public static Brush White = new SolidBrush(Color.White);
        public static Brush Red = new SolidBrush(Color.Red);
        public static Brush Green = new SolidBrush(Color.Green);
        public static Brush Blue = new SolidBrush(Color.Blue);
        public static Brush Gray = new SolidBrush(Color.Gray);
        public static Brush DarkGray = new SolidBrush(Color.DarkGray);
        public static Brush LightGray = new SolidBrush(Color.LightGray);
        public static Brush Magenta = new SolidBrush(Color.Magenta);

        /// <summary>
        /// A separate white brush instance, not the same object as White.
        /// </summary>
        public static Brush KeyText = new SolidBrush(Color.White);
    }

    public static class Pens
    {
        public static Pen Black   = new Pen(Color.Black);
        public static Pen White   = new Pen(Color.White);
        public static Pen Red     = new Pen(Color.Red);
        public static Pen Green   = new Pen(Color.Green);
        public static Pen Blue    = new Pen(Color.Blue);
        public static Pen Gray    = new Pen(Color.Gray);
        public static Pen DarkGray= new Pen(Color.DarkGray);
        public static Pen LightGray= new Pen(Color.LightGray);        
    }

    public static class Fonts
    {
        /// <summary>
        /// Sizes are in points, the default unit of this Font constructor.
        /// </summary>
        public static Font Small = new Font("Arial", 8, FontStyle.Regular);
        public static Font Arial = new Font("Arial", 9, FontStyle.Regular);
        public static Font ArialBold = new Font("Arial", 9, FontStyle.Bold);
    }

    public static class TextFormats
    {
        public static readonly StringFormat Middle;
        public static readonly StringFormat TopCenter;

        /// <summary>
        /// Middle centres text both ways; TopCenter centres it horizontally and pins it to the top.
        /// The references are readonly, but the StringFormat objects themselves can still be
        /// changed by any caller.
        /// </summary>
        static TextFormats()
        {
            Middle = new StringFormat();
            Middle.LineAlignment = StringAlignment.Center; 
            Middle.Alignment = StringAlignment.Center;

            TopCenter = new StringFormat();
            TopCenter.LineAlignment = StringAlignment.Near;
            TopCenter.Alignment = StringAlignment.Center;
        }
    }

}
