/*
 * A help page that loads several text pages for one screen from an XML file and lets the user step
 * through them with a combo box. The constructor builds the text label, title and page counter,
 * and then LoadContent parses the file into _contentRead. The combo is created only if parsing
 * finishes without an exception. Choosing a combo entry shows that entry's text and updates the
 * counter. Each Shown resets to the first text, Done returns through the root's NavBack, and on
 * any load failure the first text becomes an error message.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;

using Gooey;
using Stock = Gooey.Stock;

using System.Xml;

namespace PuddleUI2
{
    class HelpPage: Page
    {
        public static readonly string HelpPageStub = "Help";

        public HelpPage(string name)
            : base(name)
        {
            Location             = new Point(0, 10);
            BackgroundImage = Resources.Images["help_background.png"];

            // Holds the default content when the file has no entry for this name: one page reading
            // "<Empty>", and the combo then offers just "1 / 1".
            _contentRead = new string[1] { "<Empty>" };

            StringFormat format = new StringFormat();
            format.Alignment     = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;

            _labelHelpText           = new Label();
            _labelHelpText.TextBrush = Stock.Brushes.Black;
            _labelHelpText.TextFormat= format;
            _labelHelpText.Text      = _contentRead[0];
            // Within the 240 by 320 size set by Page, this gives a 220 by 280 text area.
            _labelHelpText.Size      = new Size(Size.Width - 20, Size.Height - 40);
            AddChild(_labelHelpText);

            //Center Text Horizontally
            Layout.DockTop(_labelHelpText, 30);
            Layout.CenterHorizontal(_labelHelpText);
            
            //Page title
            _lblTitle = new Label( );
            _lblTitle.Text = "Help";
            _lblTitle.Font = Stock.Fonts.ArialBold;
            _lblTitle.Size = new Size(200,15);
            _lblTitle.Location = new Point(10,5);
            AddChild(_lblTitle);

            //Number of pages
            StringFormat pageFormat = new StringFormat();
            pageFormat.Alignment     = StringAlignment.Far;
            pageFormat.LineAlignment = StringAlignment.Center;

            _lblPage = new Label();
            _lblPage.TextFormat = pageFormat;
            _lblPage.Size = new Size(40,15);
            AddChild(_lblPage);
            Layout.DockTop(_lblPage, 5);
            Layout.DockRight(_lblPage, 9);


            // Runs only after both labels exist, because the combo index handler it wires writes
            // to them.
            LoadContent(name);

            //"Done" button
            _done = new Button(Resources.Skins["Default"]);
            _done.Text = "Done";
            _done.Clicked += new EventHandler(_btnDone_Clicked);
            AddChild(_done);
            Layout.DockBottom(_done, 12);
            Layout.CenterHorizontal(_done);

            Shown += new EventHandler(HelpPage_Shown); 

        }

        private void LoadContent(string contentName)
        {
            int numberOfPages = 1;

            // The file is read from Resources/help/help.xml beside the running assembly. A missing
            // file or folder, or any other exception, is caught below and turned into a message in
            // the first text slot.
            try
            {
                //Get the help-page folder
                string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "/Resources/help/help.xml";

                //Check all Screen tags for their name. If one is the same as page's name,
                //grab the attribute of number of pages for that page's tut

                string screenNameElement = "ScreenName";
                int currentPageNumber = 0;

                _xmlReader = new XmlTextReader(filename);
                // With no resolver set, external resources such as DTDs named in the file are not
                // fetched.
                _xmlReader.XmlResolver = null;
                bool currentlyReading = true;
                bool pageFound = false;

                // Reading stops at the end of the file or once the matching entry's end tag has
                // been seen.
                while (_xmlReader.Read() && currentlyReading != false)
                {
                    switch (_xmlReader.NodeType)
                    {
                        //Note start of element tag, which would be "<ScreenName>"
                        case XmlNodeType.Element:
                            {
                                if (_xmlReader.Name == screenNameElement)
                                {
                                    // Attribute 0 is compared with the page name, and attribute 1
                                    // is parsed as that entry's page count; a count that doesn't
                                    // parse throws and is handled by the general catch.
                                    string gotName = _xmlReader.GetAttribute(0);
                                    if (gotName == contentName)
                                    {
                                        pageFound = true;
                                        string gotAttribute = _xmlReader.GetAttribute(1);
                                        numberOfPages = Int32.Parse(gotAttribute);
                                        _contentRead = new string[numberOfPages];
                                    }
                                    else
                                    {
                                        // Skips the whole non-matching entry, including its text.
                                        _xmlReader.Skip();
                                    }
                                }
                                break;
                            }
                        //Text is WHOLE TEXT WITHIN TAG
                        case XmlNodeType.Text:
                            {
                                if (pageFound)
                                {
                                    // Each text node of the matching entry fills the next slot
                                    // after its first two characters are dropped.
                                    _contentRead[currentPageNumber] = _xmlReader.Value.Substring(2);
                                    currentPageNumber++;
                                    if (currentPageNumber < numberOfPages)
                                    {
                                        // For every page except the last, Skip moves over the node
                                        // that follows this text, so an end tag there doesn't stop
                                        // the loop. After the last page, the next end tag does
                                        // stop it.
                                        _xmlReader.Skip();
                                    }
                                }
                                break;
                            }
                        //End of element tag, which would be "</ScreenName>"
                        case XmlNodeType.EndElement:
                            {
                                if (pageFound)
                                {
                                    currentlyReading = false;
                                }
                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                
                _comboPageNav = new ComboBox();
                _comboPageNav.Size = new Size(150, 42);
                for (int i = 1; i <= numberOfPages; ++i)
                {
                    // Entries read "1 / 3", "2 / 3" and "3 / 3" for a three-page entry, so combo
                    // index i maps to _contentRead[i].
                    _comboPageNav.AddItem(string.Format("{0} / {1}", i, numberOfPages));
                }
                _comboPageNav.SelectedIndexChanged += new EventHandler(_scrollPages_SelectedIndexChanged);
                _comboPageNav.SelectedIndex = 0;

                AddChild(_comboPageNav);
                Layout.DockBottom(_comboPageNav, 3);
                Layout.CenterHorizontal(_comboPageNav);
                
            }
            catch (System.IO.FileNotFoundException)
            {
                // The combo is built only after the loop, so a failure during reading leaves it
                // null, and HelpPage_Shown stops after setting the text.
                _contentRead[0] = "Unable to load help file!";

            }
            catch (System.IO.DirectoryNotFoundException)
            {
                _contentRead[0] = "Unable to find help directory!";
            }
            catch (System.Exception)
            {
                _contentRead[0] = "Help is currently unavailable.";
            }
            finally
            {
                // Closes the reader whether or not loading succeeded.
                if (_xmlReader != null) _xmlReader.Close();
            }
            

        }



        private void HelpPage_Shown(object sender, EventArgs e)
        {
            // Every showing starts again at the first page.
            _labelHelpText.Text = _contentRead[0];
            if (_comboPageNav == null)
                return;
            _comboPageNav.SelectedIndex = 0;
            // The counter shows the one-based position over the item count, for example "1 / 3".
            _lblPage.Text = string.Format("{0} / {1}", (_comboPageNav.SelectedIndex + 1), _comboPageNav.ItemCount);
        }

        #region Public Methods

        public override void Render()
        {
            base.Render();
        }
        #endregion

        #region Private Methods

        private void _btnDone_Clicked(object sender, EventArgs e)
        {
            // Returns to whichever page the root frame recorded as previous.
            Visuals.Root.NavBack();
        }

        private void _scrollPages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Combo entries and _contentRead slots both number numberOfPages, so the selected
            // index picks the matching text.
            _labelHelpText.Text = _contentRead[_comboPageNav.SelectedIndex];
            _lblPage.Text = string.Format("{0} / {1}", (_comboPageNav.SelectedIndex + 1), _comboPageNav.ItemCount);
        }
        #endregion

        #region Fields

        private Label _labelHelpText;
        private Button _done;
        private ComboBox _comboPageNav;
        private XmlTextReader _xmlReader;
        private string[] _contentRead;

        private Label _lblTitle;
        private Label _lblPage;
        #endregion
    }
}
