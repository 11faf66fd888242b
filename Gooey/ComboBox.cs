using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Gooey
{
    /// <summary>
    /// Classic ComboBox
    /// </summary>
    public class ComboBox : UIContainer 
    {
        private List<Object> _items;
        private int _selectedIndex;

        private Button _btnLeft;
        private Button _btnRight;
        private Label _label;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ComboBox()
        {
            _selectedIndex = 0;
            _items = new List<Object>();

            // The arrows start disabled. Only a SelectedIndex assignment with more than one item
            // enables them.
            _btnLeft = new Button( Resources.Skins["LeftArrow"] );
            _btnLeft.Enabled = false;
            _btnLeft.MouseDown +=
                new System.Windows.Forms.MouseEventHandler( this._btnLeft_MouseDown );
            _btnRight = new Button( Resources.Skins["RightArrow"] );
            _btnRight.Enabled = false;
            _btnRight.MouseDown +=
                new System.Windows.Forms.MouseEventHandler( this._btnRight_MouseDown );
            _label = new Label();
            _label.TextFormat = Stock.TextFormats.Middle;

            AddChild( _btnLeft );
            AddChild( _btnRight );
            AddChild( _label );

            // These positions use the initial size. ComboBox_Resized redoes them when the size
            // changes.
            Layout.DockLeft( _btnLeft, 0 );
            Layout.DockRight( _btnRight, 0 );
            Layout.CenterHorizontal( _label );

            this.Resized += new System.EventHandler( this.ComboBox_Resized );
            this.TextChanged += new System.EventHandler( this.ComboBox_TextChanged );
            this.EnabledChanged += new UiEventHandler( ComboBox_EnabledChanged );
        }

        private void ComboBox_EnabledChanged( UIElement sender, object data )
        {
            _btnLeft.Enabled = _btnRight.Enabled = _label.Enabled = Enabled;
            // Re-assigning SelectedIndex restores the label and arrows, and also raises
            // SelectedIndexChanged.
            if (Enabled)
            {
                // Set the label text to what it was last time this object was Enabled.
                SelectedIndex = SelectedIndex;
            }
        }

        private void _btnRight_MouseDown( object sender, MouseEventArgs e )
        {
            SelectedIndex += 1;
        }

        private void _btnLeft_MouseDown( object sender, MouseEventArgs e )
        {
            SelectedIndex -= 1;
        }

        private void ComboBox_TextChanged( object sender, EventArgs e )
        {
            _label.Text = Text;
        }

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Get or set whether the ComboBox should show text or not.
        /// If this should be false then make sure each item can provide
        /// an icon suitable for display.
        /// </summary>
        public bool ShowText
        {
            get { return _label.Visible; }
            set { _label.Visible = value; }
        }

        /// <summary>
        /// Get or set which ListItem is active.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Clamped to 0..Count-1. With no items, any value becomes -1.
                _selectedIndex = value;
                if( _selectedIndex < 0 )
                    _selectedIndex = 0;
                else if( _selectedIndex >= _items.Count )
                    _selectedIndex = _items.Count - 1;

                // Left is enabled only above the first item, and Right only below the last.
                _btnLeft.Enabled = _selectedIndex > 0;
                _btnRight.Enabled = _selectedIndex < (_items.Count - 1);

                // SelectedIndexChanged fires on every assignment with items, even when the index
                // is unchanged. Its EventArgs is null.
                if( _items.Count > 0 )
                {
                    _label.Text = _items[_selectedIndex].ToString();
                    if( SelectedIndexChanged != null )
                    {
                        SelectedIndexChanged.Invoke( this, null );
                    }
                }
                else
                {
                    _label.Text = "";
                }
            }
        }

        /// <summary>
        /// Adds an item to the end of the list.
        /// </summary>
        /// <param name="item"></param>
        public void AddItem( object item )
        {
            // The label and arrows are not refreshed here. Set SelectedIndex after adding items.
            _items.Add( item );
        }

        /// <summary>
        /// Gets the number of items.
        /// </summary>
        public int ItemCount
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Clears the list of items.
        /// </summary>
        public void Clear()
        {
            // _selectedIndex, the label and the arrows keep their old values until SelectedIndex
            // is assigned again.
            _items.Clear();
        }

        private void ComboBox_Resized( object sender, EventArgs e )
        {
            // The label takes the width between the two arrows. Example: width 110 with 30-wide
            // arrows leaves 50.
            _label.Size = new Size(
                    Size.Width - _btnLeft.Size.Width * 2,
                    _btnLeft.Size.Height
                );
            Gooey.Layout.DockLeft( _btnLeft, 0 );
            Gooey.Layout.DockRight( _btnRight, 0 );
            Gooey.Layout.CenterHorizontal( _label );
        }
    }
}
