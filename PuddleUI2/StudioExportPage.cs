/*
 * A file page built on StudioIOPage over the WAV folder that exports the current recording to a
 * .wav file named with the on-screen keyboard. When the page is shown, the keyboard opens empty;
 * picking a listed file reopens it pre-filled with that file's name. Enter with non-empty text
 * builds the path folder + name + ".wav" and asks for confirmation before overwriting an existing
 * name. Any other key, or Enter with an empty name, ends without exporting. The page closes and
 * hides the keyboard after every keyboard command, and closing navigates back to Studio.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Gooey;
using Imaging;
using Caxixi;
using Caxixi.Utility;

namespace PuddleUI2
{
    public class StudioExportPage : StudioIOPage
    {
        public static readonly string _fileExtension = ".wav";
        private string _exportFileName;
        private Gooey.KeyboardEventHandler _keyboardCmdHandler;
        public StudioExportPage() : 
            base("StudioExportPage", Caxixi.Utility.Path.WavFolder(), StudioExportPage._fileExtension)
        {
            Text = "Export as WAV";
            GetExistingFiles();
            ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            Shown += new EventHandler(StudioExportPage_Shown);
            Closed += new PageResultHandler(StudioExportPage_Closed);
            _keyboardCmdHandler = new Gooey.KeyboardEventHandler(KeyboardCommandHandler);
        }

        void StudioExportPage_Closed(Gooey.Page sender, Gooey.PageResult result)
        {
            Visuals.Root.NavigateTo("Studio");
        }

        void StudioExportPage_Shown(object sender, EventArgs e)
        {
            SharedShown();
            // Each showing of the page starts with an empty name.
            Visuals.Root.ShowKeyboard("", _keyboardCmdHandler);
        }

        private void DoStudioExport(string filename)
        {
            try
            {
                // On any exception, a partly written file is deleted if present and a
                // low-disk-space message is shown; the exception is not rethrown.
                CaxixiCore.Engine.ExportRecordingToWav(filename);
            }
            catch (Exception)
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
                CaxixiCore.LowDiskSpaceMsgBox("wav recording");
            }
        }

        void _messageBox_Closed(Gooey.Page sender, PageResult result)
        {
            // Only Yes exports; any other answer leaves the existing file as it was.
            if (PageResult.Yes == result)
            {
                DoStudioExport(Caxixi.Utility.Path.WavFolder()  + _exportFileName + StudioExportPage._fileExtension);
            }
        }
        void KeyboardCommandHandler(string text, Keys key)
        {
            if (key == Keys.Enter && !String.IsNullOrEmpty(text))                
            {
                // The name is kept in a field because an overwrite confirmation finishes later, in
                // _messageBox_Closed, which rebuilds the same path from it.
                _exportFileName = text;
                string path = Caxixi.Utility.Path.WavFolder() + _exportFileName + StudioExportPage._fileExtension;
                if (AlreadyExists(_exportFileName))
                {
                    CaxixiCore.OverWriteMsgBox("existing wav file", new PageResultHandler(_messageBox_Closed));
                }
                else
                {
                    DoStudioExport(path);
                }
            }
            else
            {
                // Cancel, or Enter with no text, removes the list highlight that picking a file
                // turned on.
                ListView.ShowSelection = false;
            }
            // This runs for every command, so the page closes even while an overwrite confirmation
            // is still open.
            Close();
            Visuals.Root.HideKeyboard();
        }

        void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = ListView.SelectedIndex;
            // Negative and out-of-range indexes are ignored, so clearing the selection does not
            // reopen the keyboard.
            if (selectedIndex < _fullPathFiles.Length && selectedIndex >= 0)
            {
                ListView.ShowSelection = true;
                // The keyboard is pre-filled with the chosen entry's Name, and the same command
                // handler is used as for a new name.
                Visuals.Root.ShowKeyboard(_relPathFiles[ListView.SelectedIndex].Name, _keyboardCmdHandler);
            }
        }       
    }
}
