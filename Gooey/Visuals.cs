using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace Gooey
{
	/// <summary>
	/// A support class for drawing and providing off-screen buffered rendering using a back buffer.
	/// Off-screen rendering instructions are provided via this class.
	/// </summary>
	public static class Visuals
	{
    // List of animations that are currently playing
    private static List<Animation> _playingAnimations;
    /// <summary>
    /// Created in Initialize and kept for the lifetime of the host form.
    /// </summary>
    private static AnimationEventHandler _animationCompleteHandler;
    /// <summary>
    /// Tick count at the end of the previous main-loop tick; the next tick measures elapsed time
    /// from here.
    /// </summary>
    private static int _prevTick;

		// Represents the element that has received the "push" from a mouse down operation
		// When the mouse is moved over this element (but not released), the focus remains
		// When the mouse is moved off of the element the "push" is removed
		public static UIElement FocusedElement = null;
		/// <summary>
		/// This form hosts the rendering
		/// </summary>
		static private Form _hostForm = null;
		/// <summary>
		/// The bitmap used as the back buffer 
		/// </summary>
		static private Bitmap _backBuffer;
		/// <summary>
		/// The graphics object used to access the back buffer bitmap
		/// </summary>
		static private Graphics _gfxContext = null;
		/// <summary>
		/// Used to translate element-relative coordinates to screen coordinates for drawing
		/// </summary>
		static private Point _renderOrigin = new Point(0, 0);
		/// <summary>
		/// The root container (based on the whole screen size)
		/// </summary>
		static private Frame _rootFrame;
		/// <summary>
		/// Used to create images that can be loaded from the file system
		/// </summary>
		static private Imaging.IImagingFactory _imagingFactory = null;
		/// <summary>
		/// The executing assembly's folder plus "/Resources/". Every loader prepends it to the
		/// relative file name it is given.
		/// </summary>
		public static readonly string ResourceFolder;

		public static Timer MainLoopTimer = null;

    /// <summary>
    /// Called from the Animation constructor, so Initialize must have created the list before any
    /// animation is constructed.
    /// </summary>
    public static void AddAnimation(Animation animation)
    {
      _playingAnimations.Add(animation);
    }

    /// <summary>
    /// Starts the main loop timer if it is idle, so the animation receives ticks from now on.
    /// </summary>
    public static void PlayAnimation(Animation animation)
    {
      animation.AnimationComplete -= _animationCompleteHandler;
      animation.AnimationComplete += _animationCompleteHandler;
      if (!MainLoopTimer.Enabled)
      {
        _prevTick = Environment.TickCount;
        MainLoopTimer.Enabled = true;
      }
    }

    /// <summary>
    /// The main loop stops once no animation is running.
    /// </summary>
    private static void anim_AnimationComplete(Animation animation, UIElement target)
    {
      foreach (Animation anim in _playingAnimations)
      {
        if (anim.Running)
          return;
      }
      MainLoopTimer.Enabled = false;
    }

    private static void _mainLoopTimer_Tick(object sender, EventArgs e)
    {
      // Every registered animation receives the same elapsed time. Each one checks its own Running
      // flag, so stopped animations stay in the list and ignore ticks.
      int elapse = Environment.TickCount - _prevTick;
      foreach (Animation anim in _playingAnimations)
      {
        anim.Tick(elapse);
      }
      _prevTick = Environment.TickCount;
    }

		/// <summary>
		/// Mouse event handler
		/// </summary>
		private static void _hostForm_MouseMove(object sender, MouseEventArgs e)
		{
      // Moves are routed only while the left button is held.
      if (e.Button == MouseButtons.Left)
      {
        _rootFrame.PreviewMouseMove(null, e);
      }
		}

		private static void _hostForm_MouseUp(object sender, MouseEventArgs e)
		{
      if (e.Button == MouseButtons.Left)
      {
        UIElement releasedElement = _rootFrame.PreviewMouseUp(null, e);
        // The touch was released over a different element than the one pressed, so clear the old
        // push and redraw that element so it no longer looks pressed.
        if (releasedElement != FocusedElement && FocusedElement != null)
        {
          FocusedElement.IsPushed = false;
          FocusedElement.Invalidate();
        }
      }
		}

		private static void _hostForm_MouseDown(object sender, MouseEventArgs e)
		{
      if (e.Button == MouseButtons.Left)
      {
        // The element the root reports for the press becomes the push target until the next press.
        FocusedElement = _rootFrame.PreviewMouseDown(null, e);
      }
		}

		static Visuals()
		{
			// Creates the imaging factory. The static constructor runs before any member is used, so
			// the IImage loaders find it already set.
			_imagingFactory = new Imaging.ImagingFactory();
			ResourceFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/Resources/";
		}

		/// <summary>
		/// Must be called on application start up
		/// </summary>
		/// <param name="form"></param>
		public static void Initialize(Form form)
		{
			_hostForm = form;
			// The back buffer is sized to the client area at this moment; a later resize of the
			// form does not resize it.
			_backBuffer = new Bitmap(_hostForm.ClientSize.Width, _hostForm.ClientSize.Height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);
			_gfxContext = Graphics.FromImage(_backBuffer);
			_hostForm.MouseDown += new MouseEventHandler(_hostForm_MouseDown);
			_hostForm.MouseUp += new MouseEventHandler(_hostForm_MouseUp);
			_hostForm.MouseMove += new MouseEventHandler(_hostForm_MouseMove);

      _playingAnimations = new List<Animation>();

      _animationCompleteHandler = new AnimationEventHandler(anim_AnimationComplete);

      MainLoopTimer = new Timer();
      MainLoopTimer.Interval = 20;
      MainLoopTimer.Tick += new EventHandler(_mainLoopTimer_Tick);
		}

		/// <summary>
		/// Set by the owner of this class - the entire UI should be rooted in this container
		/// </summary>
		public static Frame Root
		{
			get
			{
				return _rootFrame;
			}
			set
			{
				_rootFrame = value;
				_rootFrame.Location = new Point(0, 0);
				// Initialize must already have run, since the size comes from the host form. The
				// root is one pixel smaller than the client area, e.g. 240x320 gives 239x319.
				_rootFrame.Size = new Size(_hostForm.ClientSize.Width - 1, _hostForm.ClientSize.Height - 1);
			}
		}

		/// <summary>
		/// Used to move the render origin
		/// </summary>
		/// <param name="dx">dx offset</param>
		/// <param name="dy">dy offset</param>
		public static void Translate(int dx, int dy)
		{
			_renderOrigin.Offset(dx, dy);
		}

		/// <summary>
		/// Called by rendering engine to prepare the current buffer
		/// </summary>
		public static void Render(Graphics g)
		{
			// Reset render origin
			_renderOrigin.X = 0;
			_renderOrigin.Y = 0;

			// Clear the back buffer
			_gfxContext.Clear(Color.Black);
			// Draw the apps interface
			_rootFrame.Render();
			// Display it all
			g.DrawImage(_backBuffer, 0, 0);
		}

		/// <summary>
		/// Shut it all down
		/// </summary>
		public static void Quit()
		{
			_hostForm.Close(); //That'll do it
		}

		public static void DrawRectangle(Brush brush, Rectangle rect)
		{
			// rect is a copy, so offsetting it by the render origin leaves the caller's value
			// unchanged.
			rect.Offset(_renderOrigin.X, _renderOrigin.Y);
			_gfxContext.FillRectangle(brush, rect);
		}

		public static void DrawBorder(Pen pen, Rectangle rect)
		{
			// Shrinks the rectangle by one pixel on every side so the outline stays inside rect,
			// e.g. (0,0,100,50) becomes (1,1,98,48).
			rect.Inflate(-1, -1);
			rect.Offset(_renderOrigin.X, _renderOrigin.Y);
			_gfxContext.DrawRectangle(pen, rect);
		}

		public static void DrawRectangle(Color color, Rectangle rect)
		{
			rect.Offset(_renderOrigin.X, _renderOrigin.Y);
			using (SolidBrush brush = new SolidBrush(color))
				_gfxContext.FillRectangle(brush, rect);
		}

		/// <summary>
		/// Draws text with a graphics object
		/// </summary>
		public static void DrawText(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
		{
			rect.Offset(_renderOrigin.X, _renderOrigin.Y);
			_gfxContext.DrawString(text, font, brush, rect, format);
		}

		public static void LoadImageResource(string file, out Image image)
		{
			image = new Bitmap(ResourceFolder + file);
		}

		public static void DrawImage(Image image, int destX, int destY, Rectangle srcRect)
		{
			// Only the destination is shifted by the render origin; srcRect stays in the image's
			// own pixel coordinates.
			_gfxContext.DrawImage(image, _renderOrigin.X + destX, _renderOrigin.Y + destY, srcRect, GraphicsUnit.Pixel);
		}

		public static void DrawImage(Image image, Rectangle destRect)
		{
		}

		public static void DrawImage(Image image, int destX, int destY)
		{
			_gfxContext.DrawImage(image, _renderOrigin.X + destX, _renderOrigin.Y + destY);
		}

		public static void LoadImageResource(string file, out Imaging.IImage image)
		{
			_imagingFactory.CreateImageFromFile(ResourceFolder + file, out image);
		}

		public static Imaging.IImage LoadImage(string file)
		{
			Imaging.IImage image;
			_imagingFactory.CreateImageFromFile(ResourceFolder + file, out image);
			return image;
		}

		public static Image LoadImage(string file, object reserved)
		{
			Image image = new Bitmap(ResourceFolder + file);
			return image;
		}

		public static void DrawImage(Imaging.IImage image, Rectangle destRect)
		{
			destRect.Offset(_renderOrigin.X, _renderOrigin.Y);
			Imaging.ImageInfo ii;
			image.GetImageInfo(out ii);
			// IImage.Draw reads this struct as left, top, right, bottom, so the corners go into X,
			// Y, Width and Height.
			Rectangle r = new Rectangle(destRect.Left, destRect.Top, destRect.Right, destRect.Bottom);
			// The HDC must be released before _gfxContext is used for any other drawing.
			IntPtr hdc = _gfxContext.GetHdc();
			image.Draw(hdc, ref r, IntPtr.Zero);
			_gfxContext.ReleaseHdc(hdc);
		}

		public static void DrawImage(Imaging.IImage image, int x, int y)
		{
			x += _renderOrigin.X;
			y += _renderOrigin.Y;
			Imaging.ImageInfo ii;
			image.GetImageInfo(out ii);
			// Same corner layout: right = x + width, e.g. x 10 with a 32-pixel-wide image gives
			// right 42.
			Rectangle r = new Rectangle(x, y, x + (int)ii.Width, y + (int)ii.Height);
			IntPtr hdc = _gfxContext.GetHdc();
			image.Draw(hdc, ref r, IntPtr.Zero);
			_gfxContext.ReleaseHdc(hdc);
		}

		/// <summary>
		/// Ask the parent form to redraw the given client region
		/// </summary>
		/// <param name="rect"></param>
		public static void RedrawRegion(Rectangle rect)
		{
			// rect is in client coordinates; the render origin is not applied here.
			_hostForm.Invalidate(rect);
		}

		/// <summary>
		/// Queries for the pixel size of a .png image
		/// </summary>
		/// <param name="image"></param>
		/// <returns></returns>
		public static Size GetImageSize(Imaging.IImage image)
		{
			Imaging.ImageInfo ii;
			image.GetImageInfo(out ii);
			return new Size((int)ii.Width, (int)ii.Height);
		}
	}
}
