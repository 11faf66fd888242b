/*
 * Builds and drives the studio screen against CaxixiCore.Engine: five track rows (instrument
 * button, mute badge, step Trackbar), tempo and beats combos, composer toggles, recorder buttons,
 * and Load/Save/Export. Every control starts from values read from the engine, and each handler
 * writes the user's change back. UpdateButtonsComposerPlaying and UpdateButtonsRecorderRunning
 * lock or unlock whole control groups so composer playback and the recorder are not driven at
 * once. The public Invalidate methods re-read engine state into the controls, and Suspend stops
 * whatever is running.
 */
using System;
using Gooey;
using System.Windows.Forms;
using Caxixi;
using System.Drawing;
using Button = Gooey.Button;
using ComboBox = Gooey.ComboBox;

namespace PuddleUI2
{
    class StudioPage : Gooey.Page
    {
        const int _trackCount = 5;
        /// <summary>
        /// Tempo choices run from 30 to 240 BPM in steps of _tempoIncrement.
        /// </summary>
        const int _tempoStart = 30;
        const int _tempoEnd = 240;
        /// <summary>
        /// Default step, replaced by the engine's TempoIncrement in CreateComposerControls before
        /// any tempo index is computed.
        /// </summary>
        int _tempoIncrement = 2;
        /// <summary>
        /// Beat choices run from 1 to 8; combo index is beats minus 1.
        /// </summary>
        const int _beatsStart = 1;
        const int _beatsEnd = 8;

        Imaging.IImage _imgBackground;

        Button[] _trackButtons;
        Picture[] _muteBadge;
        GridLayout _trackControlGridLayout;
        Button[] _trackControlButtons;
        /// <summary>
        /// Track whose control popup was opened last; the Sound, Mute and Clear actions act on this
        /// index.
        /// </summary>
        int _selectedTrackIndex;
        Trackbar[] _trackBars;

        ComboBox _tempoComboBox;
        ComboBox _beatsComboBox;

        ToggleButton _btnLooper;
        ToggleButton _btnMetronome;
        ToggleButton _btnComposerPlay;

        /// <summary>
        /// Local copies of the engine's metronome and backing-loop flags, read by
        /// UpdateComposerStartButtonEnabled.
        /// </summary>
        bool _MetronomeOn = false;
        bool _BackLoopOn = false;
        /// <summary>
        /// True only after ComposerPlay succeeded from this page and until a ComposerStop succeeds.
        /// </summary>
        bool _BackLoopPlaying = false;

        ToggleButton _btnRecord;
        ToggleButton _btnPlay;
        ToggleButton _btnStop;

        Button _btnLoad;
        Button _btnSave;
        Button _btnExport;

        public StudioPage() : base("Studio")
        {
            _imgBackground = Gooey.Resources.Images["menu_background.png"];
            // These cached flags must be set before CreateComposerControls, because
            // UpdateComposerStartButtonEnabled reads them to decide whether the composer play
            // button starts enabled.
            _BackLoopOn = CaxixiCore.Engine.ComposerBackingLoopFlag;
            _MetronomeOn = CaxixiCore.Engine.ComposerMetronomeFlag;

            // Track rows come first so every control touched by the two UpdateButtons methods
            // exists once construction ends.
            CreateTrackControls();
            CreateComposerControls();

            int x = 11;
            int y = 3;
            // Buttons are one Default skin wide plus a 4 px gap, so Load, Save and Export sit side
            // by side from x = 11.
            int w = Resources.Skins["Default"].Size.Width + 4;

            _btnLoad = new Gooey.Button(Gooey.Resources.Skins["Default"]);
            _btnLoad.Text = "Load";
            _btnLoad.Location = new Point(x, y);
            _btnLoad.Clicked += new EventHandler(FileButton_Clicked);
            this.AddChild(_btnLoad);

            x += w;
            _btnSave = new Gooey.Button(Gooey.Resources.Skins["Default"]);
            _btnSave.Text = "Save";
            _btnSave.Location = new Point(x, y);
            _btnSave.Clicked += new EventHandler(FileButton_Clicked);
            this.AddChild(_btnSave);

            x += w;
            _btnExport = new Gooey.Button(Gooey.Resources.Skins["Default"]);
            _btnExport.Text = "Export";
            _btnExport.Location = new Point(x, y);
            // Export is only offered when the recorder holds something.
            _btnExport.Enabled = !CaxixiCore.Engine.RecorderRecordingEmpty();
            _btnExport.Clicked += new EventHandler(FileButton_Clicked);
            this.AddChild(_btnExport);
        }

