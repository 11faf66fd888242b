using System;
using System.Diagnostics;
using System.Drawing;
using Imaging;
using System.Windows.Forms;

namespace Gooey
{
    /// <summary>
    /// Base for every drawable element. Bounds are relative to the parent, and the Preview mouse
    /// methods turn a parent-relative tap into this element's events in its own local coordinates.
    /// </summary>
    public abstract class UIElement
    {
        #region Events

        /// <summary>
        /// Events are backed by private delegates so the element can raise them itself and attach
        /// its own handlers in the constructor.
        /// </summary>
        private MouseEventHandler _MouseDown, _MouseUp, _MouseMove;
        private EventHandler _Clicked, _Moved, _Resized, _TextChanged;
        private UiEventHandler _EnabledChanged, _FontChanged;

        /// <summary>
        /// When false, HitTest always fails, so taps pass through to elements below or to the
        /// parent.
        /// </summary>
        public bool ConsumesMouse;

        /// <summary>Raised when the mouse is clicked within the bounds of this element, and within EventHandlingBounds</summary>
        public event MouseEventHandler MouseDown
        {
            add { _MouseDown += value; }
            remove { _MouseDown -= value; }
        }

        /// <summary>Raised when the mouse is released within the bounds of this element, and within EventHandlingBounds</summary>
        public event MouseEventHandler MouseUp
        {
            add { _MouseUp += value; }
            remove { _MouseUp -= value; }
        }

        /// <summary>Raised when the mouse is moved within the bounds of this element, and within EventHandlingBounds</summary>
        public event MouseEventHandler MouseMove
        {
            add { _MouseMove += value; }
            remove { _MouseMove -= value; }
        }

        /// <summary>Raised when MouseDown and MouseUp are both triggered within the bounds, and within EventHandlingBounds</summary>
        public event EventHandler Clicked
        {
            add { _Clicked += value; }
            remove { _Clicked -= value; }
        }

        /// <summary>Raised when location of this element changes</summary>
        public event EventHandler Moved
        {
            add { _Moved += value; }
            remove { _Moved -= value; }
        }

        /// <summary>Raised when size of this element changes</summary>
        public event EventHandler Resized
        {
            add { _Resized += value; }
            remove { _Resized -= value; }
        }

        /// <summary>Raised when Text property is changed</summary>
        public event EventHandler TextChanged
        {
            add { _TextChanged += value; }
            remove { _TextChanged -= value; }
        }

        /// <summary>Raised when Enabled property is changed</summary>
        public event UiEventHandler EnabledChanged
        {
            add { _EnabledChanged += value; }
            remove { _EnabledChanged -= value; }
        }

        /// <summary>Raised when Font property is changed</summary>
        public event UiEventHandler FontChanged
        {
            add { _FontChanged += value; }
            remove { _FontChanged -= value; }
        }

        #endregion


        #region Ctors

        public UIElement()
        {
            ConsumesMouse   = true;
            // Starts as a 10 by 10 box at the parent's origin until Location or Size is set.
            _bounds         = new Rectangle(0, 0, 10, 10);
            _text           = "";
            _visible        = true;
            _enabled        = true;
            _font           = Stock.Fonts.Arial;
            _stringFormat   = new StringFormat();
            _stringFormat.Alignment     = StringAlignment.Near;
            _stringFormat.LineAlignment = StringAlignment.Center;

            IsPushed        = false;
            Parent          = null;
            CanFocus        = true;

            // These private handlers are attached before anything else, and outside code cannot
            // remove them, so the Preview methods can call these three delegates without a null
            // check.
            _MouseDown          += UIElement_MouseDown;
            _MouseUp            += UIElement_MouseUp;
            _MouseMove          += UIElement_MouseMove;
        }
        #endregion

        #region Private Event Handlers

