using System;
using System.Collections.Generic;
using System.Text;
using Gooey;
using Caxixi;

namespace PuddleUI2
{
    /// <summary>
    /// Holds the single engine and the list data shared by the pages. Initialize must run before
    /// any page reads them.
    /// </summary>
    public static class CaxixiCore
    {
        /// <summary>
        /// Null until Initialize. StatusBar and SettingsPage read it in their constructors.
        /// </summary>
        public static CaxixiFacade Engine;

        // List of sound names for SoundsPage.
        // This list is initialized in CaxixiCore.Initialize().
        public static System.Collections.Generic.List<ListItem> SoundList;

        // List of preset instruments and user saved files for SaveFileViewer
        // This list is initialized in CaxixiCore.Initialize().
        public static System.Collections.Generic.List<ListItem> PresetList;

        // List of only user configuration files for FileViewer
        // This list is initialized in CaxixiCore.Initialize().
        public static System.Collections.Generic.List<ListItem> UserPresetList;


        //  Stub for messagebox callback
        private static void _mb_Closed(Page sender, PageResult result)
        {
            // DO NOTHING            
        }


        //  Creates messagebox informing user that
        //  a particular save operation could not be performed
        //  b/c the device is running out of disk space.
        public static void LowDiskSpaceMsgBox(string operation)
        {
            // Example: "user configuration" gives "Cannot save user configuration - low disk
            // space". The Ok box needs no follow-up, so its Closed handler does nothing.
            StringBuilder builder = new StringBuilder();
            Messagebox msgbx = new Messagebox(MessageboxType.Ok);
            msgbx.Closed += _mb_Closed;
            builder.Append("Cannot save ").Append(operation).Append(" - low disk space");
            msgbx.Text = builder.ToString();
            Visuals.Root.ShowPopup(msgbx);
        }


        //  Creates messagebox asking user if it is okay to
        //  overwrite a user configuration.
        //  'what' is the name of the user configuration trying to be overwritten
        public static void OverWriteMsgBox(string what, PageResultHandler handler)
        {
            // The caller's handler receives the Yes/No result and must act on it.
            StringBuilder builder = new StringBuilder();
            Messagebox msgbx = new Messagebox(MessageboxType.YesNo);
            msgbx.Closed += handler;
            builder.Append("Do you want to overwrite ").Append(what).Append("?");
            msgbx.Text = builder.ToString();
            Visuals.Root.ShowPopup(msgbx);
        }


        //  Initializes engine and lists
        public static void Initialize()
        {
            // Replaces any earlier engine and rebuilds every list from it.
            Engine = new CaxixiFacade();


            SoundList = new List<ListItem>();
            // Assumes InstrumentSound values 0 through 49. Each entry's icon comes from
            // "icons/Instruments/" plus the sound's image file.
            for (int index = 0; index < 50; index++)
            {
                InstrumentSound sound = (InstrumentSound)index;
                string description = Description.GetValue(sound);
                string image = ImageFile.GetValue(sound);
                SoundList.Add(new ListItem(description, "icons/Instruments/" + image));
            }


            UserPresetList = new List<ListItem>();
            // PresetList holds the locked presets first and then the custom entries. Custom item i
            // therefore sits at PresetList index NumPresetInstruments + i.
            PresetList = new List<ListItem>();

            //  Adds preset instruments to list AND may not be exported or saved
            for (int i = 0; i < Engine.NumPresetInstruments; i++)
            {
                string name = Engine.GetPresetName(i);
                PresetList.Add(new ListItem(name, "icons/icon_preset_locked.png"));
            }

            //  Adds custom instruments AND may be exported or saved
            for (int i = 0; i < Engine.NumCustom; i++)
            {
                string name = Engine.GetCustomInstrumentName(i);
                // Empty custom slots show as "-" so each slot keeps its position in the list.
                if (name == null)
                {
                    name = "-";
                }
                ListItem item = new ListItem(name, "icons/icon_preset.png");
                UserPresetList.Add(item);
                // The same ListItem object is shared by both lists, so a change to it shows in
                // both.
                PresetList.Add(item);
            }
        }

        /* This is called when the app exits to make sure the engine is shutdown */
        public static void Uninitialize()
        {
            // Any exception from Stop is reported to the user as a low-disk save failure.
            try
            {
                Engine.Stop();
            }
            catch (Exception)
            {
                // this can only be valid exception on app exit since all
                // serialization has been removed
                CaxixiCore.LowDiskSpaceMsgBox("user configuration");
            }
        }
    }
}
