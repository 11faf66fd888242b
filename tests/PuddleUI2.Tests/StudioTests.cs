/*
 * Tests of the studio screen that check the engine's composer and recorder state and the audio
 * files it writes after simulated taps. Patch samples are written with known values before an App
 * starts, and SampleAt then reads mixed, recorded or exported files to find those values at given
 * positions. The helpers find the studio's controls by field name, tap a tick on a track bar by
 * its position on screen, and play a Home page pod and return. Some tests run two App instances
 * one after the other, and the second is built with keepSavedState so that state saved at exit can
 * be checked after a restart.
 */
using System.IO;
using Caxixi;
using Caxixi.Motion;
using Caxixi.Studio;
using Gooey;
using Xunit;
using Path = Caxixi.Utility.Path;

namespace PuddleUI2.Tests
{
    public class StudioTests
    {
        /// <summary>
        /// Each helper resolves its control again on every call, so a test always sees the
        /// control's current state.
        /// </summary>
        static Page Studio { get { return App.Page<Page>("Studio"); } }

        static T Control<T>(string field) { return App.Get<T>(Studio, field); }

        static Trackbar Track(int index) { return Control<Trackbar[]>("_trackBars")[index]; }

        static void TapTick(App app, int track, int tick)
        {
            var r = Track(track).ScreenBounds;
            // Treats each tick as a 12-pixel-wide cell and taps its middle at half the bar's
            // height; for example, tick 3 is tapped 42 pixels from the bar's left edge.
            app.Tap(r.X + 12 * tick + 6, r.Y + r.Height / 2);
        }

        /// <summary>Plays a pod of the Home page and comes back to the studio.</summary>
        static void Pod(App app, PulseType type)
        {
            // Pods exist on the Home page, so a hit is played there and the test then navigates
            // back to the studio.
            app.Navigate("_btnHome");
            app.Tap(App.Get<InstrumentCircle>(App.Page<HomePage>("Home"), "_uiInstrCircle").Buttons[(int)type]);
            app.Navigate("_btnStudio");
        }

        [Fact]
        public void ATrackButtonOpensSoundMuteAndClearAndTheBarsTempoAndBeatsChangeTheComposition()
        {
            // Gives the maracas patch a known sample value so that playback of that sound can be
            // detected later through HasPlayed.
            App.WritePatch(InstrumentSound.eMaracas, 0x700);
            using (App app = new App())
            {
                app.Navigate("_btnStudio");
                // The icon object is captured before the sound changes, so the test can show later
                // that the track button got a different icon.
                object icon = App.Get<object>(Control<Button[]>("_trackButtons")[2], "_imgIcon");
                app.Tap(Control<Button[]>("_trackButtons")[2]);
                Assert.True(Control<GridLayout>("_trackControlGridLayout").Visible);
                app.Tap(Control<Button[]>("_trackControlButtons")[0]);
                var selection = App.Page<SelectionPage>("TrackInstrumentSoundSelection");
                Assert.Equal("Instrument Sound - Track 3", selection.Text);
                // Row 3 of the selection list is expected to be maracas; the engine must report
                // that sound for track index 2, which is shown as Track 3.
                app.Tap(App.Get<GridLayout>(selection.ListView, "_gridLayout").GetCell(3, 0));
                InstrumentSound sound = InstrumentSound.eNone;
                App.Engine.ComposerGetTrackInstrumentSound(2, ref sound);
                Assert.Equal(InstrumentSound.eMaracas, sound);
                // Choosing a sound also plays it, which the test waits for by pumping until the
                // patch value has played.
                Assert.True(App.PumpUntil(() => App.HasPlayed(0x700)));
                app.Tap(App.Get<Button>(selection, "_btnDone"));
                Assert.Equal("Studio", App.PageName);
                Assert.NotSame(icon, App.Get<object>(Control<Button[]>("_trackButtons")[2], "_imgIcon"));

                // Tapping tick 3 of track bar 2 must set that beat to 1 in the composer.
                TapTick(app, 2, 3);
                int beat = 0;
                App.Engine.ComposerGetBeatValue(2, 3, ref beat);
                Assert.Equal(1, beat);

                // Tapping the track button again reopens its controls, and the second control
                // button mutes the track and shows its mute badge.
                app.Tap(Control<Button[]>("_trackButtons")[2]);
                app.Tap(Control<Button[]>("_trackControlButtons")[1]);
                bool mute = false;
                App.Engine.ComposerGetTrackMuteFlag(2, ref mute);
                Assert.True(mute);
                Assert.True(((UIElement[])Control<object>("_muteBadge"))[2].Visible);

                // The third control button clears the track, resetting both the composer beat and
                // the bar's tick to 0.
                app.Tap(Control<Button[]>("_trackButtons")[2]);
                app.Tap(Control<Button[]>("_trackControlButtons")[2]);
                App.Engine.ComposerGetBeatValue(2, 3, ref beat);
                Assert.Equal(0, beat);
                Assert.Equal(0, Track(2).GetTickValue(3));

                // One step right on the tempo combo box moves the tempo to 122, and one step left
                // on the beats combo box moves it to 7.
                app.Tap(App.Get<Button>(Control<ComboBox>("_tempoComboBox"), "_btnRight"));
                int tempo = 0;
                App.Engine.ComposerGetTempo(ref tempo);
                Assert.Equal(122, tempo);
                app.Tap(App.Get<Button>(Control<ComboBox>("_beatsComboBox"), "_btnLeft"));
                int beats = 0;
                App.Engine.ComposerGetBeats(ref beats);
                Assert.Equal(7, beats);
                // After the beat change, track bar 0 must have 14 ticks, and the test expects tick
                // 14 to read 2.
                Assert.Equal(14, Track(0).TickCount);
                Assert.Equal(2, Track(0).GetTickValue(14));
            }
        }

