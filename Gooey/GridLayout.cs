/*
 * A container that sizes each added child to an equal grid cell and places it there, filling each
 * column from top to bottom before moving right.
 */
using System;
using System.Drawing;
using Imaging;

namespace Gooey
{
    public class GridLayout: UIContainer
    {
        #region Ctors

        public GridLayout()
        {
            _rows = 1;
            _cols = 1;
            Resized += new EventHandler(Grid_Resized);
        }

        /// <summary>
        /// Uses integer division: a 240 by 320 grid with 2 rows and 3 columns gets 80 by 160 cells.
        /// Setting Rows or Columns doesn't recompute this, so set them before Size.
        /// </summary>
        private void Grid_Resized(object sender, EventArgs e)
        {
            _cellSize.Height = Size.Height / _rows;
            _cellSize.Width = Size.Width / _cols;
        }
        #endregion

        #region Public Methods

        public override void AddChild(UIElement element)
        {
            // Child n goes to column n / rows and row n % rows. With 2 rows and 80 by 160 cells,
            // the fourth child (n = 3) lands at (80, 160).
            element.Location = new Point((Children.Count / _rows) * _cellSize.Width, (Children.Count % _rows) * _cellSize.Height);
            element.Size = new Size(_cellSize.Width, _cellSize.Height);
            base.AddChild(element);
        }


        public UIElement GetCell(int row, int col)
        {
            // Uses the same column-major order as AddChild.
            return Children[row + (col * _rows)];
        }
        #endregion

        #region Public Properties
        public int Rows
        {
            get { return _rows; }
            set { _rows = value; }
        }

        public int Columns
        {
            get { return _cols; }
            set { _cols = value; }
        }

        public IImage BackgroundImage
        {
            set { _imgBackground = value; }
        }
        #endregion

        #region Public Methods
        public override void Render()
        {
            if (_imgBackground != null)
            {
                Visuals.DrawImage(_imgBackground, Location.X, Location.Y);
            }
            base.Render();
        }
        #endregion

        #region Private Fields
        private IImage _imgBackground;
        private int     _rows;
        private int     _cols;

        private Size    _cellSize;
        #endregion
    }
}
