using System.Drawing;
using Imaging;

namespace Gooey
{
    /// <summary>
    /// Displays images including .bmp, .png, and .jpg.
    /// </summary>
    internal class Picture : UIElement
    {
        /// <summary>
        /// Null until an image is set. Render then draws nothing but children.
        /// </summary>
        private IImage _image;

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public Picture()
        {
            _image = null;
        }

        /// <summary>
        /// Constructs a picture by loading the file.
        /// </summary>
        /// <param name="file">The filename with the image data to load.</param>
        public Picture( string file )
        {
            // Loads through the Image setter, which also sizes the element to the image.
            Image = file;
        }

        /// <summary>
        /// Create a picture from a stock image.
        /// </summary>
        public Picture(IImage image)
        {
            _image = image;
            this.Size = Visuals.GetImageSize(_image);
        }

        public override void Render()
        {
            // Images are drawn at the element's own Location, before children.
            if ( _image != null )
            {
                Visuals.DrawImage( _image, Location.X, Location.Y );
            }
            base.Render();
        }

        /// <summary>
        /// Gets or sets the image file to display.
        /// </summary>
        public string Image
        {
            set
            {
                // Each assignment loads the file and resizes the element to match. The property is
                // write-only.
                Visuals.LoadImageResource( value, out _image );
                Size = Visuals.GetImageSize( _image );
            }
        }
    }
}
