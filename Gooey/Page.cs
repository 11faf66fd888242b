/*
 * A named 240 by 320 screen that raises Shown when shown and Closed with a result when closed,
 * drawing an optional background image behind its children.
 */
using System;

using Imaging;

namespace Gooey
{
    public class Page : Canvas
    {
        public Page(string name)
        {
            Name = name;
            Size = new System.Drawing.Size(240, 320);
            _pageResult = PageResult.None;
        }

        /// <summary>
        /// Raises Shown with null event arguments and changes no state.
        /// </summary>
        public void Show()
        {
            if (_Shown != null)
                _Shown(this, null);
        }

        public void Close()
        {
            Close(PageResult.None);
        }

        public void Close(PageResult result)
        {
            // The result is stored before Closed is raised, so handlers can read Result.
            _pageResult = result;
            if (_Closed != null)
                _Closed(this, result);
        }

        /// <summary>Get result used to close this page.</summary>
        public PageResult Result { get { return _pageResult; } }

        #region Events
        private PageResultHandler _Closed;
        private EventHandler _Shown;

        public event PageResultHandler Closed
        {
            add { _Closed += value; }
            remove { _Closed -= value; }
        }

        public event EventHandler Shown
        {
            add { _Shown += value; }
            remove { _Shown -= value; }
        }

        #endregion

        #region Public Methods
        public override void Render()
        {
            //Render the background if one was set
            if (BackgroundImage != null)
            {
                // The background is drawn before base.Render so that children appear over it.
                Visuals.DrawImage(BackgroundImage, Location.X, Location.Y);
            }
            base.Render();
        }
        #endregion

        #region Fields
        /// <summary>
        /// Starts as None and holds the last value given to Close.
        /// </summary>
        PageResult  _pageResult;
        #endregion

        #region Public Members
        public Imaging.IImage BackgroundImage;
        #endregion
    }
}
