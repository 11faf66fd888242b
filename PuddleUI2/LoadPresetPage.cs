/*
 * Lists preset and custom instruments and loads whichever the user picks into the engine. It
 * remembers the last pick so it is reselected when the page is shown again. Closing the page
 * returns to the InstrumentEditor page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Caxixi;

using Gooey;

namespace PuddleUI2
{
    public class LoadPresetPage : SelectionPage
    {
        private int _lastLoaded;

        public LoadPresetPage(List<ListItem> presetList)
            : base("LoadPreset")
        {
            this.ListView.BoundData = presetList;
            this.ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);

            this.Text = "Load";
            Shown += new EventHandler(LoadPresetPage_Shown);
            Closed += new PageResultHandler(LoadPresetPage_Closed);
            
            // -1 means nothing has been loaded yet, so the first showing selects nothing.
            _lastLoaded = -1;
        }

        private void LoadPresetPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("InstrumentEditor");
        }

        private void LoadPresetPage_Shown(object sender, EventArgs e)
        {
            this.ListView.SelectedIndex = _lastLoaded;
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = this.ListView.SelectedIndex;
            // The list holds presets first, then customs. For example, with 10 presets, index 12
            // loads custom 2.
            if (index < CaxixiCore.Engine.NumPresetInstruments)
            {
                CaxixiCore.Engine.ChoosePreset(index);
            }
            else
            {
                CaxixiCore.Engine.ChooseCustom(index - CaxixiCore.Engine.NumPresetInstruments);
            }
            
            _lastLoaded = index;
            this.ListView.ShowSelection = true;
        }
    }
}