        [Fact]
        public void PlayMixesOneMeasureOfTheUnmutedTracksAndTheMetronomeAndLoopsItUntilStop()
        {
            App.WritePatch(InstrumentSound.eClaves, 0x101);
            App.WritePatch(InstrumentSound.eCowbell, 0x10);
            App.WritePatch(InstrumentSound.eTing, 0xFF);
            using (App app = new App())
            {
                // Both tracks use claves but track 1 is muted, so its tapped tick 1 must add
                // nothing to the mix; track 0 gets hits at ticks 0 and 3.
                App.Engine.ComposerSetTrackInstrumentSound(0, InstrumentSound.eClaves);
                App.Engine.ComposerSetTrackInstrumentSound(1, InstrumentSound.eClaves);
                App.Engine.ComposerToggleTrackMuteFlag(1);
                app.Navigate("_btnStudio");
                TapTick(app, 0, 0);
                TapTick(app, 0, 3);
                TapTick(app, 1, 1);

                // Starting playback also switches the status bar's composer icon to the play-on
                // image.
                app.Tap(Control<ToggleButton>("_btnComposerPlay"));
                Assert.True(App.Engine.ComposerPlaying());
                Assert.Same(Resources.Images["icon_play_on.png"], App.Get<Imaging.IImage>(App.Get<Canvas>(App.Root, "_statusBar"), "imgComposerStatus"));
                string backing = Path.BackingTrackFilename();
                // The backing track file is read at four positions: the asserts expect values
                // built from the patches written above and silence at position 250, where only the
                // muted track had a hit.
                Assert.Equal(0x200, App.SampleAt(backing, 0));
                Assert.Equal(0, App.SampleAt(backing, 250));
                Assert.Equal(0x10, App.SampleAt(backing, 500));
                Assert.Equal(0x101, App.SampleAt(backing, 750));
                // The mixed file must have a fixed length of 705600 + 44 bytes, whatever the
                // notes.
                Assert.Equal(705600 + 44, new FileInfo(backing.Replace('\\', '/')).Length);
                // After a pump, the looper must still be playing the backing track, and a second
                // tap on play stops the composer.
                App.Pump(300);
                Assert.True(App.Part<Looper>("_Looper").Playing);
                app.Tap(Control<ToggleButton>("_btnComposerPlay"));
                Assert.False(App.Engine.ComposerPlaying());

                // With the metronome off, only the claves value is left at the first position, and
                // position 500, which held the cowbell patch's value, becomes silent.
                app.Tap(Control<ToggleButton>("_btnMetronome"));
                Assert.False(App.Engine.ComposerMetronomeFlag);
                app.Tap(Control<ToggleButton>("_btnComposerPlay"));
                Assert.Equal(0x101, App.SampleAt(backing, 0));
                Assert.Equal(0, App.SampleAt(backing, 500));
                app.Tap(Control<ToggleButton>("_btnComposerPlay"));

                // Other ticks per beat clear the tracks, and the next play mixes them again.
                App.Engine.ComposerPlay();
                App.Engine.ComposerStop();
                // A change of ticks per beat between plays clears the tracks, so the next play
                // mixes silence at the first position.
                App.Engine.ComposerSetTicks(1);
                App.Engine.ComposerPlay();
                Assert.Equal(0, App.SampleAt(backing, 0));
                // A stop right after play ends the loop.
                App.Engine.ComposerStop();
                App.Pump(300);
                // The size of the played output is taken after a stop and again 500 ms later; an
                // equal size shows that nothing more was played after the stop.
                long played = new FileInfo(App.Played).Length;
                App.Pump(500);
                Assert.Equal(played, new FileInfo(App.Played).Length);
            }
        }

