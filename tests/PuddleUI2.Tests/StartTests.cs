using System.Drawing;
using Caxixi.Motion;
using Gooey;
using Xunit;

namespace PuddleUI2.Tests
{
    public class StartTests
    {
        static Canvas InputPane { get { return App.Get<Canvas>(App.Root, "_inputPane"); } }

        static T On<T>(string page, string field) { return App.Get<T>(App.Page<Page>(page), field); }

        /// <summary>Taps the status bar's ? button, checks the help page that opens, and closes it.</summary>
        static void Help(App app, string helpPage)
        {
            string origin = App.PageName;
            var statusBar = App.Get<Canvas>(App.Root, "_statusBar");
            app.Tap(App.Get<Button>(statusBar, "_btnHelp"));
            Assert.Equal(helpPage, App.PageName);
            app.Tap(On<Button>(helpPage, "_done"));
            Assert.Equal(origin, App.PageName);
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
                app.Tap(On<Button>("InstrumentEditor", "_btnLoadPreset"));
                Assert.Equal("LoadPreset", App.PageName);
                Help(app, "LoadPresetHelp");
                app.Tap(On<Button>("LoadPreset", "_btnDone"));
                Assert.Equal("InstrumentEditor", App.PageName);
                app.Tap(On<Button>("InstrumentEditor", "_btnSavePreset"));
                Assert.Equal("SavePreset", App.PageName);
                Help(app, "SavePresetHelp");
                var saveList = App.Page<SavePresetPage>("SavePreset").ListView;
                app.Tap(App.Get<GridLayout>(saveList, "_gridLayout").GetCell(0, 0));
                Assert.True(InputPane.Visible);
                app.Tap(App.Get<ToggleButton[]>(App.Get<Keyboard>(App.Get<TextInputDialog>(App.Root, "_keyboard"), "_keyBoard"), "_keys")[28]);
                Assert.False(InputPane.Visible);
                app.Tap(On<Button>("SavePreset", "_btnDone"));
                Assert.Equal("InstrumentEditor", App.PageName);
                var circle = On<InstrumentCircle>("InstrumentEditor", "_uiInstrCircle");
                app.Tap(circle.Buttons[(int)PulseType.ePulseLeft]);
                Assert.Equal("InstrumentSoundSelection", App.PageName);
                Help(app, "InstrumentSoundSelectionHelp");
                app.Tap(On<Button>("InstrumentSoundSelection", "_btnDone"));
                Assert.Equal("InstrumentEditor", App.PageName);

                app.Tap(App.Get<ToggleButton>(nav, "_btnStudio"));
                Assert.Equal("Studio", App.PageName);
                Help(app, "StudioHelp");
                app.Tap(On<Button[]>("Studio", "_trackButtons")[1]);
                app.Tap(On<Button[]>("Studio", "_trackControlButtons")[0]);
                Assert.Equal("TrackInstrumentSoundSelection", App.PageName);
                Help(app, "InstrumentSoundSelectionHelp");
                app.Tap(On<Button>("TrackInstrumentSoundSelection", "_btnDone"));
                Assert.Equal("Studio", App.PageName);
                app.Tap(On<Button>("Studio", "_btnLoad"));
                Assert.Equal("StudioLoadPage", App.PageName);
                Help(app, "StudioHelp");
                app.Tap(On<Button>("StudioLoadPage", "_btnDone"));
                Assert.Equal("Studio", App.PageName);
                app.Tap(On<Button>("Studio", "_btnSave"));
                Assert.Equal("StudioSavePage", App.PageName);
                Assert.True(InputPane.Visible);
                app.Tap(App.Get<ToggleButton[]>(App.Get<Keyboard>(App.Get<TextInputDialog>(App.Root, "_keyboard"), "_keyBoard"), "_keys")[28]);
                Assert.False(InputPane.Visible);
                Assert.Equal("Studio", App.PageName);

                app.Tap(App.Get<ToggleButton>(nav, "_btnSettings"));
                Assert.Equal("Settings", App.PageName);
                Help(app, "SettingsHelp");
                app.Tap(On<Button>("Settings", "_btnAbout"));
                Assert.Equal("About", App.PageName);
                app.Tap(On<Button>("About", "_btnDone"));
                Assert.Equal("Settings", App.PageName);

                var statusBar = App.Get<Canvas>(App.Root, "_statusBar");
                app.Tap(App.Get<Button>(statusBar, "_btnExit"));
                App.Pump(50);
                Assert.True(app.Form.IsDisposed);
            }
        }
    }
}
