/*
 * Drives the instrument editor, the preset pages, the settings page, the exit button and window
 * activation through App, then checks the engine state each one leaves, reaching private fields by
 * reflection with App.Get and App.Part. Each test builds a fresh App, which deletes caxcfg.cfg
 * unless keepSavedState is set, so it starts from the defaults. The exit test instead chains
 * several App instances over one config file to check saving, restoring, and loading files that
 * are damaged. One test calls the Load and Save methods of CaxixiConfig and Instrument directly on
 * in-memory streams to check how they report failure.
 */
using System.IO;
using Caxixi;
using Caxixi.Motion;
using Gooey;
using Xunit;

namespace PuddleUI2.Tests
{
    public class InstrumentTests
    {
        /// <summary>
        /// Returns the GridLayout held privately by a page's list view; the tests tap its cells by
        /// the two indices GetCell takes.
        /// </summary>
        static GridLayout Grid(SelectionPage page) { return App.Get<GridLayout>(page.ListView, "_gridLayout"); }

        /// <summary>
        /// Taps the right arrow of the list view's page combo box, which moves the list on by one
        /// page.
        /// </summary>
        static void NextListPage(App app, SelectionPage page)
        {
            app.Tap(App.Get<Button>(App.Get<ComboBox>(page.ListView, "_comboPages"), "_btnRight"));
        }

        /// <summary>
        /// GetInstrument returns an int, so the result is cast to compare it with InstrumentSound
        /// values.
        /// </summary>
        static InstrumentSound Sound(PulseType type) { return (InstrumentSound)App.Engine.GetInstrument(type); }

        [Fact]
        public void LoadPresetListsThePresetsThenTheCustomInstrumentsAndChoosesOne()
        {
            using (App app = new App())
            {
                app.Navigate("_btnInstr");
                app.Tap(App.Get<Button>(App.Page<Page>("InstrumentEditor"), "_btnLoadPreset"));
                var page = App.Page<LoadPresetPage>("LoadPreset");
                // The presets come first, and the custom slots start at index 20 under their
                // default names, of which Custom1 is the first.
                Assert.Equal(30, CaxixiCore.PresetList.Count);
                Assert.Equal("Wood", CaxixiCore.PresetList[2].Name);
                Assert.Equal("Custom1", CaxixiCore.PresetList[20].Name);
                // Tapping the Wood preset's cell sets the sounds of several directions in one
                // step.
                app.Tap(Grid(page).GetCell(2, 0));
                Assert.Equal(InstrumentSound.eWoodblock, Sound(PulseType.ePulseBottom));
                Assert.Equal(InstrumentSound.eCastanet, Sound(PulseType.ePulseLeft));
                Assert.Equal(InstrumentSound.eClaves, Sound(PulseType.ePulseTop));

                Instrument custom = new Instrument();
                custom.Name = "Mine";
                custom.InstrumentBottomSound = InstrumentSound.eLargeGong;
                // Only the bottom sound is set, so the other directions keep the default of a new
                // Instrument, which the eNone check on top relies on.
                App.Engine.SetCustomInstrument(0, custom);
                // Two page turns reach the page whose first cell is the first custom slot, the one
                // just replaced.
                NextListPage(app, page);
                NextListPage(app, page);
                app.Tap(Grid(page).GetCell(0, 0));
                Assert.Equal(InstrumentSound.eLargeGong, Sound(PulseType.ePulseBottom));
                // The empty top sound shows that choosing a custom instrument replaces every
                // direction, including with eNone.
                Assert.Equal(InstrumentSound.eNone, Sound(PulseType.ePulseTop));
            }
        }
    