        [Fact]
        public void ARecordedTakeHoldsTheHitsAtTheirTimesPlaysBackAndASecondRecordAsksFirst()
        {
            App.WritePatch(InstrumentSound.eCaxixi, 0x200);
            using (App app = new App())
            {
                app.Navigate("_btnStudio");
                // While recording, the play button is disabled; it and export become enabled once
                // a take has been stopped.
                app.Tap(Control<ToggleButton>("_btnRecord"));
                Assert.True(App.Engine.RecorderStateRecording());
                Assert.False(Control<ToggleButton>("_btnPlay").Enabled);
                // The wait, the pod round trip and a second wait make up the take, and its
                // duration must fall between 1.1 and 2.0.
                App.Pump(800);
                Pod(app, PulseType.ePulseBottom);
                App.Pump(400);
                app.Tap(Control<ToggleButton>("_btnStop"));
                Assert.True(App.Engine.RecorderStateStopped());
                Assert.InRange(App.Engine.RecorderRecordingDuration(), 1.1, 2.0);
                string recording = Path.RecordingFilename();
                // The first sound in the recording must sit between 450 and 800, near the time of
                // the pod hit, and the sample just after it must carry the caxixi patch value.
                Assert.InRange(App.FirstSound(recording), 450, 800);
                Assert.Equal(0x200, App.SampleAt(recording, App.FirstSound(recording) + 10));
                Assert.True(Control<ToggleButton>("_btnPlay").Enabled);
                Assert.True(Control<Button>("_btnExport").Enabled);

                // Playing the take runs the recorder's own player looper, and stop must halt it.
                app.Tap(Control<ToggleButton>("_btnPlay"));
                Assert.True(App.Engine.RecorderStatePlaying());
                App.Pump(200);
                Assert.True(App.Get<Looper>(App.Part<Recorder>("_Recorder"), "_Player").Playing);
                app.Tap(Control<ToggleButton>("_btnStop"));
                Assert.False(App.Get<Looper>(App.Part<Recorder>("_Recorder"), "_Player").Playing);

                // A record tap while a take exists does not record at once; the recorder stays
                // stopped and a question popup appears, and its first option starts a new
                // recording and removes the old file.
                app.Tap(Control<ToggleButton>("_btnRecord"));
                Assert.True(App.Engine.RecorderStateStopped());
                Assert.True(App.Get<Canvas>(App.Root, "_popupPane").Visible);
                var question = App.Get<System.Collections.Generic.List<UIElement>>(App.Get<Canvas>(App.Root, "_popupPane"), "Children")[0];
                app.Tap(App.Get<Button>(question, "_btnOption1"));
                Assert.True(App.Engine.RecorderStateRecording());
                Assert.False(File.Exists(recording.Replace('\\', '/')));
                app.Tap(Control<ToggleButton>("_btnStop"));
            }
        }
    