        private void CreateComposerControls()
        {
            int w = 122;
            int h = 42;
            int x = 0;
            int y = 245;

            int tempoValue = 0;
            // Engine returns the current tempo through the ref argument.
            CaxixiCore.Engine.ComposerGetTempo(ref tempoValue);

            _tempoIncrement = CaxixiCore.Engine.TempoIncrement;

            _tempoComboBox = new Gooey.ComboBox();
            // Shifted 2 px left, so the combo starts at x = -2.
            _tempoComboBox.Location = new Point(x - 2, y);
            _tempoComboBox.Size = new System.Drawing.Size(w, h);
            for (int i = _tempoStart; i <= _tempoEnd; i += _tempoIncrement)
            {
                _tempoComboBox.AddItem(i.ToString() + " BPM");
            }
            // Index is the tempo's position in the list, e.g. 120 BPM with a step of 2 gives (120
            // - 30) / 2 = 45, the "120 BPM" entry; the handler is attached only afterwards, so
            // this initial selection cannot reach _tempoComboBox_SelectedIndexChanged.
            _tempoComboBox.SelectedIndex = (tempoValue - _tempoStart) / _tempoIncrement;
            _tempoComboBox.SelectedIndexChanged += new EventHandler(_tempoComboBox_SelectedIndexChanged);
            this.AddChild(_tempoComboBox);

            // Beats combo sits directly right of the tempo combo.
            x += _tempoComboBox.Size.Width;

            int beatsValue = 0;
            CaxixiCore.Engine.ComposerGetBeats(ref beatsValue);

            _beatsComboBox = new ComboBox();
            _beatsComboBox.Location = new Point(x, y);
            _beatsComboBox.Size = new System.Drawing.Size(w, h);
            for (int i = _beatsStart; i <= _beatsEnd; i++)
            {
                string suffix = " Beats";
                if (i == 1)
                    suffix = " Beat";

                _beatsComboBox.AddItem(i.ToString() + suffix);
            }
            // Beats 1 maps to index 0; as with tempo, the change handler is attached after this.
            _beatsComboBox.SelectedIndex = beatsValue - 1;
            _beatsComboBox.SelectedIndexChanged += new EventHandler(_beatsComboBox_SelectedIndexChanged);
            this.AddChild(_beatsComboBox);

            // Toggle row starts just below the combos.
            y += _tempoComboBox.Size.Height;

            x = 5;
            // Horizontal step between the toggle buttons is the Square skin's height.
            int iconW = Gooey.Resources.Skins["Square"].Size.Height;

            _btnMetronome = new Gooey.ToggleButton(Resources.ToggleSkins["Metronome"]);
            _btnMetronome.Location = new Point(x, y);
            // Metronome state changes on MouseDown; the button's Checked value is set from the
            // engine flag.
            _btnMetronome.MouseDown += new MouseEventHandler(_metronomeToggleButton_MouseDown);
            _btnMetronome.Checked = CaxixiCore.Engine.ComposerMetronomeFlag;

            this.AddChild(_btnMetronome);

            x += iconW;

            _btnLooper = new Gooey.ToggleButton(Resources.ToggleSkins["Looper"]);
            _btnLooper.Location = new Point(x, y);
            _btnLooper.Clicked += new EventHandler(_backLoopToggleButton_Clicked);
            // Backing-loop state changes in the MouseDown handler; the Clicked handler has an
            // empty body.
            _btnLooper.MouseDown += new MouseEventHandler(_backLoopToggleButton_MouseDown);
            _btnLooper.Checked = CaxixiCore.Engine.ComposerBackingLoopFlag;
            this.AddChild(_btnLooper);

            x += iconW;

            _btnComposerPlay = new Gooey.ToggleButton(Resources.ToggleSkins["Play"]);
            _btnComposerPlay.Location = new Point(x, y);
            _btnComposerPlay.Clicked += new EventHandler(_composerStartButton_Clicked);
            _btnComposerPlay.MouseDown += new MouseEventHandler(_composerStartButton_MouseDown);
            // Uses the flags cached in the constructor, so the button starts enabled only if the
            // metronome or backing loop is already on.
            UpdateComposerStartButtonEnabled();
            this.AddChild(_btnComposerPlay);

            x += iconW;
            x += 25; // right-align next three buttons

            _btnRecord = new Gooey.ToggleButton(Resources.ToggleSkins["Rec"]);
            _btnRecord.Location = new Point(x, y);
            _btnRecord.Clicked += new EventHandler(_recordButton_Clicked);
            this.AddChild(_btnRecord);

            x += iconW;

            _btnPlay = new Gooey.ToggleButton(Resources.ToggleSkins["Play"]);
            _btnPlay.Location = new Point(x, y);
            _btnPlay.Clicked += new EventHandler(_playButton_Clicked);
            // Playback of the user recording needs a non-empty recording.
            _btnPlay.Enabled = !CaxixiCore.Engine.RecorderRecordingEmpty();
            this.AddChild(_btnPlay);

            x += iconW;

            _btnStop = new Gooey.ToggleButton(Resources.ToggleSkins["Stop"]);
            _btnStop.Location = new Point(x, y);
            _btnStop.Clicked += new EventHandler(_stopButton_Clicked);
            // Stop is enabled only while the recorder runs, by UpdateButtonsRecorderRunning(true).
            _btnStop.Enabled = false;
            this.AddChild(_btnStop);
        }