        [Fact]
        public void SavingACustomSlotStoresTheCurrentSoundsUnderTheTypedNameAndCancelStoresNothing()
        {
            using (App app = new App())
            {
                // Preset 9 gives known conga sounds on bottom and right, so the saved slot can be
                // compared against them.
                App.Engine.ChoosePreset(9);
                app.Navigate("_btnInstr");
                app.Tap(App.Get<Button>(App.Page<Page>("InstrumentEditor"), "_btnSavePreset"));
                var page = App.Page<SavePresetPage>("SavePreset");
                var keyboard = App.Get<TextInputDialog>(App.Root, "_keyboard");

                // Tapping the second custom slot opens the keyboard with the slot's current name
                // already filled in.
                app.Tap(Grid(page).GetCell(1, 0));
                Assert.Equal("Custom2", keyboard.Text);
                // The seven Backs erase the seven letters of Custom2, and '\n' then presses Save,
                // which hides the input pane and stores the slot.
                app.Type("\b\b\b\b\b\b\bcongas\n");
                Assert.False(App.Get<Canvas>(App.Root, "_inputPane").Visible);
                Assert.Equal("congas", App.Engine.GetCustomInstrumentName(1));
                // The preset list is updated as well, at index 21, the list position of the second
                // custom slot.
                Assert.Equal("congas", CaxixiCore.PresetList[21].Name);
                Instrument saved = new Instrument();
                App.Engine.GetCustomInstrument(1, saved);
                Assert.Equal(InstrumentSound.eCongaLoOp, saved.InstrumentBottomSound);
                Assert.Equal(InstrumentSound.eCongaHiMt, saved.InstrumentRightSound);

                app.Tap(Grid(page).GetCell(2, 0));
                // Typing a letter and then pressing Cancel leaves the third slot with its default
                // name and its empty sounds.
                app.Type("x\x1b");
                Assert.Equal("Custom3", App.Engine.GetCustomInstrumentName(2));
                App.Engine.GetCustomInstrument(2, saved);
                Assert.Equal(InstrumentSound.eNone, saved.InstrumentBottomSound);
            }
        }

        [Fact]
        public void SettingsSetTheThresholdsHandednessVibrationAndAutoTrim()
        {
            using (App app = new App())
            {
                // A known preset makes the handedness swap checkable on known left and right
                // sounds.
                App.Engine.ChoosePreset(9);
                app.Navigate("_btnSettings");
                var page = App.Page<Page>("Settings");
                app.Tap(App.Get<Button>(App.Get<ComboBox>(page, "_cbXSensitivity"), "_btnLeft"));
                // With the engine's preset set, each arrow changes one axis engine's fire
                // threshold, here to 1.1 for X and 0.7 for Y and Z, compared to 6 decimal places.
                Assert.Equal(1.1, App.Part<EngineX>("_CaxixiEngineX")._PulseFireThreshold, 6);
                app.Tap(App.Get<Button>(App.Get<ComboBox>(page, "_cbYSensitivity"), "_btnRight"));
                Assert.Equal(0.7, App.Part<EngineY>("_CaxixiEngineY")._PulseFireThreshold, 6);
                app.Tap(App.Get<Button>(App.Get<ComboBox>(page, "_cbZSensitivity"), "_btnRight"));
                Assert.Equal(0.7, App.Part<EngineZ>("_CaxixiEngineZ")._PulseFireThreshold, 6);

                app.Tap(App.Get<Button>(App.Get<ComboBox>(page, "_cbHandedness"), "_btnLeft"));
                Assert.Equal(Handedness.eLeftHanded, App.Engine.HandPreference);
                // Under preset 9 the right-handed right sound is eCongaHiMt, as the save test
                // shows, so finding it on left proves the left and right sounds were swapped.
                Assert.Equal(InstrumentSound.eCongaHiMt, Sound(PulseType.ePulseLeft));
                Assert.Equal(InstrumentSound.eCongaHiSlap, Sound(PulseType.ePulseRight));

                // Each toggle flips its flag from the default: AutoTrim ends up true and Vibration
                // false.
                app.Tap(App.Get<ToggleButton>(page, "_btnAutoTrim"));
                Assert.True(App.Engine.RecorderAutoTrimFlag);
                app.Tap(App.Get<ToggleButton>(page, "_btnVibration"));
                Assert.False(App.Engine.Vibration);
            }
        }

