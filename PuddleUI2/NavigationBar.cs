/*
 * A 52-pixel-high bar across the screen width holds four toggle buttons that behave as a radio
 * group. Pressing an unselected button checks it, navigates the root to the page name stored in
 * its Tag, unchecks the previously selected button and records the new one. Home starts checked
 * and selected. Pressing the button that is already selected does nothing.
 */
using Gooey;
using System.Windows.Forms;
using System.Drawing;

namespace PuddleUI2
{
    public class NavigationBar : Canvas
    {
        private ToggleButton _btnHome;
        private ToggleButton _btnInstr;
        private ToggleButton _btnStudio;
        private ToggleButton _btnSettings;
        private ToggleButton _btnSelected;

        public NavigationBar()
        {
            Size = new Size(AppMetrics.ScreenWidth, 52);
            Size padding = new Size(14, 14);
            // itemH = 52 - 2 * 14 = 24, and each step adds 24 + 28 = 52. The buttons land at x =
            // 23, 75, 127 and 179, all at y = 14.
            int itemX = padding.Width + 9;
            int itemH = Size.Height - padding.Height * 2;

            _btnHome = new ToggleButton(Resources.ToggleSkins["NavHome"]);
            _btnHome.Location = new Point(itemX, padding.Height); itemX += itemH + padding.Width * 2;
            _btnHome.MouseDown += new MouseEventHandler(navButton_MouseDown);
            _btnHome.Tag = "Home";
            _btnHome.Checked = true;
            _btnSelected = _btnHome;
            _btnInstr = new ToggleButton(Resources.ToggleSkins["NavInstr"]);
            _btnInstr.Location = new Point(itemX, padding.Height); itemX += itemH + padding.Width * 2;
            _btnInstr.MouseDown += new MouseEventHandler(navButton_MouseDown);
            _btnInstr.Tag = "InstrumentEditor";
            _btnStudio = new ToggleButton(Resources.ToggleSkins["NavStudio"]);
            _btnStudio.Location = new Point(itemX, padding.Height); itemX += itemH + padding.Width * 2;
            _btnStudio.MouseDown += new MouseEventHandler(navButton_MouseDown);
            _btnStudio.Tag = "Studio";
            _btnSettings = new ToggleButton(Resources.ToggleSkins["NavSettings"]);
            _btnSettings.Location = new Point(itemX, padding.Height);
            // Only Settings gets an explicit size, 54 x 24; the other buttons keep the size taken
            // from their skin's Unchecked image.
            _btnSettings.Size = new Size(itemH + 30, itemH);
            _btnSettings.MouseDown += new MouseEventHandler(navButton_MouseDown);
            _btnSettings.Tag = "Settings";

            AddChild(_btnHome);
            AddChild(_btnInstr);
            AddChild(_btnStudio);
            AddChild(_btnSettings);
        }

        void navButton_MouseDown(object sender, MouseEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button != _btnSelected)
            {
                button.Checked = true;
                // The Tag string is passed directly as the page name, and it happens before the
                // old button is unchecked.
                Visuals.Root.NavigateTo(button.Tag as string, null);

                if (_btnSelected != null)
                {
                    _btnSelected.Checked = false;
                }
                _btnSelected = button;
                // Each Checked setter invalidates its own button; this call also redraws the bar
                // itself.
                Invalidate();
            }
        }
    }
}