        /// <summary>
        /// While the composer plays, everything except the composer play button is disabled,
        /// leaving that button usable to stop playback; stop stays disabled either way.
        /// </summary>
        void UpdateButtonsComposerPlaying(bool iState)
        {
            bool enableState = !iState;

            _tempoComboBox.Enabled = enableState;
            _beatsComboBox.Enabled = enableState;
            _btnMetronome.Enabled = enableState;
            _btnLooper.Enabled = enableState;
            _btnRecord.Enabled = enableState;
            _btnStop.Enabled = false;

            // Keeps the play toggle's look in step with the playing state.
            _btnComposerPlay.Checked = iState;

            for (int i = 0; i < _trackCount; ++i)
            {
                _trackButtons[i].Enabled = enableState;
                _trackBars[i].Enabled = enableState;
            }

            _btnLoad.Enabled = enableState;
            _btnSave.Enabled = enableState;

            if (iState)
            {
                _btnPlay.Enabled = false;
                _btnExport.Enabled = false;
            }
            else
            {
                // After composer playback ends, play and export come back only if a recording
                // exists.
                bool empty = CaxixiCore.Engine.RecorderRecordingEmpty();
                _btnPlay.Enabled = !empty;
                _btnExport.Enabled = !empty;
            }
        }

        /// <summary>
        /// While the recorder records or plays, only stop stays enabled; when it stops, stop is
        /// disabled and the rest is re-enabled.
        /// </summary>
        void UpdateButtonsRecorderRunning(bool iState)
        {
            bool enableState = !iState;

            _tempoComboBox.Enabled = enableState;
            _beatsComboBox.Enabled = enableState;
            _btnMetronome.Enabled = enableState;
            _btnLooper.Enabled = enableState;
            
            // Composer play is not simply re-enabled: its enable state is rebuilt from the
            // metronome and backing-loop flags.
            if (enableState)
                UpdateComposerStartButtonEnabled();
            else
                _btnComposerPlay.Enabled = false;

            _btnRecord.Enabled = enableState;
            // Stop is usable exactly while the recorder runs.
            _btnStop.Enabled = iState;

            for (int i = 0; i < _trackCount; ++i)
            {
                _trackButtons[i].Enabled = enableState;
                _trackBars[i].Enabled = enableState;
            }

            _btnLoad.Enabled = enableState;
            _btnSave.Enabled = enableState;

            if (iState)
            {
                _btnPlay.Enabled = false;
                _btnExport.Enabled = false;
            }
            else
            {
                bool empty = CaxixiCore.Engine.RecorderRecordingEmpty();
                _btnPlay.Enabled = !empty;
                _btnExport.Enabled = !empty;
            }
        }

