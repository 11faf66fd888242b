/*
 * A page that lists items in a list view. A title label is kept equal to the page's Text, a page
 * counter follows the list's paging, and a Close button closes the page with PageResult.None.
 * Callers reach the list through ListView to bind data or react to selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Gooey
{
    public class SelectionPage:Page
    {
        Button _btnDone;
        Listview _listView;

        Label _lblTitle;
        Label _lblPage;

        public SelectionPage(string name) : this(name, null)
        {
        }
        
        /// <summary>
        /// A null list leaves the list view's data unbound.
        /// </summary>
        public SelectionPage(string name, List<ListItem> dataList)
            : base(name)
        {
            BackgroundImage = Resources.Images["selection_background.png"];
            Location = new Point(0, 15);
            _listView = new Listview();
            _listView.Location = new Point(0, 28);
            if (dataList!=null)
                _listView.BoundData = dataList;
            AddChild(_listView);

            Gooey.Layout.CenterHorizontal(_listView);

            _btnDone = new Button(Resources.Skins["Default"]);
            _btnDone.Text = "Close";
            _btnDone.Clicked += new EventHandler(_btnDone_Clicked);
            AddChild(_btnDone);

            Gooey.Layout.CenterHorizontal(_btnDone);
            Gooey.Layout.DockBottom(_btnDone, 31);

            //Page title
            _lblTitle = new Label();
            // Starts as the page name; SelectionPage_TextChanged replaces it whenever Text is set.
            _lblTitle.Text = name;
            _lblTitle.Font = Stock.Fonts.ArialBold;
            _lblTitle.Size = new Size(200, 15);
            _lblTitle.Location = new Point(10, 5);
            AddChild(_lblTitle);

            //Number of pages
            StringFormat pageFormat = new StringFormat();
            pageFormat.Alignment = StringAlignment.Far;
            pageFormat.LineAlignment = StringAlignment.Center;

            _lblPage = new Label();
            _lblPage.TextFormat = pageFormat;
            _lblPage.Size = new Size(40, 15);
            _lblPage.Location = new Point(0, 5);
            AddChild(_lblPage);
            Layout.DockRight(_lblPage, 9);
            

            TextChanged += new EventHandler(SelectionPage_TextChanged);
            _listView.PageChanged+=new EventHandler(_listView_PageChanged);
        }

        void _listView_PageChanged(object sender, System.EventArgs e)
        {
            Listview listSender = sender as Listview; //ListView
            // Shows one-based page numbers: CurrentPage 0 of 3 pages reads "1 / 3". The label
            // stays empty until the list first raises PageChanged.
            _lblPage.Text = string.Format("{0} / {1}", listSender.CurrentPage+1, listSender.PageCount);
        }

        void SelectionPage_TextChanged(object sender, EventArgs e)
        {
            _lblTitle.Text = Text;
        }

        public Listview ListView
        {
            get { return _listView; }
        }

        void _btnDone_Clicked(object sender, EventArgs e)
        {
            // Closes with PageResult.None, raising Closed for any subclass or caller that attached
            // to it.
            Close();
        }

    }
}
