/*
 * A selection page that lists saved compositions from the Caxixi folder. Picking one loads it
 * through the engine and closes the page. Closing, whether from a pick or from the Close button,
 * tells the Studio page to invalidate and navigates back to it.
 */
using System;
using System.IO;
using System.Windows.Forms;

using Gooey;


namespace PuddleUI2
{
    public class StudioLoadPage : StudioIOPage
    {
        public StudioLoadPage()
            : base("StudioLoadPage", Caxixi.Utility.Path.CaxFolder(), StudioSavePage._fileExtension)
        {
            Text = "Load Composition";
            GetExistingFiles();

            ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            Shown += new EventHandler(StudioLoadPage_Shown);
            Closed += new PageResultHandler(StudioLoadPage_Closed);
        }

        void StudioLoadPage_Shown(object sender, EventArgs e)
        {
            SharedShown();
        }

        void StudioLoadPage_Closed(Page sender, PageResult result)
        {
            //Notify the StudioPage that new composition has been loaded and interface needs to be redrawn
            Page page = Gooey.Visuals.Root.GetPage("Studio");
            if (page != null)
            {
                ((StudioPage)page).InvalidateAll();
            }

            Visuals.Root.NavigateTo("Studio");
        }

        void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int i = ListView.SelectedIndex;

            // Indexes outside the range 0 to file count minus one, such as -1, are ignored.
            if (!(i < _fullPathFiles.Length) || !(i >= 0))
                return;
            ListView.ShowSelection = true;

            CaxixiCore.Engine.StudioLoad(_fullPathFiles[i]);
            // Close raises Closed, so StudioLoadPage_Closed refreshes the Studio page and
            // navigates there.
            Close();

        }


    }
}