        #region Event Handlers

        void _backLoopToggleButton_MouseDown(object sender, MouseEventArgs e)
        {
            // The local flag flips even without an engine; unlike the metronome handler, only the
            // write to the engine depends on it.
            if (_BackLoopOn)
                _BackLoopOn = false;
            else
                _BackLoopOn = true;

            if (CaxixiCore.Engine != null)
            {
                CaxixiCore.Engine.ComposerBackingLoopFlag = _BackLoopOn;
            }

            _btnLooper.Checked = _BackLoopOn;
            // Turning the backing loop off can leave composer play with nothing to play, so its
            // enable state is rebuilt.
            UpdateComposerStartButtonEnabled();
        }

        void _composerStartButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (CaxixiCore.Engine != null)
            {
                // The same button starts and stops composer playback depending on
                // _BackLoopPlaying.
                if (_BackLoopPlaying)
                {
                    // State and controls change only when the engine reports that the stop
                    // succeeded.
                    if (CaxixiCore.Engine.ComposerStop())
                    {
                        _BackLoopPlaying = false;
                        UpdateButtonsComposerPlaying(false);
                    }
                }
                else
                {
                    try
                    {
                        if (CaxixiCore.Engine.ComposerPlay())
                        {
                            _BackLoopPlaying = true;
                            UpdateButtonsComposerPlaying(true);
                        }
                    }
                    catch (System.Exception)
                    {
                        CaxixiCore.LowDiskSpaceMsgBox("backing loop");
                        UpdateButtonsComposerPlaying(false);
                    }
                }

                // Resync the toggle with the real state, so a failed start leaves it unchecked.
                _btnComposerPlay.Checked = _BackLoopPlaying;
            }
        }

        void _metronomeToggleButton_MouseDown(object sender, MouseEventArgs e)
        {
            if (CaxixiCore.Engine != null)
            {
                // Nothing toggles without an engine, but the composer play enable state is still
                // rebuilt below.
                _MetronomeOn = !_MetronomeOn;
                CaxixiCore.Engine.ComposerMetronomeFlag = _MetronomeOn;
                _btnMetronome.Checked = _MetronomeOn;
            }

            UpdateComposerStartButtonEnabled();
        }

        public void InvalidateBeats()
        {
            int beats = 0;
            CaxixiCore.Engine.ComposerGetBeats(ref beats);

            // Beats 1 to 8 map to indices 0 to 7, the same mapping used when the combo was built.
            _beatsComboBox.SelectedIndex = beats - 1;
        }

        public void InvalidateTempo()
        {
            int tempo = 0;
            CaxixiCore.Engine.ComposerGetTempo(ref tempo);
            // Same (tempo - 30) / step mapping as in CreateComposerControls.
            _tempoComboBox.SelectedIndex = (tempo - _tempoStart) / _tempoIncrement;
        }

        public void InvalidateTrackInstrumentButton(int iTrackIndex)
        {
            // Indices of 5 or more are ignored.
            if (iTrackIndex >= _trackCount)
                return;

            bool mute = false;
            CaxixiCore.Engine.ComposerGetTrackMuteFlag(iTrackIndex, ref mute);

            InstrumentSound sound = new InstrumentSound();
            CaxixiCore.Engine.ComposerGetTrackInstrumentSound(iTrackIndex, ref sound);
            // Icon path comes from the engine's current instrument sound for the track.
            _trackButtons[iTrackIndex].Icon = "icons/Instruments/" + ImageFile.GetValue(sound);

            // Badge visibility follows the engine's mute flag for the track.
            _muteBadge[iTrackIndex].Visible = mute;
        }

