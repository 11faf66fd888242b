/*
 * Hosts the app's screen as stacked layers and switches named pages into a content layer. The
 * constructor adds the content pane, status bar, navigation bar, a hidden keyboard pane and a
 * hidden popup pane, in that order. Containers draw children in list order and hit-test them from
 * the end, so the popup pane draws on top and gets input first while it is visible. NavigateTo
 * keeps one page in the content pane and records the previous name for NavBack. ShowPopup and
 * ShowKeyboard reveal panes that are hidden again from the Closed handlers of the pages they show.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Gooey
{
    public abstract class Frame : Canvas
    {
        public Frame()
        {
            Pages = new Dictionary<string, Page>();
            // One stored delegate lets popup_Closed detach exactly the handler that ShowPopup
            // attached.
            _popupClosedHandler = new PageResultHandler(popup_Closed);

            _contentPane = new Canvas();
            _contentPane.Location = new Point(0, 28);
            AddChild(_contentPane);

            _statusBar = new PuddleUI2.StatusBar();
            AddChild(_statusBar);

            _navigationBar = new PuddleUI2.NavigationBar();
            // The top edge is the screen height minus the bar's own height, which pins the bar to
            // the bottom of the screen.
            _navigationBar.Location = new Point(0, PuddleUI2.AppMetrics.ScreenHeight - _navigationBar.Size.Height);
            AddChild(_navigationBar);

            //Input pane (keyboard, etc)
            _keyboard = new TextInputDialog();
            _keyboard.Closed += new PageResultHandler(_keyboard_Closed);
            _inputPane = new Canvas();
            _inputPane.Visible = false;
            // At full-screen size the pane covers every layer beneath it once it is made visible.
            _inputPane.Size = new Size(PuddleUI2.AppMetrics.ScreenWidth, PuddleUI2.AppMetrics.ScreenHeight);

            //Final touch
            _inputPane.AddChild(_keyboard);
            AddChild(_inputPane);

            //Popup pane (dialog boxes, etc)
            _popupPane = new Canvas();
            _popupPane.Visible = false;
            _popupPane.Location = new Point(0, 0);
            _popupPane.Size = new Size(PuddleUI2.AppMetrics.ScreenWidth, PuddleUI2.AppMetrics.ScreenHeight);
            AddChild(_popupPane);

            _prevPage = "";
            _currPage = "";
        }

        /// <summary>
        /// Hides the input pane and detaches the client handler, so that a later ShowKeyboard
        /// caller is the only one receiving commands.
        /// </summary>
        void _keyboard_Closed(Page sender, PageResult result)
        {
            _inputPane.Visible = false;
            if (_keyboardClientCommandHandler != null)
            {
                _keyboard.CommandPressed -= _keyboardClientCommandHandler;
                _keyboardClientCommandHandler = null;
            }
        }

        /// <summary>
        /// Returns false and changes nothing unless the name maps to a non-null page. A null arg
        /// leaves the page's Tag as set by any earlier call, and Shown fires only after the page is
        /// attached.
        /// </summary>
        public bool NavigateTo(string pageName, object arg)
        {
            if (pageName != null && Pages.ContainsKey(pageName) && Pages[pageName] != null)
            {
                _contentPane.ClearChildren();
                _contentPane.AddChild(Pages[pageName]);

                // Calling NavBack twice in a row therefore switches back and forth between the
                // same two pages.
                _prevPage = _currPage;
                _currPage = pageName;

                //Check for valid arg to send
                if (arg != null)
                {
                    Pages[_currPage].Tag = arg;
                }
                Pages[_currPage].Show();

                _contentPane.Invalidate();

                return true;
            }
            return false;
        }


        public bool NavigateTo(string pageName)
        {
            return NavigateTo(pageName, null);
        }

        /// <summary>
        /// The result is ignored, so nothing happens if the previous name isn't a registered page.
        /// </summary>
        public void NavBack()
        {
            NavigateTo(_prevPage);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a page with the same Name is already
        /// registered.
        /// </summary>
        public void AddPage(Page page)
        {
            Pages.Add(page.Name, page);
        }

        public Page GetPage(string pageName)
        {
            return Pages[pageName];
        }

        public Page ActivePage
        {
            get { return Pages.ContainsKey(_currPage) ? Pages[_currPage] : null; }
        }

        /// <summary>
        /// Each call stacks another page in the pane; the first of them to close clears and hides
        /// the whole pane.
        /// </summary>
        public void ShowPopup(Page page)
        {
            _popupPane.AddChild(page);

            Layout.CenterHorizontal(page);
            Layout.CenterVertical(page);
            _popupPane.Visible = true;
            page.Closed += _popupClosedHandler;
        }

        public void ShowKeyboard(string text, KeyboardEventHandler commandHandler)
        {
            // A null handler leaves the keyboard hidden and its text unchanged.
            if (commandHandler != null)
            {
                _inputPane.Visible = true;
                // A client still attached from an earlier ShowKeyboard is detached first.
                _keyboard.CommandPressed -= _keyboardClientCommandHandler;
                _keyboardClientCommandHandler = commandHandler;

                _keyboard.CommandPressed += _keyboardClientCommandHandler;
                _keyboard.Text = text;
            }
        }

        public void HideKeyboard()
        {
            _keyboard.Text = "";
            // _keyboard_Closed, subscribed to the dialog's Closed event, is where the input pane
            // is hidden and the client handler is detached.
            _keyboard.Close();
        }

        private void _keyboard_Closed(object sender, EventArgs e)
        {

        }
        #region Private Event Handlers
        /// <summary>
        /// When the popup closes, make sure it disappears
        /// </summary>
        private void popup_Closed(Page sender, PageResult result)
        {
            // Removes every popup in the pane, not only the sender.
            _popupPane.ClearChildren();
            _popupPane.Visible = false;
            sender.Closed -= _popupClosedHandler;
        }

        #endregion



        #region Private Fields

        PageResultHandler _popupClosedHandler;

        private Canvas _contentPane;
        private Canvas _inputPane;
        private Canvas _popupPane;

        private TextInputDialog _keyboard;
        private KeyboardEventHandler _keyboardClientCommandHandler;

        #endregion

        #region Protected Fields
        public Dictionary<string, Page> Pages;

        public string _prevPage;
        public string _currPage;
        private PuddleUI2.NavigationBar _navigationBar;
        private PuddleUI2.StatusBar _statusBar;
        #endregion
    }
}
