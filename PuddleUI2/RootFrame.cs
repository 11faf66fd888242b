/*
 * Top-level frame that registers every application page, draws the shared background and routes
 * between pages. Two selection pages share the engine's sound list: one assigns a sound to a pulse
 * direction and the other to a composer track. Each reads its target from the page's Tag when
 * shown and writes the choice back to the engine on every selection change. Help pages sit in a
 * static table where several help names share one page through a translation map. Suspend and
 * Resume pass lifecycle changes to the studio page and the engine, guarded by a started flag.
 */
using System.Drawing;
using System.Windows.Forms;
using Caxixi;
using Caxixi.Motion;
using Gooey;
using Gooey.Stock;
using AlphaExample;
using System;
using System.Collections.Generic;

namespace PuddleUI2
{
    public class RootFrame : Frame
    {
        private SelectionPage _instrSelectionPage;
        private SelectionPage _trackInstrSelectionPage;

        /// <summary>
        /// Static and shared by all instances, this holds help pages keyed by name and is filled by
        /// SetupHelpPages. It stays null until then, and IsHelpPageExist treats null as having no
        /// pages.
        /// </summary>
        private static System.Collections.Hashtable _helpPages;
        /// <summary>
        /// Maps alias help names to canonical ones and is built lazily on the first
        /// HelpPageConverter call.
        /// </summary>
        private static System.Collections.Hashtable _helpTranslator;

        private Image _imgBackground;
        /// <summary>
        /// Starts true at construction, so Suspend and Resume each act only once per change of
        /// state and repeated calls do nothing.
        /// </summary>
        private bool _isStarted;

        public RootFrame()
        {
            _isStarted = true;
            this.Size = new Size(AppMetrics.ScreenWidth, AppMetrics.ScreenHeight);

            this.AddPage(new HomePage());
            this.AddPage(new InstrumentEditorPage());
            this.AddPage(new StudioPage());
            this.AddPage(new SettingsPage());
            this.AddPage(new AboutPage());
            this.AddPage(new LoadPresetPage(CaxixiCore.PresetList));
            this.AddPage(new SavePresetPage(CaxixiCore.UserPresetList));

            // The Shown and SelectedIndexChanged handlers unbox this page's Tag as a PulseType, so
            // whoever shows the page must set Tag to a PulseType first.
            _instrSelectionPage = new SelectionPage("InstrumentSoundSelection");
            _instrSelectionPage.ListView.BoundData = CaxixiCore.SoundList;
            _instrSelectionPage.Shown += new EventHandler(_instrSelectionPage_Shown);
            _instrSelectionPage.Closed += new PageResultHandler(selectionPage_Closed);
            _instrSelectionPage.ListView.SelectedIndexChanged += new EventHandler(ListView_SelectedIndexChanged);
            this.AddPage(_instrSelectionPage);

            // Before this page is shown, its Tag must hold the zero-based track index as an int.
            _trackInstrSelectionPage = new SelectionPage("TrackInstrumentSoundSelection", CaxixiCore.SoundList);
            _trackInstrSelectionPage.Shown += new EventHandler(_trackInstrSelectionPage_Shown);
            _trackInstrSelectionPage.Closed += new PageResultHandler(_trackInstrSelectionPage_Closed);
            _trackInstrSelectionPage.ListView.SelectedIndexChanged += new EventHandler(TrackSound_SelectedIndexChanged);
            this.AddPage(_trackInstrSelectionPage);

            SetupHelpPages();

            this.AddPage(new StudioLoadPage());
            this.AddPage(new StudioSavePage());
            this.AddPage(new StudioExportPage());

            this._imgBackground = Visuals.LoadImage("background_blue.png", null);
            // Navigation runs last, after every page and the background image are in place.
            this.NavigateTo("Home");
        }

        /// <summary>
        /// The name is translated first, so an alias such as StudioSavePageHelp reports true
        /// because StudioHelp is stored.
        /// </summary>
        public static bool IsHelpPageExist(string lookup)
        {
            if (_helpPages == null || lookup == null)
                return false;
            return _helpPages.ContainsKey(HelpPageConverter(lookup));
        }