        [Fact]
        public void TheExitButtonSavesTheStateThatTheNextStartRestores()
        {
            using (App app = new App())
            {
                // The state is set through the engine directly; only the Exit button is tapped,
                // and it must both write caxcfg.cfg and close the form.
                App.Engine.ChoosePreset(9);
                App.Engine.ThresholdX = 1.1;
                App.Engine.Vibration = false;
                App.Engine.HandPreference = Handedness.eLeftHanded;
                Instrument custom = new Instrument();
                custom.Name = "Mine";
                custom.InstrumentTopSound = InstrumentSound.eTom2;
                App.Engine.SetCustomInstrument(3, custom);
                app.Tap(App.Get<Button>(App.Get<Canvas>(App.Root, "_statusBar"), "_btnExit"));
                Assert.True(app.Form.IsDisposed);
            }
            string config = App.Folder + "caxcfg.cfg";
            // The saved text is kept so the steps below can write damaged versions of it.
            string saved = File.ReadAllText(config);
            // keepSavedState stops the constructor from deleting the file, so the new form loads
            // it when it starts.
            using (new App(keepSavedState: true))
            {
                Assert.Equal(1.1, App.Engine.ThresholdX, 6);
                Assert.False(App.Engine.Vibration);
                Assert.Equal(Handedness.eLeftHanded, App.Engine.HandPreference);
                // The swapped conga sound on left shows that handedness was applied again to
                // preset 9 after loading.
                Assert.Equal(InstrumentSound.eCongaHiMt, Sound(PulseType.ePulseLeft));
                Assert.Equal(InstrumentSound.eCongaLoOp, Sound(PulseType.ePulseBottom));
                Assert.Equal("Mine", App.Engine.GetCustomInstrumentName(3));
            }

            // A section the loader does not know ends the load; what came before it stays.
            File.WriteAllText(config, saved.Replace("CUSTOM", "CUSTOMS"));
            using (new App(keepSavedState: true))
            {
                // The preset read before the renamed section is restored, while the fourth custom
                // slot falls back to its default name Custom4.
                Assert.Equal(InstrumentSound.eCongaLoOp, Sound(PulseType.ePulseBottom));
                Assert.Equal("Custom4", App.Engine.GetCustomInstrumentName(3));
            }

            // A file cut short inside the settings keeps the settings read and the defaults after.
            File.WriteAllText(config, saved.Substring(0, saved.IndexOf("Tempo")));
            using (new App(keepSavedState: true))
            {
                // Threshold and vibration come before the first Tempo in the file, so they survive
                // the cut, while top returns to its default eCaxixi.
                Assert.Equal(1.1, App.Engine.ThresholdX, 6);
                Assert.False(App.Engine.Vibration);
                Assert.Equal(InstrumentSound.eCaxixi, Sound(PulseType.ePulseTop));
                Assert.Equal("Custom4", App.Engine.GetCustomInstrumentName(3));
            }

            // A settings file that cannot be written still lets the exit stop the engines.
            File.Delete(config);
            // A directory under the file's name makes writing to that path fail; keepSavedState
            // also means the constructor does not try to delete it.
            Directory.CreateDirectory(config);
            try
            {
                using (App app = new App(keepSavedState: true))
                {
                    app.Tap(App.Get<Button>(App.Get<Canvas>(App.Root, "_statusBar"), "_btnExit"));
                    Assert.True(app.Form.IsDisposed);
                    Assert.False(App.Part<EngineX>("_CaxixiEngineX").Started);
                }
            }
            finally
            {
                // Removing the directory lets later Apps, which delete caxcfg.cfg as a file, find
                // no directory there.
                Directory.Delete(config);
            }
        }

        /// <summary>
        /// Wraps text in an ASCII StreamReader so the Load parsers can run without touching any
        /// file.
        /// </summary>
        static StreamReader Reader(string text) { return new StreamReader(new MemoryStream(System.Text.Encoding.ASCII.GetBytes(text))); }

        [Fact]
        public void ASettingOrInstrumentLineThatDoesNotParseOrAFailedWriteIsReportedAsAFailure()
        {
            CaxixiConfig config = new CaxixiConfig();
            // A line the config parser cannot read makes Load return false rather than throw.
            Assert.False(config.Load(Reader("PlayerName Me\nHanded Right\nThreshold x 1 1\n")));
            Instrument instrument = new Instrument();
            // A non-numeric field in the instrument line makes Instrument.Load return false.
            Assert.False(instrument.Load(Reader("Instrument Mine 1 x 1 1 1 1\n")));
            // The writer is closed before use, so every write to it fails, and both Save methods
            // must return false.
            var closed = new StreamWriter(new MemoryStream());
            closed.Close();
            Assert.False(instrument.Save(closed));
            Assert.False(config.Save(closed));
        }

        [Fact]
        public void LeavingTheWindowStopsTheMotionEnginesAndTheLoopAndComingBackStartsThem()
        {
            using (App app = new App())
            {
                app.Navigate("_btnStudio");
                // Composer play starts the loop so that deactivation has something to stop.
                app.Tap(App.Get<ToggleButton>(App.Page<Page>("Studio"), "_btnComposerPlay"));
                Assert.True(App.Engine.ComposerPlaying());
                app.Activate(false);
                Assert.False(App.Engine.ComposerPlaying());
                Assert.False(App.Part<EngineX>("_CaxixiEngineX").Started);
                Assert.False(App.Part<EngineY>("_CaxixiEngineY").Started);
                Assert.False(App.Part<EngineZ>("_CaxixiEngineZ").Started);
                // Activating the window again restarts the motion engines, shown here on X and Z.
                app.Activate(true);
                Assert.True(App.Part<EngineX>("_CaxixiEngineX").Started);
                Assert.True(App.Part<EngineZ>("_CaxixiEngineZ").Started);
            }
        }
    }
}
