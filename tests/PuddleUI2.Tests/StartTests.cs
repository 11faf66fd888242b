/*
 * UI tests that drive the running program through simulated taps and check which page is shown by
 * name. The first test starts on Home, walks each navigation tab and each page it opens, opens and
 * closes the help page of every screen, works the on-screen keyboard, and ends with the exit
 * button disposing the form. The second test deletes the motion sensor registry value, checks that
 * the program still starts on Home, and then restores the value.
 */
using System.Drawing;
using Caxixi.Motion;
using Gooey;
using Xunit;

namespace PuddleUI2.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Looked up on the root again at each access, so every check sees the pane's visibility at
        /// that moment.
        /// </summary>
        static Canvas InputPane { get { return App.Get<Canvas>(App.Root, "_inputPane"); } }

        /// <summary>
        /// Reads the named field from the page registered under the given name, whether or not that
        /// page is shown.
        /// </summary>
        static T On<T>(string page, string field) { return App.Get<T>(App.Page<Page>(page), field); }

        /// <summary>Taps a button of the page shown and checks the page it opens.</summary>
        static void Open(App app, string field, string page)
        {
            app.Tap(On<UIElement>(App.PageName, field));
            Assert.Equal(page, App.PageName);
        }

        /// <summary>Taps the status bar's ? button, checks the help page that opens, and closes it.</summary>
        static void Help(App app, string helpPage)
        {
            // The page shown before the tap is kept so the test can check that Done on the help
            // page returns to it.
            string origin = App.PageName;
            var statusBar = App.Get<Canvas>(App.Root, "_statusBar");
            app.Tap(App.Get<Button>(statusBar, "_btnHelp"));
            Assert.Equal(helpPage, App.PageName);
            // Every help page is expected to carry a page navigation combo box.
            Assert.NotNull(On<ComboBox>(helpPage, "_comboPageNav"));
            Open(app, "_done", origin);
        }

        [Fact]
        public void EveryScreenOpensFromTheProgramsStartAndTheExitButtonCloses()
        {
            using (App app = new App())
            {
                Assert.Equal("Home", App.PageName);
                Help(app, "HomeHelp");
                var nav = App.Get<NavigationBar>(App.Root, "_navigationBar");

                app.Tap(App.Get<ToggleButton>(nav, "_btnInstr"));
                Assert.Equal("InstrumentEditor", App.PageName);
                Help(app, "InstrumentEditorHelp");
                Open(app, "_btnLoadPreset", "LoadPreset");
                Help(app, "LoadPresetHelp");
                Open(app, "_btnDone", "InstrumentEditor");
                Open(app, "_btnSavePreset", "SavePreset");
                Help(app, "SavePresetHelp");
                var saveList = App.Page<SavePresetPage>("SavePreset").ListView;
                app.Tap(App.Get<GridLayout>(saveList, "_gridLayout").GetCell(0, 0));
                Assert.True(InputPane.Visible);
                // Tapping a list cell opens the text input pane; tapping the keyboard key at index
                // 28 must hide it again.
                var key = App.Get<ToggleButton[]>(App.Get<Keyboard>(App.Get<TextInputDialog>(App.Root, "_keyboard"), "_keyBoard"), "_keys")[28];
                app.Tap(key);
                Assert.False(InputPane.Visible);
                // The hidden keyboard takes no mouse moves either.
                Rectangle r = key.ScreenBounds;
                // Moving the mouse 2 pixels inside the hidden key's bounds must not be routed to
                // that key.
                Assert.NotSame(key, App.Root.PreviewMouseMove(null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, r.X + 2, r.Y + 2, 0)));
                Open(app, "_btnDone", "InstrumentEditor");
                var circle = On<InstrumentCircle>("InstrumentEditor", "_uiInstrCircle");
                // The left pod of the instrument circle opens the sound selection for that pulse.
                app.Tap(circle.Buttons[(int)PulseType.ePulseLeft]);
                Assert.Equal("InstrumentSoundSelection", App.PageName);
                Help(app, "InstrumentSoundSelectionHelp");
                Open(app, "_btnDone", "InstrumentEditor");

                app.Tap(App.Get<ToggleButton>(nav, "_btnStudio"));
                Assert.Equal("Studio", App.PageName);
                Help(app, "StudioHelp");
                // Selects the second track and then taps the first track control button; this
                // opens the per-track sound selection, which shares the instrument sound selection
                // help page.
                app.Tap(On<Button[]>("Studio", "_trackButtons")[1]);
                app.Tap(On<Button[]>("Studio", "_trackControlButtons")[0]);
                Assert.Equal("TrackInstrumentSoundSelection", App.PageName);
                Help(app, "InstrumentSoundSelectionHelp");
                Open(app, "_btnDone", "Studio");
                Open(app, "_btnLoad", "StudioLoadPage");
                // The studio load page opens the studio's own help page.
                Help(app, "StudioHelp");
                Open(app, "_btnDone", "Studio");
                Open(app, "_btnSave", "StudioSavePage");
                // The studio save page shows the text input pane at once, and closing it with the
                // key returns to Studio.
                Assert.True(InputPane.Visible);
                app.Tap(App.Get<ToggleButton[]>(App.Get<Keyboard>(App.Get<TextInputDialog>(App.Root, "_keyboard"), "_keyBoard"), "_keys")[28]);
                Assert.False(InputPane.Visible);
                Assert.Equal("Studio", App.PageName);

                app.Tap(App.Get<ToggleButton>(nav, "_btnSettings"));
                Assert.Equal("Settings", App.PageName);
                Help(app, "SettingsHelp");
                Open(app, "_btnAbout", "About");
                Open(app, "_btnDone", "Settings");

                var statusBar = App.Get<Canvas>(App.Root, "_statusBar");
                app.Tap(App.Get<Button>(statusBar, "_btnExit"));
                // Pumping the message loop lets the exit request run before the test checks that
                // the form is disposed.
                App.Pump(50);
                Assert.True(app.Form.IsDisposed);
            }
        }

        [Fact]
        public void TheProgramStartsOnADeviceWithoutTheMotionSensorSetting()
        {
            // The value is removed so the program starts without the motion sensor setting; the
            // finally block writes it back as 1 even if the start fails.
            using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\MotionSensor", true))
                key.DeleteValue("AutoOrientation");
            try
            {
                using (App app = new App())
                    Assert.Equal("Home", App.PageName);
            }
            finally
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\MotionSensor", true))
                    key.SetValue("AutoOrientation", 1);
            }
        }
    }
}
