/*
 * Defines a skin that holds one image per button state, and a button that draws the image for its
 * current state with its text on top. Setting the skin's Unchecked image also sets the skin's
 * Size. A ToggleButton copies that Size once, in its constructor, so the Unchecked image has to be
 * set before buttons are created from the skin.
 */
using System.Drawing;
using System.Windows.Forms;
using Imaging;

namespace Gooey
{
    // For button/skin sets which separate normal/pressed/disabled states
    public class ToggleButtonSkin
    {
        public Size Size;
        private IImage _imgUnchecked;
        public IImage Checked;
        public IImage Disabled;

        public ToggleButtonSkin()
        {
            _imgUnchecked = null;
        }

        public IImage Unchecked
        {
            get { return _imgUnchecked; }
            set
            {
                _imgUnchecked = value;
                // Only this setter updates Size; assigning Checked or Disabled leaves it
                // unchanged.
                Size = Visuals.GetImageSize(_imgUnchecked);
            }
        }
    }
    
    public class ToggleButton : UIElement
    {
        private bool _isChecked;
        private ToggleButtonSkin _skin;
        
        public ToggleButton(ToggleButtonSkin skin)
        {
            _skin = skin;
            _isChecked = false;
            // Size is a struct, so it is copied: later changes to the skin's Size do not resize
            // this button.
            Size = skin.Size;
        }

        public bool Checked
        {
            get { return _isChecked; }
            set
            {
                // Invalidate is called only on a real change, so assigning the current value again
                // causes no redraw.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    Invalidate();
                }
            }
        }

        public event ToggleEventHandler Toggled;

        public override void Render()
        {
            // Disabled takes precedence over the checked state and draws the text in gray.
            if (!Enabled)
            {
                Visuals.DrawImage(_skin.Disabled, Location.X, Location.Y);
                Visuals.DrawText(Text, Stock.Fonts.ArialBold, Stock.Brushes.Gray, Bounds, TextFormat);
                return;
            }
            if (Checked)
            {
                Visuals.DrawImage(_skin.Checked, Location.X, Location.Y);
            }
            else
            {
                Visuals.DrawImage(_skin.Unchecked, Location.X, Location.Y);
            }
            Visuals.DrawText(Text, Stock.Fonts.ArialBold, Stock.Brushes.KeyText, Bounds, TextFormat);
        }
    }
}
