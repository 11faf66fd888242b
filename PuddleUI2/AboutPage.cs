/*
 * Builds a fixed information screen on a help background. It has a horizontally centered logo
 * docked near the top, a block of black centered text placed below the logo, and a Close button
 * docked at the bottom that returns to the previous page.
 */
using System.Windows.Forms;
using Gooey;
using Caxixi;
using System.Drawing;

namespace PuddleUI2
{
    class AboutPage : Page
    {
        Gooey.Button _btnDone;
        Picture _picLogo;
        Gooey.Label _lblText;

        public AboutPage() : base("About")
        {
            this.BackgroundImage = Resources.Images["help_background.png"];
            this.Location = new Point(0, 10);

            _picLogo = new Picture();
            _picLogo.Image = "quavilor_logo.png";
            this.AddChild(_picLogo);
            Layout.CenterHorizontal(_picLogo);
            Layout.DockTop(_picLogo, 80);

            _lblText = new Gooey.Label();
            // This reads the logo's bounds only after the logo has been docked, so it must stay
            // after the Layout calls above or the text would be placed from the logo's bounds
            // before docking.
            _lblText.Location = new Point(0, _picLogo.Bounds.Bottom + 10);
            _lblText.Size = new Size(200, 200);
            _lblText.Text = "Caxixi\nVersion 0.9.7 [Beta]\nQuavilor Electronics Co., LTD.\nAll rights reserved";
            _lblText.TextFormat = Gooey.Stock.TextFormats.TopCenter;
            _lblText.TextBrush = Gooey.Stock.Brushes.Black;
            this.AddChild(_lblText);
            Layout.CenterHorizontal(_lblText);

            _btnDone = new Gooey.Button(Resources.Skins["Default"]);
            _btnDone.Text = "Close";
            _btnDone.MouseDown += new MouseEventHandler(_btnDone_MouseDown);
            this.AddChild(_btnDone);
            Layout.DockBottom(_btnDone, 12);
            Layout.CenterHorizontal(_btnDone);
        }

        private void _btnDone_MouseDown(object sender, MouseEventArgs e)
        {
            Visuals.Root.NavBack();
        }
    }
}