        public override void Render()
        {
            // Background is drawn at the page's location before base.Render, so child controls
            // appear on top of it.
            Visuals.DrawImage(_imgBackground, Location.X, Location.Y);
            base.Render();
        }

        public void InvalidateTrack(int iTrackIndex)
        {
            if (iTrackIndex >= _trackCount)
                return;

            int beatCount = 0;
            CaxixiCore.Engine.ComposerGetBeats(ref beatCount);

            int tickCount = 0;
            CaxixiCore.Engine.ComposerGetTicks(ref tickCount);

            // One slot per step, e.g. 4 beats of 4 ticks gives 16 slots, which the engine fills.
            int[] track = new int[beatCount * tickCount];
            CaxixiCore.Engine.ComposerGetTrack(iTrackIndex, track);

            // Trackbar is rebuilt with the new step count and values.
            _trackBars[iTrackIndex].InitializeTrack(beatCount * tickCount, track);
        }

        public void InvalidateAll()
        {
            for (int i = 0; i < _trackCount; ++i)
            {
                InvalidateTrackInstrumentButton(i);
                InvalidateTrack(i);
            }

            InvalidateBeats();
            InvalidateTempo();

            // Resets controls to the idle recorder layout, which also re-derives play, export and
            // composer play from engine state.
            UpdateButtonsRecorderRunning(false);
        }

        void FileButton_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;