        [Fact]
        public void TheClockOfTheTakesNeverStepsBackAtASecondBoundary()
        {
            // Checks for 1.5 seconds, so at least one whole-second boundary is crossed, that
            // Time.Now never goes backwards and stays within 250 ms of the system clock.
            System.DateTime previous = Time.Now;
            System.DateTime end = System.DateTime.Now.AddMilliseconds(1500);
            while (System.DateTime.Now < end)
            {
                System.DateTime now = Time.Now;
                Assert.True(now >= previous);
                Assert.InRange((now - System.DateTime.Now).TotalMilliseconds, -250, 250);
                previous = now;
            }
        }

        static void SetConfig(string setting, string value)
        {
            string config = App.Folder + "caxcfg.cfg";
            string text = File.ReadAllText(config);
            // Replaces the rest of the setting's line up to the newline, and keeps the newline
            // itself; for example, "PauseFlag False\n" becomes "PauseFlag True\n". The setting
            // name followed by a space must be present in the file.
            int start = text.IndexOf(setting + " ");
            int end = text.IndexOf('\n', start);
            File.WriteAllText(config, text.Substring(0, start) + setting + " " + value + text.Substring(end));
        }

        [Fact]
        public void WithPauseAndCountInSetRecordCountsInPausesAndResumesAndAutoTrimCutsToWholeMeasures()
        {
            using (App app = new App())
            {
                // The first run only starts and exits; the edited config is then read by the
                // second App, built with keepSavedState: true.
                app.Tap(App.Get<Button>(App.Get<Canvas>(App.Root, "_statusBar"), "_btnExit"));
            }
            SetConfig("PauseFlag", "True");
            SetConfig("CountInFlag", "True");
            using (App app = new App(keepSavedState: true))
            {
                app.Navigate("_btnStudio");
                System.DateTime pressed = System.DateTime.Now;
                // With count-in on, the record tap itself takes between 1 and 3 seconds before it
                // returns.
                app.Tap(Control<ToggleButton>("_btnRecord"));
                Assert.InRange((System.DateTime.Now - pressed).TotalSeconds, 1.0, 3.0);
                App.Pump(500);
                Pod(app, PulseType.ePulseBottom);
                // With pause on, a second record tap pauses instead of stopping; the length of the
                // first part is kept to check the times that follow.
                app.Tap(Control<ToggleButton>("_btnRecord"));
                Assert.True(App.Engine.RecorderStateRecordingPaused());
                double firstPart = App.Engine.RecorderRecordingDuration();
                Assert.InRange(firstPart, 0.4, 1.0);
                // This hit is played while paused, so it must not be recorded, and the pause time
                // must not count toward the take.
                Pod(app, PulseType.ePulseBottom);
                App.Pump(600);
                app.Tap(Control<ToggleButton>("_btnRecord"));
                Assert.True(App.Engine.RecorderStateRecording());
                App.Pump(400);
                Pod(app, PulseType.ePulseTop);
                app.Tap(Control<ToggleButton>("_btnStop"));
                var pulses = App.Get<System.Collections.Generic.List<TimedSoundPulse>>(App.Part<Recorder>("_Recorder"), "_PulseList");
                // Only the first and third hits are kept, and the second kept hit's time in
                // milliseconds counts only recorded time; for example, with a first part of 0.6 s
                // it must fall between 700 and 1100.
                Assert.Equal(2, pulses.Count);
                Assert.InRange(pulses[1]._Time, firstPart * 1000 + 100, firstPart * 1000 + 500);
                Assert.InRange(App.Engine.RecorderRecordingDuration(), firstPart + 0.4, firstPart + 0.8);

                // At tempo 240 with one beat, a measure lasts 250 ms, so with auto-trim on, a stop
                // after about 1100 ms must leave a whole number of measures between 0.75 and 1.25
                // s.
                App.Engine.RecorderAutoTrimFlag = true;
                App.Engine.ComposerSetTempo(240);
                App.Engine.ComposerSetBeats(1);
                app.Tap(Control<ToggleButton>("_btnRecord"));
                app.Tap(App.Get<Button>(App.Get<System.Collections.Generic.List<UIElement>>(App.Get<Canvas>(App.Root, "_popupPane"), "Children")[0], "_btnOption1"));
                App.Pump(1100);
                app.Tap(Control<ToggleButton>("_btnStop"));
                double trimmed = App.Engine.RecorderRecordingDuration();
                Assert.InRange(trimmed, 0.75, 1.25);
                // The trimmed length in milliseconds must be a multiple of 250, compared to 6
                // decimal places.
                Assert.Equal(0, (trimmed * 1000) % 250, 6);
            }
        }

