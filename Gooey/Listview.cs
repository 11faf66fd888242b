/*
 * Shows a list of ListItem objects as pages of buttons in a 5-by-2 grid, with a page-picker combo
 * box docked under it. BoundData computes the page count and fills the combo, and choosing a combo
 * entry sets CurrentPage, which writes names and icons into the cells and raises PageChanged.
 * Clicking a cell turns its page-relative Tag into an absolute SelectedIndex, which moves the
 * combo to that item's page and raises SelectedIndexChanged. _selectedButton and _selectedIndex
 * are shared by these paths so the checked cell follows the selection across page changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Gooey
{
    /// <summary>
    /// Represents a grid to display items in pages.
    /// </summary>
    public class Listview : UIContainer
    {
        /// <summary>
        /// Cell currently drawn as checked; cleared on each page change and reassigned when the
        /// selected item's page is shown again.
        /// </summary>
        private Button _selectedButton;
        private GridLayout _gridLayout;
        private ComboBox _comboPages;
        private List<ListItem> _items;


        private int _pageCount;
        /// <summary>
        /// Starts at -1, meaning no page has been drawn yet; BoundData's combo selection is what
        /// moves it to a real page.
        /// </summary>
        private int _currPage;
        /// <summary>
        /// Rows times columns of the grid, 10 with the 5-by-2 layout; every page and index
        /// calculation divides or multiplies by it.
        /// </summary>
        private int _itemsPerPage;
        private int _selectedIndex;
        private bool _showSelection;

        public Listview()
            : base()
        {
            int rows = 5;
            int cols = 2;
            _selectedButton = null;
            _pageCount = 0;
            _selectedIndex = 0;
            _currPage = -1;
            _showSelection = true;

            Size size = Resources.Skins["Grid"].Size;

            _gridLayout = new GridLayout();
            _gridLayout.Rows = rows;
            _gridLayout.Columns = cols;
            // Grid is exactly one skin cell per row and column, so it never scales the button
            // skins.
            _gridLayout.Size = new Size(size.Width * _gridLayout.Columns, size.Height * _gridLayout.Rows);
            // The extra 50 px below the grid leaves room for the page combo, which is docked to
            // the bottom.
            this.Size = new Size(size.Width * cols, (size.Height * rows) + 50);

            _comboPages = new ComboBox();
            _comboPages.Size = new Size(150, 42);
            _comboPages.SelectedIndexChanged += new EventHandler(_comboPages_SelectedIndexChanged);
            this.AddChild(_comboPages);

            Layout.CenterHorizontal(_comboPages);
            Layout.DockBottom(_comboPages, 0);
            _itemsPerPage = _gridLayout.Rows * _gridLayout.Columns;

            StringFormat tf = new StringFormat();
            tf.Alignment = StringAlignment.Near;
            tf.LineAlignment = StringAlignment.Center;

            for (int i = 0; i < _itemsPerPage; ++i)
            {
                Button btn = new Button(Resources.Skins["Grid"]);
                btn.TextFormat = tf;
                btn.Font = Gooey.Stock.Fonts.Small;
                btn.MouseDown += new MouseEventHandler(btnCell_MouseDown);
                btn.Visible = false;
                // Tag holds the cell's position within a page (0 to 9); btnCell_MouseDown adds it
                // to the page offset to get the item index.
                btn.Tag = i;
                _gridLayout.AddChild(btn);
            }
            AddChild(_gridLayout);
        }

        private EventHandler _selectedIndexChanged;
        public event EventHandler SelectedIndexChanged
        {
            // Synchronized accessors lock on this instance while adding or removing a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _selectedIndexChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _selectedIndexChanged -= value; }
        }

        private EventHandler _pageChanged;
        public event EventHandler PageChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _pageChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _pageChanged -= value; }
        }

        public object BoundData
        {
            set
            {
                _items = value as List<ListItem>;
                // Page count rounds up: 23 items with 10 per page gives 23 / 10 = 2, remainder 3,
                // so 3 pages.
                _pageCount = _items.Count / _itemsPerPage;
                if ((_items.Count % _itemsPerPage) > 0)
                    _pageCount++;

                _comboPages.Clear();
                for (int i = 1; i <= _pageCount; ++i)
                {
                    // Entries read "1 / 3", "2 / 3", "3 / 3"; the entry index equals the
                    // zero-based page number used by CurrentPage.
                    _comboPages.AddItem(i.ToString() + " / " + _pageCount);
                }
                // Grid contents change only through the combo's SelectedIndexChanged handler,
                // which sets CurrentPage.
                _comboPages.SelectedIndex = 0;

                // A single page (or none) needs no picker, so the combo is hidden.
                if (_pageCount > 1)
                    _comboPages.Visible = true;
                else
                    _comboPages.Visible = false;
            }
        }

        public int CurrentPage
        {
            get
            {
                return _currPage;
            }
            set
            {
                _currPage = value;

                // remove the selected buttton so that if
                // the user pages back to the page with the
                // selected button, the button will not
                // retain select state
                if (_selectedButton != null)
                {
                    _selectedButton.Checked = false;
                }
                
                // First item index of the page, e.g. page 2 starts at item 20.
                int startIndex = _currPage * _itemsPerPage;

                // Cells are filled column by column: the first column takes the first five items
                // of the page, the second column the next five.
                for (int col = 0; col < _gridLayout.Columns; ++col)
                {
                    for (int row = 0; row < _gridLayout.Rows; ++row)
                    {
                        Button c = _gridLayout.GetCell(row, col) as Button;

                        // Past the end of the list the cell is hidden; with 23 items, page 2 shows
                        // items 20 to 22 and hides the other 7 cells.
                        if (startIndex >= _items.Count)
                        {
                            c.Visible = false;
                        }
                        else
                        {
                            c.Visible = true;
                            c.Text = _items[startIndex].Name;
                            c.Icon = _items[startIndex].Icon;

                            // restore selected state
                            if (startIndex == _selectedIndex && ShowSelection)
                            {
                                c.Checked = true;
                                _selectedButton = c;
                            }
                        }
                        startIndex++;
                    }
                }

                // Notify dependents
                if (_pageChanged != null)
                {
                    // Raised after every assignment, including the same-page refresh done by
                    // SetItemText; the event args are null.
                    _pageChanged(this, null);
                }
            }
        }

        public bool ShowSelection
        {
            get
            {
                return _showSelection;
            }
            set
            {
                _showSelection = value;
                if (_selectedButton != null)
                {
                    // Only the tracked cell is rechecked or unchecked; other cells pick up the
                    // setting on the next page draw.
                    _selectedButton.Checked = _showSelection;
                }

            }
        }

        public int PageCount
        {
            get
            {
                return _pageCount;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                _selectedIndex = value;

                // A negative index clears the checked display and returns to the first page
                // without raising SelectedIndexChanged; ShowSelection stays false until it is set
                // again.
                if (_selectedIndex < 0)
                {
                    ShowSelection = false;
                    _comboPages.SelectedIndex = 0;
                }
                else
                {
                    // Integer division picks the item's page, e.g. index 23 goes to page 2.
                    _comboPages.SelectedIndex = _selectedIndex / _itemsPerPage; // current page
                
                    if (_selectedIndexChanged != null)
                        _selectedIndexChanged(this, null);
                }
            }
        }

        public void SetItemText(int index, string text)
        {
            _items[index].Name = text;
            // Reassigning the current page redraws all its cells so the new name appears.
            CurrentPage = CurrentPage; // Refresh

        }

        private void _comboPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            CurrentPage = _comboPages.SelectedIndex;
        }

        private void btnCell_MouseDown(object sender, MouseEventArgs e)
        {
            Button btn = sender as Button;

            // Uncheck the previous cell first so at most one cell looks selected.
            if (_selectedButton != null)
            {
                _selectedButton.Checked = false;
            }

            if (_showSelection)
                btn.Checked = true;
            _selectedButton = btn;

            // Page offset plus cell position, e.g. page 1 and Tag 3 gives index 13; the
            // SelectedIndex setter then also moves the combo to that page.
            this.SelectedIndex = (_currPage * _itemsPerPage) + (int)btn.Tag;
        }
    }
}