        /// <summary>
        /// Returns the canonical help name for an alias, or the input unchanged when it is not an
        /// alias. For example, TrackInstrumentSoundSelectionHelp becomes
        /// InstrumentSoundSelectionHelp, while HomeHelp stays HomeHelp. A null lookup throws from
        /// Hashtable.ContainsKey.
        /// </summary>
        public static string HelpPageConverter(string lookup)
        {
            if (_helpTranslator == null)
            {
                _helpTranslator = new System.Collections.Hashtable();
                _helpTranslator.Add("TrackInstrumentSoundSelectionHelp", "InstrumentSoundSelectionHelp");
                _helpTranslator.Add("StudioLoadPageHelp", "StudioHelp");
                _helpTranslator.Add("StudioSavePageHelp", "StudioHelp");
                _helpTranslator.Add("StudioExportPageHelp", "StudioHelp");
            }
            if (_helpTranslator.ContainsKey(lookup))
                return _helpTranslator[lookup].ToString();
            return lookup;
        }

        /// <summary>
        /// Creates one HelpPage per canonical name and replaces any previous static table. Of the
        /// eleven names, the four aliases are skipped because their targets were added earlier in
        /// the list, which leaves seven pages.
        /// </summary>
        private void SetupHelpPages()
        {
            List<string> helpPageNames = new List<string>();
            helpPageNames.Add("HomeHelp");
            helpPageNames.Add("InstrumentEditorHelp");
            helpPageNames.Add("StudioHelp");
            helpPageNames.Add("StudioLoadPageHelp");
            helpPageNames.Add("StudioSavePageHelp");
            helpPageNames.Add("StudioExportPageHelp");
            helpPageNames.Add("SettingsHelp");
            helpPageNames.Add("LoadPresetHelp");
            helpPageNames.Add("SavePresetHelp");
            helpPageNames.Add("InstrumentSoundSelectionHelp");
            helpPageNames.Add("TrackInstrumentSoundSelectionHelp");
            _helpPages = new System.Collections.Hashtable();
            foreach (string pageName in helpPageNames)
            {
                // The check uses the translated name while the key stays the original, so each
                // alias must be listed after its target. An alias listed first would get its own
                // page, and its target would then get another.
                if (!_helpPages.ContainsKey(HelpPageConverter(pageName)))
                    _helpPages.Add(pageName, new HelpPage(pageName));
            }
            // Pages are added in the Hashtable's key order, which need not match the list order
            // above.
            System.Collections.ICollection keys = _helpPages.Keys;
            foreach (string pageName in keys)
                this.AddPage((HelpPage)_helpPages[pageName]);
        }

        public override void Render()
        {
            // The background is drawn first so the child pages rendered by the base class appear
            // over it.
            Visuals.DrawImage(_imgBackground, 0, 240);

            base.Render();
        }

        private void _wavPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("Studio");
        }

