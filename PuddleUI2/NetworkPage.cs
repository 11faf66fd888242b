/*
 * Builds a page holding six placeholder instrument buttons stacked in one column, each with the
 * same icon; rendering is left to the base page.
 */
using Gooey;
using System.Windows.Forms;
using System.Drawing;
using Button = Gooey.Button;

namespace PuddleUI2
{
    class NetworkPage : Gooey.Page
    {
        Button[] _buttons;

        public NetworkPage(string name) : base(name)
        {
            _buttons = new Button[6];

            int x = 10;
            int y = 10;
            int w = 120;
            int h = 40;

            int pad = 2;

            for (int i = 0; i < 6; ++i)
            {
                _buttons[i] = new Button();
                _buttons[i].Text = string.Format("Instrument {0}", i);
                _buttons[i].Location = new Point(x, y);
                _buttons[i].Size = new Size(w, h);
                _buttons[i].Icon = "instr_caxixi.png";
                // Each button sits 42 px below the previous one (40 px height plus 2 px padding),
                // so tops fall at y = 10, 52, 94, 136, 178 and 220.
                y += h + pad;
                AddChild(_buttons[i]);
            }
        }

        public override void Render()
        {
            base.Render();
        }
    }
}
