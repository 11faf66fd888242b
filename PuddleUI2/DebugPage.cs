/*
 * Debug page that lays out Load, Save and Export buttons in a row along the top edge and stacks
 * five trackbars below them. It draws a background image first and then its children over it.
 */
using System.Drawing;
using Gooey;
using Imaging;

namespace PuddleUI2
{
    public class DebugPage : Page
    {
        private Trackbar[] _tracks;
        private Button _btnLoad;
        private Button _btnSave;
        private Button _btnExport;
        private IImage _imgBackground;

        public DebugPage()
            : base("Debug")
        {
            _imgBackground = Resources.Images["menu_background.png"];
            int x = 14;
            int y = 0;
            _btnLoad = new Button(Resources.Skins["Default"]);
            _btnLoad.Text = "Load";
            _btnLoad.Location = new Point(x, y);
            AddChild(_btnLoad);
            // Each button starts where the previous one ends, stepping by the Load button's width.
            // With 100-wide buttons the row sits at x = 14, 114 and 214.
            x += _btnLoad.Size.Width;
            _btnSave = new Button(Resources.Skins["Default"]);
            _btnSave.Text = "Save";
            _btnSave.Location = new Point(x, y);
            x += _btnLoad.Size.Width;
            AddChild(_btnSave);
            _btnExport = new Button(Resources.Skins["Default"]);
            _btnExport.Text = "Export";
            _btnExport.Location = new Point(x, y);
            AddChild(_btnExport);
            _tracks = new Trackbar[5];
            x = 0;
            y = 40;
            for (int i = 0; i < 5; ++i)
            {
                _tracks[i] = new Trackbar();
                _tracks[i].Location = new Point(x, y);
                AddChild(_tracks[i]);
                // Trackbars stack downward from y = 40 with no gap, each one starting at the
                // previous one's bottom edge.
                y += _tracks[i].Size.Height;
            }
        }

        public override void Render()
        {
            Visuals.DrawImage(_imgBackground, Location.X, Location.Y);
            // The background comes first so the children drawn by the base render appear over it.
            base.Render();
        }
    }
}
