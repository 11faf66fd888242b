using System;
using System.IO;
using System.Collections.Generic;

using Gooey;

namespace PuddleUI2
{
    /// <summary>
    /// Class inherited by StudioLoadPage and StudioSavePage for shared file saving and loading.
    /// </summary>
    public class StudioIOPage : SelectionPage
    {
        /// <summary>
        /// Constructor basically.
        /// </summary>
        /// <param name="pageName">Name of the SelectionPage</param>
        /// <param name="path">Path of TML files</param>
        /// <param name="fileExtension">Extension of TML file</param>
        public StudioIOPage(string pageName, string path, string fileExtension)
            : base(pageName)
        {
            _path = path;
            _fileExtension = fileExtension;
            GetExistingFiles();
        }

        /// <summary>
        /// Common method for grabbing a list of existing files.
        /// </summary>
        protected void SharedShown()
        {
            GetExistingFiles();
            ListView.ShowSelection = false;
        }

        /// <summary>
        /// Defines an internal structure of existing files both on the SD card and user data folder.
        /// </summary>
        protected void GetExistingFiles()
        {
            //All the paths to all the *.tml files in the game folder path (followed by user folder path)
            _relPathFiles = new List<ListItem>();

            //Check for the existence of the directory -- no need to call this in the constructor if this method is run..
            if (!Directory.Exists(_path))
            {
                // Creates the folder on first use, so GetFiles below does not fail on a missing
                // folder.
                Directory.CreateDirectory(_path);
            }

            //Create a list of all existing files, which be (relative name) and (absolute name) 
            _fullPathFiles = Directory.GetFiles(_path, "*" + _fileExtension);

            //Array to store filenames from the paths stored in _PathFiles
            for (int i = 0; i < _fullPathFiles.Length; ++i)
            {
                string file = _fullPathFiles[i];
                // The name is the text after the last backslash or slash, cut at its first dot.
                // "\Songs\my.song.tml" lists as "my".
                string[] fileStrings = file.Split('\\', '/');
                string name = fileStrings[fileStrings.Length-1];
                string[] nameParts = name.Split('.');
                _relPathFiles.Add(new ListItem(nameParts[0], "icons/icon_studio_file.png"));
            }
            ListView.BoundData = _relPathFiles;
        }

        /// <summary>
        /// Returns true if this page already contains an existing file in the list with the given name.
        /// </summary>
        protected bool AlreadyExists(string requestedFileName)
        {
            // Compares with the shortened names using a case-sensitive string equality.
            for (int i = 0; i < _relPathFiles.Count; ++i)
            {
                if (_relPathFiles[i].Name == requestedFileName)
                    return true;
            }

            return false;
        }


        #region Protected Fields

        protected List<ListItem> _relPathFiles;
        protected string[] _fullPathFiles;

        /// <summary>Holds the path location of the files that are loaded/saved via this interface, minus the extension.</summary>
        private string _fileExtension;
        private string _path;
        #endregion

    }
}