        private void _loadPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("Studio");
        }

        private void _trackInstrSelectionPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("Studio");
        }

        private void _helpPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavBack();
        }

        private void selectionPage_Closed(Page sender, PageResult result)
        {
            Visuals.Root.NavigateTo("InstrumentEditor");
        }

        private void _instrSelectionPage_Shown(object sender, EventArgs e)
        {
            // Unboxing Tag throws if it is not a PulseType, and a value with no case leaves the
            // previous title in place.
            PulseType InstrumentType = (PulseType)_instrSelectionPage.Tag;
            switch (InstrumentType)
            {
                case PulseType.ePulseBottom:
                    _instrSelectionPage.Text = "Sound Selection - Bottom";
                    break;
                case PulseType.ePulseTop:
                    _instrSelectionPage.Text = "Sound Selection - Top";
                    break;
                case PulseType.ePulseLeft:
                    _instrSelectionPage.Text = "Sound Selection - Left";
                    break;
                case PulseType.ePulseRight:
                    _instrSelectionPage.Text = "Sound Selection - Right";
                    break;
                case PulseType.ePulseDown:
                    _instrSelectionPage.Text = "Sound Selection - Down";
                    break;
                case PulseType.ePulseUp:
                    _instrSelectionPage.Text = "Sound Selection - Up";
                    break;
            }
            // Preselects the sound currently assigned to this direction so the list opens on it.
            _instrSelectionPage.ListView.SelectedIndex = CaxixiCore.Engine.GetInstrument(InstrumentType);
        }

        private void ListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            PulseType InstrumentType = (PulseType)_instrSelectionPage.Tag;
            int index = _instrSelectionPage.ListView.SelectedIndex;
            // The chosen sound is previewed and then assigned on every selection change, so moving
            // through the list both plays and commits each entry.
            CaxixiCore.Engine.PlayInstrumentSound(index);
            switch (InstrumentType)
            {
                case PulseType.ePulseBottom:
                    {
                        CaxixiCore.Engine.SetInstrumentBottom(index);
                        break;
                    }
                case PulseType.ePulseTop:
                    {
                        CaxixiCore.Engine.SetInstrumentTop(index);
                        break;
                    }
                case PulseType.ePulseLeft:
                    {
                        CaxixiCore.Engine.SetInstrumentLeft(index);
                        break;
                    }
                case PulseType.ePulseRight:
                    {
                        CaxixiCore.Engine.SetInstrumentRight(index);
                        break;
                    }
                case PulseType.ePulseDown:
                    {
                        CaxixiCore.Engine.SetInstrumentDown(index);
                        break;
                    }
                case PulseType.ePulseUp:
                    {
                        // The Up slot goes through the general SetInstrumentSound with its
                        // PulseType instead of a per-direction setter.
                        CaxixiCore.Engine.SetInstrumentSound(PulseType.ePulseUp, index);
                        break;
                    }
            } //switch
        }

        private void _trackInstrSelectionPage_Shown(object sender, EventArgs e)
        {
            /****************************************************************
             * 
             * Obtain & display the current value from the track.
             * 
             ****************************************************************/
            int trackIndex = (int)_trackInstrSelectionPage.Tag;
            // The title is one-based, so a Tag of 0 shows Track 1.
            _trackInstrSelectionPage.Text = String.Format("Instrument Sound - Track {0}", trackIndex + 1);
            // eNone is only the starting value: the engine overwrites it through ref, and its
            // numeric value becomes the list index directly.
            InstrumentSound instr = InstrumentSound.eNone;
            CaxixiCore.Engine.ComposerGetTrackInstrumentSound(trackIndex, ref instr);
            _trackInstrSelectionPage.ListView.SelectedIndex = (int)instr;
        }

        private void TrackSound_SelectedIndexChanged(object sender, EventArgs e)
        {
            int trackIndex = (int)_trackInstrSelectionPage.Tag;
            int index = _trackInstrSelectionPage.ListView.SelectedIndex;
            CaxixiCore.Engine.PlayInstrumentSound(index);
            // The list index is cast straight to InstrumentSound, which relies on the list order
            // matching the enum values, the same mapping used when the page is shown.
            InstrumentSound instr = (InstrumentSound)index;
            CaxixiCore.Engine.ComposerSetTrackInstrumentSound(trackIndex, instr);
            Page page = this.GetPage("Studio");
            // Refreshes the track's instrument button on the studio page so it shows the new
            // sound, and is skipped if no Studio page is registered.
            if (page != null)
                ((StudioPage)page).InvalidateTrackInstrumentButton(trackIndex);
        }

        private void presetListView_SelectedIndexChanged(object sender, EventArgs e)
        { }

        public void Close()
        {
        }

        public void Suspend()
        {
            if (_isStarted)
            {
                // The studio page is suspended before the engine.
                StudioPage studioPage = (StudioPage)this.GetPage("Studio");
                if (studioPage != null)
                    studioPage.Suspend();
                CaxixiCore.Engine.Suspend();
                _isStarted = false;
            }
        }

        public void Resume()
        {
            if (!_isStarted)
            {
                // This runs only after a matching Suspend, and a Resume while already started does
                // nothing.
                CaxixiCore.Engine.Resume();
                _isStarted = true;
            }
        }
    }

}
