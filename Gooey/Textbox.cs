using System.Drawing;
using Gooey;
using System.Windows.Forms;
using System;

namespace Gooey
{
	/// <summary>
	/// <para>Textbox Control</para>
	/// </summary>
	/// <remarks>Textbox isn't all that spectacular, but might serve some purpose</remarks>
	class Textbox : UIContainer
	{
		private Imaging.IImage _imgBackground;
		private Label _lblInput;
		private Picture _picClear;

		#region constructor
		/// <summary>
		/// Initializes a Textbox
		/// </summary>
		public Textbox()
		{
			_imgBackground = Resources.Images["textbox_background.png"];
			// The control takes the background image's pixel size.
			Size = Visuals.GetImageSize(_imgBackground);

			_lblInput = new Label();
			_lblInput.TextBrush = Stock.Brushes.Black;
			// The label is 50 pixels narrower than the box, leaving room for the eraser icon at
			// the right.
			_lblInput.Size = new Size(Size.Width-50, Size.Height);
			_lblInput.Location = new Point(15,0);
			AddChild(_lblInput);

			_picClear = new Picture("icons/icon_eraser.png");
			// The eraser sits 5 pixels in from the right edge and 2 from the top.
			_picClear.Location =new Point(Bounds.Right - _picClear.Size.Width-5, 2);
			_picClear.MouseDown += new MouseEventHandler(_picClear_MouseDown);
			AddChild(_picClear);

			TextChanged += new EventHandler(Textbox_TextChanged);
		}

		private void Textbox_TextChanged(object sender, EventArgs e)
		{
			_lblInput.Text = Text;
		} 
		#endregion

		void _picClear_MouseDown(object sender, MouseEventArgs e)
		{
			Text = "";
		}

		#region render
		/// <summary>
		/// <para>Called by a parent container to draw the contained by its Location and Size</para>
		/// </summary>
		public override void Render()
		{
			// The background is drawn first so the label and eraser drawn by base.Render land on
			// top.
			Visuals.DrawImage(_imgBackground, Location.X, Location.Y);
			base.Render();
		} 
		#endregion
	}
}