        private void UIElement_MouseMove(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Clicked fires only when a press on this element set IsPushed. A release without a prior
        /// press here raises nothing.
        /// </summary>
        private void UIElement_MouseUp(object sender, MouseEventArgs e)
        {
            if (IsPushed)
            {
                IsPushed = false;
                Invalidate();

                if (_Clicked != null)
                    _Clicked(this, new EventArgs());
            }
        }

        /// <summary>
        /// Marks the element pushed and redraws it, so a following MouseUp can raise Clicked.
        /// </summary>
        private void UIElement_MouseDown(object sender, MouseEventArgs e)
        {
            IsPushed = true;
            Invalidate();
        }

        #endregion

        #region Public Methods

        public virtual void Render()
        {
        }


        public void Dock(Docking dock, int margin)
        {
        }

        /// <summary>Subclasses should setup state and return true if successful</summary>
        public bool Focus()
        {
            return true;
        }

        /// <summary>Subclasses should shutdown and release resources</summary>
        public void Unfocus()
        {
        }
        /// <summary>Gets the bounds relative to the parent, the same data passed in on construction</summary>
        public Rectangle Bounds
        {
            get { return _bounds; }
        }

        /// <summary>Gets the absolute bounds (derived from parents, grndparents..)</summary> 
        public Rectangle ScreenBounds
        {
            // Adds each ancestor's Location to the relative bounds. For example, bounds at (5,5)
            // in a pane at (0,28) inside a frame at (0,0) give (5,33).
            get
            {
                Rectangle r = Bounds;
                for (UIContainer rParent = Parent; rParent != null; rParent = rParent.Parent)
                {
                    r.Offset(rParent.Location.X, rParent.Location.Y);
                }
                return r;
            }
        }


        /// <summary>Gets or sets the relative location</summary>
        public Point Location
        {
            get { return _bounds.Location; }
            // Moved is raised with null EventArgs, so handlers must not read the args.
            set
            {
                Invalidate();
                _bounds.Location = value;
                if (_Moved != null)
                    _Moved(this, null);
                Invalidate();
            }
        }

        /// <summary>Gets or sets the relative size</summary>
        public Size Size
        {
            get { return _bounds.Size; }
            // Resized is raised with null EventArgs. GridLayout recomputes its cell size from this
            // event.
            set
            {
                _bounds.Size = value;
                if (_Resized != null)
                    _Resized(this, null);
                Invalidate();
            }
        }

        /// <summary>Gets internal name, which is not used by the engine</summary>
        public string Name
        {
            get { return _name; }
            protected set { _name = value; }
        }

        /// <summary>Gets or sets a custom, undefined string value.</summary>
        public string Text
        {
            get { return _text; }
            // TextChanged and the redraw happen on every assignment, even when the value is
            // unchanged.
            set
            {
                _text = value;

                if (_TextChanged != null)
                    _TextChanged(this, null);

                Invalidate();
            }
        }


        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Raises and redraws only on an actual change. The new value is passed, boxed, as
                // the args.
                if (_enabled != value)
                {
                    _enabled = value;
                    if (_EnabledChanged != null)
                        _EnabledChanged(this, _enabled);
                    Invalidate();
                }
            }
        }
        /// <summary>Gets or sets custom data to attach to this element.</summary>
        public object Tag { get; set; }

        /// <summary>Gets or sets whether this element is visible or hidden</summary>
        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                Invalidate();
            }
        }

        /// <summary>Gets or sets the parent element. This property is managed by AddChild / RemoveChild in the UIContainer class.</summary>
        public UIContainer Parent { get; set; }

        public int Padding { get; set; }

        public int Margin { get; set; }

        //Get/set the font to use
        public Font Font
        {
            get { return _font; }
            // FontChanged receives the new Font as its args.
            set
            {
                _font = value;
                if (_FontChanged != null)
                    _FontChanged(this, _font);
                Invalidate();
            }
        }

        //Get/set the text format to use
        public StringFormat TextFormat
        {
            get { return _stringFormat; }
            set
            {
                _stringFormat = value;
                Invalidate();
            }
        }

        #endregion

        #region Public Mouse Events
        /// <summary>
        /// e is in the parent's coordinates, matching Bounds. Handlers get coordinates relative to
        /// this element: a tap at (50,40) on an element at (30,30) arrives as (20,10). A disabled
        /// element still returns itself, so it blocks the tap from reaching elements behind it.
        /// </summary>
        public virtual UIElement PreviewMouseDown(object sender, MouseEventArgs e)
        {
            if (HitTest(e.X, e.Y))
            {
                if (Enabled)
                {
                    MouseEventArgs childArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);
                    _MouseDown(this, childArgs);
                }
                return this;
            }
            return null;
        }

        /// <summary>
        /// Same hit rule as PreviewMouseDown. Clicked only follows if IsPushed is still set from an
        /// earlier press.
        /// </summary>
        public virtual UIElement PreviewMouseUp(object sender, MouseEventArgs e)
        {
            if (HitTest(e.X, e.Y))
            {
                if (Enabled)
                {
                    MouseEventArgs childArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);
                    _MouseUp(this, childArgs);
                }
                return this;
            }
            return null;
        }

        /// <summary>
        /// Same hit and coordinate rules as PreviewMouseDown.
        /// </summary>
        public virtual UIElement PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (HitTest(e.X, e.Y))
            {
                if (Enabled)
                {
                    MouseEventArgs childArgs = new MouseEventArgs(e.Button, 1, e.X - Location.X, e.Y - Location.Y, 0);
                    _MouseMove(this, childArgs);
                }
                return this;
            }
            return null;
        }
        #endregion

        #region Private Methods
        /// <summary>Gets whether a given position hits this element, adjusted for relative address (anything outside this rect will fail)</summary>
        private bool HitTest(int x, int y)
        {
            // Hidden elements never take input.
            if (!Visible)
            {
                return false;
            }

            if (ConsumesMouse)
                return Bounds.Contains(x, y);
            return false;
        }
        #endregion

        #region Protected
        protected bool CanFocus { get; set; }

        /// <summary>
        /// Redraws the screen-space rectangle. Bounds alone is parent-relative and would name the
        /// wrong area.
        /// </summary>
        public void Invalidate()
        {
            Visuals.RedrawRegion(ScreenBounds);
        }

        /// <summary>
        /// Draws a thin green border around the perimeter of this element's bounding rectangle. Used for debugging purposes.
        /// </summary>
        [Conditional("DrawBounds")]
        protected void DrawBounds()
        {
            Visuals.DrawBorder(Stock.Pens.Green, Bounds);
        }
        #endregion

        #region Fields

        /// <summary>
        /// Set by MouseDown and cleared by MouseUp.
        /// </summary>
        public bool IsPushed;
        public bool MouseOver;
        private Rectangle _bounds;
        private string _name;
        private string _text;
        private bool _visible;
        private bool _enabled;
        private Font _font;
        private StringFormat _stringFormat;

        #endregion
    }
}
