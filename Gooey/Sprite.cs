/*
 * Shows one frame at a time from an image that holds equal-width frames side by side.
 */
using System.Drawing;

namespace Gooey
{
    internal class Sprite : UIElement
    {
        public Sprite(string file, int frameCount)
        {
            Visuals.LoadImageResource(file, out _image);
            _frameCount = frameCount;
            // The frame width is the image width divided by the frame count: a 300-pixel image
            // with 5 frames gives 60-pixel frames.
            _frameSize = new Size(_image.Width / frameCount, _image.Height);
            _frameRect = new Rectangle(0, 0, _frameSize.Width, _frameSize.Height);
            _currFrame = 0;
            Size = new Size(_frameSize.Width, _frameSize.Height);
        }

        public int Frame
        {
            get { return _currFrame; }
            set
            {
                _currFrame = value;
                // Picks the source strip by offset: with 60-pixel frames, frame 2 starts at x =
                // 120.
                _frameRect.Location = new Point(_frameSize.Width * _currFrame, 0);
                Invalidate();
            }
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public override void Render()
        {
            Visuals.DrawImage(_image, Location.X, Location.Y, _frameRect);
        }

        Rectangle _frameRect;
        int _frameCount;
        Size _frameSize;
        int _currFrame;
        System.Drawing.Image _image;


    }
}