        [Fact]
        public void ACompositionIsSavedByNameAskedBeforeOverwritingAndLoadedBack()
        {
            // The composition folder is emptied first, so the load list holds only the file this
            // test saves.
            Directory.CreateDirectory(Path.CaxFolder().Replace('\\', '/'));
            foreach (string file in Directory.GetFiles(Path.CaxFolder().Replace('\\', '/')))
                File.Delete(file);
            using (App app = new App())
            {
                App.Engine.ComposerSetTrackInstrumentSound(1, InstrumentSound.eSnare);
                App.Engine.ComposerSetBeatValue(1, 5, 1);
                app.Navigate("_btnStudio");
                app.Tap(Control<Button>("_btnSave"));
                Assert.Equal("StudioSavePage", App.PageName);
                app.Type("tune\n");
                Assert.True(File.Exists((Path.CaxFolder() + "tune.cax").Replace('\\', '/')));
                Assert.Equal("Studio", App.PageName);

                // Saving again under the same name asks first; option 2 answers No, closes the
                // popup, and leaves the saved file with beat 1 at track 1, tick 5.
                App.Engine.ComposerSetBeatValue(1, 5, 0);
                app.Tap(Control<Button>("_btnSave"));
                app.Type("tune\n");
                var popup = App.Get<Canvas>(App.Root, "_popupPane");
                Assert.True(popup.Visible);
                var question = (Page)App.Get<System.Collections.Generic.List<UIElement>>(popup, "Children")[0];
                app.Tap(App.Get<Button>(question, "_btnOption2"));
                Assert.False(popup.Visible);
                Assert.Equal(PageResult.No, question.Result);

                // Track 1 is cleared and the tempo set to 90 before loading, so the restored beat
                // 1 and tempo 120 can only come from the file.
                App.Engine.ComposerClearTrack(1);
                App.Engine.ComposerSetTempo(90);
                app.Tap(Control<Button>("_btnLoad"));
                var load = App.Page<SelectionPage>("StudioLoadPage");
                Assert.Equal("tune", App.Get<System.Collections.Generic.List<ListItem>>(load, "_relPathFiles")[0].Name);
                app.Tap(App.Get<GridLayout>(load.ListView, "_gridLayout").GetCell(0, 0));
                Assert.Equal("Studio", App.PageName);
                int beat = 0, tempo = 0;
                App.Engine.ComposerGetBeatValue(1, 5, ref beat);
                App.Engine.ComposerGetTempo(ref tempo);
                Assert.Equal(1, beat);
                Assert.Equal(120, tempo);
                Assert.Equal(1, Track(1).GetTickValue(5));
                // The tempo combo box must follow the loaded tempo, showing index 45.
                Assert.Equal(45, Control<ComboBox>("_tempoComboBox").SelectedIndex);
            }
        }