            // Dispatch is by button text, so renaming a button's Text changes which page it opens.
            if (btn.Text.CompareTo("Load") == 0)
            {
                Visuals.Root.NavigateTo("StudioLoadPage");
            }
            else if (btn.Text.CompareTo("Save") == 0)
            {
                Visuals.Root.NavigateTo("StudioSavePage");
            }
            else if (btn.Text.CompareTo("Export") == 0)
            {
                // Rechecked here because the recording may have been cleared since the button was
                // enabled.
                if (!CaxixiCore.Engine.RecorderRecordingEmpty())
                    Visuals.Root.NavigateTo("StudioExportPage");
            }
        }

        private void CreateTrackControls()
        {
            // Square skin width as read from the skins; the layout below uses each track button's
            // own Size instead.
            int selectW = Resources.Skins["Square"].Size.Width;

            int beatCount = 0;
            CaxixiCore.Engine.ComposerGetBeats(ref beatCount);

            int tickCount = 0;
            CaxixiCore.Engine.ComposerGetTicks(ref tickCount);

            int x = 3;
            int y = 45;
            int w = 0;
            int h = 0;

            _trackButtons = new Button[_trackCount];

            _trackBars = new Trackbar[_trackCount];

            _muteBadge = new Picture[_trackCount];
            for (int index = 0; index < _trackCount; ++index)
            {
                // track button
                _trackButtons[index] = new Button(Resources.Skins["Square"]);
                _trackButtons[index].Location = new Point(x, y);
                _trackButtons[index].Tag = index;

                InstrumentSound sound = new InstrumentSound();
                CaxixiCore.Engine.ComposerGetTrackInstrumentSound(index, ref sound);
                _trackButtons[index].Icon = "icons/Instruments/" + ImageFile.GetValue(sound);
                _trackButtons[index].IconOffset = new Point(-4, -4);

                _trackButtons[index].Clicked += new EventHandler(_trackButton_Clicked);
                AddChild(_trackButtons[index]);

                bool mute = false;
                CaxixiCore.Engine.ComposerGetTrackMuteFlag(index, ref mute);

                // create mute track badge
                _muteBadge[index] = new Picture(Resources.Images["studio_track_mute.png"]);
                // Badge overlaps the track button's top-left corner by 4 px and is marked not to
                // consume mouse input.
                _muteBadge[index].Location = new Point(_trackButtons[index].Location.X - 4, _trackButtons[index].Location.Y - 4);
                _muteBadge[index].ConsumesMouse = false;
                _muteBadge[index].Visible = mute;
                AddChild(_muteBadge[index]);

                // track
                int[] track = new int[beatCount * tickCount];
                CaxixiCore.Engine.ComposerGetTrack(index, track);

                _trackBars[index] = new Trackbar();
                _trackBars[index].InitializeTrack(beatCount * tickCount, track);
                // Trackbar sits 7 px right of its track button and 4 px lower.
                _trackBars[index].Location = new Point(x + _trackButtons[index].Size.Width + 7, y + 4);
                // The Tag carries the track index that _trackBar_TickToggled reads back.
                _trackBars[index].Tag = index;
                _trackBars[index].TickToggled += new TickEventHandler(_trackBar_TickToggled);
                AddChild(_trackBars[index]);

                // Each row is one track button tall plus 4 px, starting at y = 45.
                y += _trackButtons[index].Size.Height + 4;

            }

            // create track control buttons
            w = 129;
            h = 43;
            int buttonCount = 3;

            // Popup of three track actions in one row, 129 by 43 px.
            _trackControlGridLayout = new GridLayout();
            _trackControlGridLayout.Columns = buttonCount;
            _trackControlGridLayout.Rows = 1;
            // Parked at the right screen edge and hidden until a track button opens it.
            _trackControlGridLayout.Location = new Point(AppMetrics.ScreenWidth, 0);
            _trackControlGridLayout.Size = new Size(w, h);
            _trackControlGridLayout.BackgroundImage = Gooey.Visuals.LoadImage("studio_popup_bg.png");
            _trackControlGridLayout.Visible = false;

            _trackControlButtons = new Gooey.Button[buttonCount];
            for (int btnIndex = 0; btnIndex < buttonCount; ++btnIndex)
            {
                _trackControlButtons[btnIndex] = new Gooey.Button();
                // Each action button is a 43 px square.
                _trackControlButtons[btnIndex].Size = new Size(h, h);
                _trackControlButtons[btnIndex].Clicked += new EventHandler(_trackButtonControl_Clicked);
                _trackControlGridLayout.AddChild(_trackControlButtons[btnIndex]);
            }

            // These Tag strings are the cases _trackButtonControl_Clicked switches on.
            _trackControlButtons[0].Tag = "Sound";
            _trackControlButtons[0].Icon = "studio_track_sound.png";
            _trackControlButtons[1].Tag = "Mute";
            _trackControlButtons[1].Icon = "studio_track_mute.png";
            _trackControlButtons[2].Tag = "Clear";
            _trackControlButtons[2].Icon = "studio_track_clear.png";

            AddChild(_trackControlGridLayout);
        }

        void _trackBar_TickToggled(Trackbar sender, int index, int value)
        {
            int trackIndex = (int)sender.Tag;
            // index is the step within the track and value its new setting, written straight to
            // the engine.
            CaxixiCore.Engine.ComposerSetBeatValue(trackIndex, index, value);
        }

        void _trackButton_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            int index = (int)btn.Tag;

            // Clicking the same track while its popup is open closes the popup.
            if (_trackControlGridLayout.Visible && index == _selectedTrackIndex)
            {
                _trackControlGridLayout.Visible = false;
                return;
            }

            _selectedTrackIndex = index;

            int x, y;
            // Popup opens 5 px right of the clicked button and 3 px above its top edge.
            x = btn.Bounds.Right + 5;
            y = btn.Bounds.Top - 3;

            // Hidden before moving and shown again, so it does not appear at the old spot.
            _trackControlGridLayout.Visible = false;
            _trackControlGridLayout.Location = new Point(x, y);
            _trackControlGridLayout.Visible = true;
        }
        void _trackButtonControl_Clicked(object sender, EventArgs e)
        {
            Button btn = sender as Button;
            string mode = btn.Tag as string;

            bool mute = false;
            switch (mode)
            {
                case "Sound":
                    // Opens the instrument selection page, passing the track index.
                    Gooey.Visuals.Root.NavigateTo("TrackInstrumentSoundSelection", _selectedTrackIndex);
                    break;
                case "Mute":
                    CaxixiCore.Engine.ComposerToggleTrackMuteFlag(_selectedTrackIndex);
                    // The mute flag is read back after the toggle, so the badge shows the engine's
                    // value.
                    CaxixiCore.Engine.ComposerGetTrackMuteFlag(_selectedTrackIndex, ref mute);
                    _muteBadge[_selectedTrackIndex].Visible = mute;
                    break;
                case "Clear":
                    CaxixiCore.Engine.ComposerClearTrack(_selectedTrackIndex);
                    // Clears both the engine's track and the on-screen steps.
                    _trackBars[_selectedTrackIndex].Clear();
                    break;
            }

            // Every action closes the popup and parks it at the screen edge again.
            _trackControlGridLayout.Visible = false;
            _trackControlGridLayout.Location = new Point(AppMetrics.ScreenWidth, 0);
        }

        void _tempoComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Inverse of the index mapping: index 45 with a step of 2 gives 30 + 90 = 120 BPM.
            int tempoValue = _tempoStart + (_tempoComboBox.SelectedIndex * _tempoIncrement);
            CaxixiCore.Engine.ComposerSetTempo(tempoValue);
        }

        void _beatsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is 1 beat, index 7 is 8 beats.
            int beatValue = _beatsStart + _beatsComboBox.SelectedIndex;
            CaxixiCore.Engine.ComposerSetBeats(beatValue);

            int tickCount = 0;
            CaxixiCore.Engine.ComposerGetTicks(ref tickCount);

            // New step count per track, e.g. 4 ticks per beat and 3 beats gives 12.
            int totalTicks = tickCount * beatValue;
            int[] changedTrack = new int[totalTicks];

            for (int trackIndex = 0; trackIndex < _trackCount; ++trackIndex)
            {
                // Each Trackbar is resized first, then its values for the new length are copied to
                // the engine.
                _trackBars[trackIndex].TickCount = totalTicks;

                for (int tickIndex = 0; tickIndex < totalTicks; ++tickIndex)
                {
                    // The one buffer is reused for all tracks; every slot is overwritten before
                    // each ComposerSetTrack call.
                    changedTrack[tickIndex] = _trackBars[trackIndex].GetTickValue(tickIndex);
                }

                CaxixiCore.Engine.ComposerSetTrack(trackIndex, changedTrack);
            }
        }

        void _backLoopToggleButton_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Composer play is usable only when the metronome or the backing loop is on.
        /// </summary>
        void UpdateComposerStartButtonEnabled()
        {
            if (_MetronomeOn || _BackLoopOn)
                _btnComposerPlay.Enabled = true;
            else
                _btnComposerPlay.Enabled = false;
        }

        void _composerStartButton_Clicked(object sender, EventArgs e)
        {
        }

        void DoStartRecording()
        {
            try
            {
                // A false return from RecorderRecord means recording did not start, and the idle
                // layout is restored.
                if (CaxixiCore.Engine.RecorderRecord())
                {
                    UpdateButtonsRecorderRunning(true);

                    if (CaxixiCore.Engine.RecorderPauseEnabledFlag)
                    {
                        // With pausing enabled the record button stays usable, to pause and
                        // resume the take.
                        _btnRecord.Enabled = true;
                    }
                }
                else
                {
                    UpdateButtonsRecorderRunning(false);
                }
            }
            catch (System.Exception)
            {
                CaxixiCore.LowDiskSpaceMsgBox("user recording");
                UpdateButtonsRecorderRunning(false);
            }
        }

        void _messageBox_Closed(Gooey.Page sender, PageResult result)
        {
            // Only a Yes answer proceeds: the existing recording is cleared, then recording
            // starts.
            if (PageResult.Yes == result)
            {
                Clear();
                DoStartRecording();
            }
        }

        void _recordButton_Clicked(object sender, EventArgs e)
        {
            if (CaxixiCore.Engine == null)
                return;

            // Without pause support the button acts only when the recorder is stopped; with it,
            // the same button also pauses and resumes.
            if (!CaxixiCore.Engine.RecorderPauseEnabledFlag)
            {
                if (!CaxixiCore.Engine.RecorderStateStopped())
                    return;
            }

            if (CaxixiCore.Engine.RecorderStateStopped())
            {
                // A non-empty recording needs an overwrite confirmation, handled in
                // _messageBox_Closed.
                if (!CaxixiCore.Engine.RecorderRecordingEmpty())
                {
                    CaxixiCore.OverWriteMsgBox("existing recording", new PageResultHandler(_messageBox_Closed));
                }
                else
                {
                    DoStartRecording();
                }
            }
            else if (CaxixiCore.Engine.RecorderStateRecording())
            {
                // Recording duration is refreshed only if the pause succeeded.
                if (CaxixiCore.Engine.RecorderPauseRecord())
                    UpdateRecordingDuration();
            }
            else if (CaxixiCore.Engine.RecorderStateRecordingPaused())
            {
                CaxixiCore.Engine.RecorderResumeRecord();   // Resume Record
            }
        }

        void _playButton_Clicked(object sender, EventArgs e)
        {
            if (CaxixiCore.Engine == null)
                return;

            // Playback starts only from the stopped state; on success the controls are locked as
            // during recording, with stop enabled.
            if (CaxixiCore.Engine.RecorderStateStopped())
            {
                if (CaxixiCore.Engine.RecorderPlay())
                {
                    UpdateButtonsRecorderRunning(true);
                }
            }

        }

        void _stopButton_Clicked(object sender, EventArgs e)
        {
            if (CaxixiCore.Engine == null)
                return;

            try
            {
                // On a successful stop the duration is refreshed and the idle layout restored.
                if (CaxixiCore.Engine.RecorderStop())
                {
                    UpdateRecordingDuration();
                    UpdateButtonsRecorderRunning(false);
                }
            }
            catch (System.Exception)
            {
                // Exceptions restore the idle layout and are reported as low disk space.
                UpdateButtonsRecorderRunning(false);
                CaxixiCore.LowDiskSpaceMsgBox("recording");
            }
        }

        public void Suspend()
        {
            // At most one activity is stopped: composer playback takes priority, otherwise a
            // running recorder is stopped.
            if (_BackLoopPlaying)
            {
                if (CaxixiCore.Engine.ComposerStop())
                {
                    _BackLoopPlaying = false;
                    UpdateButtonsComposerPlaying(false);
                }
            }
            else if (!CaxixiCore.Engine.RecorderStateStopped())
            {
                try
                {
                    if (CaxixiCore.Engine.RecorderStop())
                    {
                        UpdateRecordingDuration();
                        UpdateButtonsRecorderRunning(false);
                    }
                }
                catch(System.Exception)
                {
                    // Failures here restore the controls without showing a message.
                    UpdateButtonsRecorderRunning(false);
                }
            }

        }

        /// <summary>
        /// Returns false when there is no engine, the recorder is not stopped, or the engine's
        /// clear fails; true after a successful clear.
        /// </summary>
        private bool Clear()
        {
            if (CaxixiCore.Engine == null)
                return false;

            if (!CaxixiCore.Engine.RecorderStateStopped())
                return false;

            if (!CaxixiCore.Engine.RecorderClear())
                return false;

            UpdateRecordingDuration();

            // Export availability is recomputed after the clear.
            _btnExport.Enabled = !CaxixiCore.Engine.RecorderRecordingEmpty();
            return true;
        }

        private void UpdateRecordingDuration()
        {
            if (CaxixiCore.Engine != null)
                CaxixiCore.Engine.RecorderRecordingDuration();
        }
        #endregion
    }
}
