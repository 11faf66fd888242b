/*
 * Lets the user save the current studio composition under a typed name. Showing the page opens the
 * on-screen keyboard, and picking an existing file reopens the keyboard prefilled with that file's
 * name. Enter with a non-empty name saves, but an existing name first raises an overwrite prompt
 * whose Yes result performs the save. A failed save deletes any partial file and reports low disk
 * space. Every keyboard command closes the page and hides the keyboard, and closing navigates back
 * to Studio.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Gooey;
using Caxixi;
using Caxixi.Utility;
using Path = Caxixi.Utility.Path;

namespace PuddleUI2
{
    public class StudioSavePage : StudioIOPage
    {
        /// <summary>
        /// The extension is appended only at save time, so _saveFileName and the paths built from
        /// it carry none.
        /// </summary>
        public static readonly string _fileExtension = ".cax";

        string _saveFileName;

        /// <summary>
        /// One delegate instance is kept and reused for both ShowKeyboard calls.
        /// </summary>
        KeyboardEventHandler _keyboardCmdHandler;
        
        public StudioSavePage()
            : base("StudioSavePage", Path.CaxFolder(), _fileExtension)
        {
            // set text appearing in the upper left corner
            Text = "Save Composition"; 
            
            GetExistingFiles();
            
            // attach event handlers
            this.ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            this.Shown += new EventHandler(StudioSavePage_Shown);
            this.Closed += new PageResultHandler(StudioSavePage_Closed);

            _keyboardCmdHandler = new KeyboardEventHandler(KeyboardCommandHandler);
        }

        private void StudioSavePage_Shown(object sender, EventArgs e)
        {
            SharedShown();
            
            Visuals.Root.ShowKeyboard("", _keyboardCmdHandler);
        }

        private void _messageBox_Closed(Page sender, PageResult result)
        {
            if (result == PageResult.Yes)
            {
                DoStudioSave(Path.CaxFolder() + _saveFileName);
            }
        }

        private void KeyboardCommandHandler(string text, Keys key)
        {
            // Only Enter with a typed name saves; any other key closes the page without saving
            // and hides the list highlight.
            if (key == Keys.Enter && !String.IsNullOrEmpty(text))
            {
                // The name is stored in a field because the overwrite prompt's Yes handler runs
                // later and rebuilds the path from it.
                _saveFileName = text;
                string fullpath = Path.CaxFolder() + _saveFileName;

                /// if the filename already exists; display a warning message
                if (AlreadyExists(_saveFileName))
                {
                    // if user clicks Yes, go ahead an save composition
                    CaxixiCore.OverWriteMsgBox("existing music file", _messageBox_Closed);
                }
                else // don't worry ... save it
                {
                    DoStudioSave(fullpath);
                }
            }
            else
            {
                this.ListView.ShowSelection = false;
            }
            // Close runs on every path, including right after the overwrite prompt is requested,
            // so a Yes save is driven by the prompt's callback rather than by this method.
            this.Close();
			
			Visuals.Root.HideKeyboard();
        }

        /// <summary>
        /// Any exception from the engine's save is treated as a full disk: the file at filename
        /// plus extension is removed if present, the low-space message is shown, and nothing is
        /// rethrown.
        /// </summary>
        private void DoStudioSave(string filename)
        {
            try
            {
                CaxixiCore.Engine.StudioSave(filename + _fileExtension);
            }
            catch (Exception)
            {
                if (File.Exists(filename + _fileExtension))
                    File.Delete(filename + _fileExtension);
                
                CaxixiCore.LowDiskSpaceMsgBox("user music file");
            }
        }
        
        private void StudioSavePage_Closed(Gooey.Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("Studio");
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = this.ListView.SelectedIndex;
            // Negative or out-of-range indexes are ignored. _relPathFiles is indexed with a bound
            // taken from _fullPathFiles, so the two arrays must stay the same length.
            if (index < this._fullPathFiles.Length && index >= 0)
            {
                this.ListView.ShowSelection = true;
                Visuals.Root.ShowKeyboard(_relPathFiles[ListView.SelectedIndex].Name, _keyboardCmdHandler);
            }
        }

        
    }
}
