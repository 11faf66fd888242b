/*
 * Full-screen dialog page over a dim overlay that shows its Text in a label and offers either Yes
 * and No buttons or a single Ok button. Each button's Tag holds the PageResult it stands for, and
 * pressing the button closes the page with that result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gooey;
using Stock = Gooey.Stock;
using Label = Gooey.Label;
using Button = Gooey.Button;

namespace PuddleUI2
{
	public class Messagebox : Page
	{
		Label _lblMsg;
		Button _btnOption1;
		Button _btnOption2;

		public Messagebox(MessageboxType type) : base("MessageBox")
		{
			BackgroundImage = Resources.Images["dim_overlay.png"];
			Size = new Size(AppMetrics.ScreenWidth, AppMetrics.ScreenHeight);

			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Near;
			sf.LineAlignment = StringAlignment.Near;

			_lblMsg = new Label();
			_lblMsg.TextBrush = Stock.Brushes.Black;
			_lblMsg.Size = new Size(150, 50);
			_lblMsg.TextFormat = sf;
			AddChild(_lblMsg);
			Layout.CenterHorizontal(_lblMsg);
			Layout.DockTop(_lblMsg, 125);

			int buttonY = 190;
			int buttonX = 43;

			// Any type other than YesNo gets the single centered Ok button.
			if (type == MessageboxType.YesNo)
			{
				_btnOption1 = new Button(Resources.Skins["Default"]);
				_btnOption1.Text = "Yes";
				_btnOption1.Tag = PageResult.Yes;
				_btnOption1.MouseDown += new MouseEventHandler(_btnOption_MouseDown);
				AddChild(_btnOption1);
				Layout.DockTop(_btnOption1, buttonY);
				Layout.DockLeft(_btnOption1, buttonX);

				_btnOption2 = new Button(Resources.Skins["Default"]);
				_btnOption2.Text = "No";
				_btnOption2.Tag = PageResult.No;
				_btnOption2.MouseDown += new MouseEventHandler(_btnOption_MouseDown);
				AddChild(_btnOption2);
				Layout.DockTop(_btnOption2, buttonY);
				// The No button's placement takes the Yes button's left edge, so Yes must already
				// be docked before this call.
				Layout.DockRight(_btnOption2, _btnOption1.Bounds.Left);
			}
			else
			{
				_btnOption1 = new Button(Resources.Skins["Default"]);
				_btnOption1.Text = "Ok";
				_btnOption1.Tag = PageResult.Ok;
				_btnOption1.MouseDown += new MouseEventHandler(_btnOption_MouseDown);
				AddChild(_btnOption1);
				Layout.DockTop(_btnOption1, buttonY);
				Layout.CenterHorizontal(_btnOption1);
			}

			// Setting Text after construction copies it into the label through this handler.
			TextChanged += new EventHandler(Messagebox_TextChanged);
		}

		void Messagebox_TextChanged(object sender, EventArgs e)
		{
			_lblMsg.Text = Text;
		}

		void _btnOption_MouseDown(object sender, MouseEventArgs e)
		{
			Button button = sender as Button;
			// The close result comes from the pressed button's Tag, so one handler serves every
			// option button.
			Close((PageResult)button.Tag);
		}
	}
}