        [Fact]
        public void ABrokenCompositionFileOrAFailedWriteIsReportedAndTheCompositionStaysAsItWas()
        {
            using (App app = new App())
            {
                App.Engine.ComposerSetBeatValue(1, 5, 1);
                string good = Path.CaxFolder() + "good.cax", bad = Path.CaxFolder() + "bad.cax";
                Assert.True(App.Engine.StudioSave(good));
                string text = File.ReadAllText(good.Replace('\\', '/'));
                // Each pair breaks one field of a good saved file; each load must fail and leave
                // the beat at 1 and the tempo at 120 unchanged.
                foreach (string[] change in new[] { new[] { "Version 0", "Version x" }, new[] { "Tempo 120", "Tempo x" },
                    new[] { "Tempo 120", "Tempo 0" }, new[] { "#RecordingPulses 0", "#RecordingPulses x" } })
                {
                    File.WriteAllText(bad.Replace('\\', '/'), text.Replace(change[0], change[1]));
                    Assert.False(App.Engine.StudioLoad(bad), change[1]);
                    int beat = 0, tempo = 0;
                    App.Engine.ComposerGetBeatValue(1, 5, ref beat);
                    App.Engine.ComposerGetTempo(ref tempo);
                    Assert.Equal(1, beat);
                    Assert.Equal(120, tempo);
                }

                // Saving into a folder that does not exist must return false.
                Assert.False(App.Engine.StudioSave(Path.CaxFolder() + "missing\\tune.cax"));
                // A writer closed before use makes both the composer's and the recorder's Save
                // return false.
                var closed = new StreamWriter(new MemoryStream());
                closed.Close();
                Assert.False(App.Part<Composer>("_Composer").Save(closed));
                Assert.False(App.Part<Recorder>("_Recorder").Save(closed));
            }
        }

        [Fact]
        public void ExportWritesTheTakeAsAWavFileByNameAndAsksBeforeOverwriting()
        {
            App.WritePatch(InstrumentSound.eCaxixi, 0x300);
            string wav = (Path.WavFolder() + "take.wav").Replace('\\', '/');
            File.Delete(wav);
            using (App app = new App())
            {
                app.Navigate("_btnStudio");
                // Export stays disabled until a take has been recorded.
                Assert.False(Control<Button>("_btnExport").Enabled);
                app.Tap(Control<ToggleButton>("_btnRecord"));
                App.Pump(500);
                Pod(app, PulseType.ePulseBottom);
                app.Tap(Control<ToggleButton>("_btnStop"));
                app.Tap(Control<Button>("_btnExport"));
                Assert.Equal("StudioExportPage", App.PageName);
                // Typing a name followed by a newline submits the export page, and the WAV file
                // must then hold the caxixi patch value just after its first sound.
                app.Type("take\n");
                Assert.Equal(0x300, App.SampleAt(wav, App.FirstSound(wav) + 10));

                // Exporting again under the same name shows the question popup instead of writing
                // at once.
                app.Tap(Control<Button>("_btnExport"));
                app.Type("take\n");
                Assert.True(App.Get<Canvas>(App.Root, "_popupPane").Visible);
            }
        }

        [Fact]
        public void TheCompositionAndTheTakeComeBackAtTheNextStart()
        {
            App.WritePatch(InstrumentSound.eCaxixi, 0x400);
            using (App app = new App())
            {
                App.Engine.ComposerSetTrackInstrumentSound(4, InstrumentSound.eTom1);
                app.Navigate("_btnStudio");
                TapTick(app, 4, 7);
                app.Tap(Control<ToggleButton>("_btnRecord"));
                App.Pump(500);
                Pod(app, PulseType.ePulseBottom);
                app.Tap(Control<ToggleButton>("_btnStop"));
                // Leaving through the exit button lets the program save its state before the next
                // start.
                app.Tap(App.Get<Button>(App.Get<Canvas>(App.Root, "_statusBar"), "_btnExit"));
            }
            // The recording file is deleted between runs, so the take found after the restart must
            // be rebuilt from saved state and not read from that file.
            File.Delete(Path.RecordingFilename().Replace('\\', '/'));
            using (App app = new App(keepSavedState: true))
            {
                int beat = 0;
                App.Engine.ComposerGetBeatValue(4, 7, ref beat);
                Assert.Equal(1, beat);
                // After the restart, the take is not empty, the play button is enabled and the
                // track bar shows the tick tapped in the first run.
                Assert.False(App.Engine.RecorderRecordingEmpty());
                Assert.Equal(0x400, App.SampleAt(Path.RecordingFilename(), App.FirstSound(Path.RecordingFilename()) + 10));
                app.Navigate("_btnStudio");
                Assert.True(Control<ToggleButton>("_btnPlay").Enabled);
                Assert.Equal(1, Track(4).GetTickValue(7));
            }
        }
    }
}
