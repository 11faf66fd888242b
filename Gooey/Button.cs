/*
 * Defines a skinnable push or toggle button. It draws one of three skin images, chosen by its
 * enabled, pushed and checked state, then an optional icon, and lets a child Label draw its text
 * centred on top. Handlers attached in either constructor copy the button's Text, Font, Enabled
 * and Size onto that label. ButtonSkin keeps its Size in step with its Normal image, so a button
 * built from a skin takes that image's size.
 */
using System;
using System.Drawing;

using Imaging;

namespace Gooey
{
    /// <summary>
    /// Pressed and Disabled are plain fields; only assigning Normal updates Size.
    /// </summary>
    public class ButtonSkin
    {
        private IImage _imgNormal;
        public IImage Pressed;
        public IImage Disabled;
        public Size Size;

        public ButtonSkin()
        {
            this._imgNormal = null;
        }

        public IImage Normal
        {
            get { return _imgNormal; }
            set
            {
                _imgNormal = value;
                // Size is overwritten on every Normal assignment, so a Size set by hand before
                // Normal is lost.
                Size = Visuals.GetImageSize(_imgNormal);
            }
        }
    }

    public class Button : UIContainer
    {
        private bool _isChecked;

        private ButtonSkin _skin;
        private IImage _imgIcon;

        public Point IconOffset;

        private Label _label;

        /// <summary>
        /// Starts with an empty skin whose images are all null, so no background is drawn until
        /// Skin or its images are set; the size starts at 60 by 25.
        /// </summary>
        public Button()
        {
            StringFormat centered = new StringFormat();
            centered.Alignment = StringAlignment.Center;
            centered.LineAlignment = StringAlignment.Center;

            this._skin = new ButtonSkin();
            this._isChecked = false;
            this._label = new Label();
            this._label.TextFormat = centered;
            this._label.ConsumesMouse = false;
            AddChild(_label);

            IconOffset = new Point(0, 0);

            // The handlers are attached before Size is assigned, so if that assignment raises
            // Resized the label gets the button's size.
            Resized += new EventHandler(Button_Resized);
            TextChanged += new EventHandler(Button_TextChanged);
            EnabledChanged += new UiEventHandler(Button_EnabledChanged);
            Size = new Size(60, 25);

            FontChanged += new UiEventHandler(Button_FontChanged);
        }

        /// <summary>
        /// Takes its size from skin.Size, which is the Normal image's size if Normal was assigned;
        /// a null skin throws at skin.Size. IconOffset keeps its default of (0, 0).
        /// </summary>
        public Button(ButtonSkin skin)
        {
            StringFormat centered = new StringFormat();
            centered.Alignment = StringAlignment.Center;
            centered.LineAlignment = StringAlignment.Center;

            this._skin = skin;
            this._isChecked = false;
            this._label = new Label();
            this._label.TextFormat = centered;
            this._label.ConsumesMouse = false;
            AddChild(_label);

            Resized += new EventHandler(Button_Resized);
            TextChanged += new EventHandler(Button_TextChanged);
            EnabledChanged += new UiEventHandler(Button_EnabledChanged);
            Size = skin.Size;

            FontChanged += new UiEventHandler(Button_FontChanged);
        }

        private void Button_FontChanged(UIElement sender, object data)
        {
            _label.Font = Font;
        }

        private void Button_EnabledChanged(UIElement sender, object data)
        {
            _label.Enabled = Enabled;
        }

        private void Button_TextChanged(object sender, EventArgs e)
        {
            _label.Text = Text;
        }

        private void Button_Resized(object sender, EventArgs e)
        {
            _label.Size = Size;
        }

        /// <summary>
        /// Disabled always wins, even over Checked; otherwise Pressed is used while pushed or
        /// checked, and Normal in all other cases. A null image for the chosen state only skips the
        /// background.
        /// </summary>
        public override void Render()
        {
            IImage img;

            if (Enabled)
            {
                if (IsPushed || Checked)
                {
                    img = this._skin.Pressed;
                }
                else
                {
                    img = this._skin.Normal;
                }
            }
            else
            {
                img = this._skin.Disabled;
            }

            // draw skin's background
            if (img != null)
            {
                Visuals.DrawImage(img, Location.X, Location.Y);
            }

            // draw the icon if set
            if (_imgIcon != null)
            {
                // IconOffset is relative to the button's top-left corner.
                Visuals.DrawImage(_imgIcon, Location.X + IconOffset.X, Location.Y + IconOffset.Y);
            }
            

            // draw text
            base.Render();
        }

        /// <summary>
        /// Write-only. It loads the named image, then moves the label right by the icon width and
        /// narrows it by that width plus 8. For example, a 60-wide button with a 20-wide icon puts
        /// the label at x 20 with width 32. Null is ignored and keeps the previous icon. A later
        /// resize restores the label to the full button size through Button_Resized but leaves its
        /// location.
        /// </summary>
        public string Icon
        {
            set
            {
                if (value != null)
                {
                    Visuals.LoadImageResource(value, out _imgIcon);
                    Size size = Visuals.GetImageSize(_imgIcon);

                    this._label.Location = new Point(size.Width, 0);
                    this._label.Size = new Size(
                        this.Size.Width - size.Width - 8,
                        this.Size.Height);
                }
            }
        }

        /// <summary>
        /// Replaces the skin but leaves the button's Size unchanged.
        /// </summary>
        public ButtonSkin Skin
        {
            set
            {
                _skin = value;
            }
        }

        /// <summary>
        /// Invalidates only when the value actually changes, so assigning the same value again
        /// causes no redraw.
        /// </summary>
        public bool Checked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    Invalidate();
                }
            }
        }

        public StringFormat TextFormat
        {
            set { this._label.TextFormat = value; }
        }
    }
}
