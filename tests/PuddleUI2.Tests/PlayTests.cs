/*
 * Plays the program through its home pods, shake input, haptics and the instrument editor,
 * checking the sound pulses SoundMap raises, the player counts and patches SoundBank holds, and
 * what reaches the sound output. The shake test feeds accelerometer lines through a file named in
 * ACCELEROMETER_FILE before App starts. The haptics test counts the trace lines Haptics.PlayNotes
 * writes, one per call. The editor test picks sounds on the selection page, both by tapping and by
 * setting its index, and then uses Random.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Caxixi;
using Caxixi.Motion;
using Caxixi.Sound;
using Gooey;
using Xunit;

namespace PuddleUI2.Tests
{
    public class PlayTests
    {
        /// <summary>
        /// The home page's instrument circle, whose Buttons are indexed by PulseType.
        /// </summary>
        static InstrumentCircle HomePods { get { return App.Get<InstrumentCircle>(App.Page<HomePage>("Home"), "_uiInstrCircle"); } }

        /// <summary>
        /// Subscribes to SoundMap's sound pulse event and returns a new list that collects each
        /// sound it raises.
        /// </summary>
        static List<InstrumentSound> SoundPulses()
        {
            var heard = new List<InstrumentSound>();
            App.Part<SoundMap>("_SoundMap").FireSoundPulse += (sound, amplitude, samples, time) => heard.Add(sound);
            return heard;
        }

        /// <summary>
        /// Counts trace lines starting with "Haptics.PlayNotes", which Haptics.PlayNotes writes
        /// once on each call; Write is ignored.
        /// </summary>
        class Recorder : TraceListener
        {
            public int PlayNotes;
            public override void Write(string message) { }
            public override void WriteLine(string message) { if (message.StartsWith("Haptics.PlayNotes")) PlayNotes++; }
        }

        [Fact]
        public void TouchingAPodPlaysItsSoundAndADirectionWithoutOnePlaysNothing()
        {
            App.WritePatch(InstrumentSound.eCaxixi, 1111);
            using (App app = new App())
            {
                var heard = SoundPulses();
                // Right has no sound by default, so the tap raises no pulse and SoundBank's count
                // for it stays 0.
                app.Tap(HomePods.Buttons[(int)PulseType.ePulseRight]);
                Assert.Empty(heard);
                Assert.Equal(0, App.Hits(PulseType.ePulseRight));
                app.Tap(HomePods.Buttons[(int)PulseType.ePulseBottom]);
                Assert.Equal(InstrumentSound.eCaxixi, Assert.Single(heard));
                // One play of the bottom default, eCaxixi, sets its count to 1 and points its
                // player at caxixi.wav.
                Assert.Equal(1, App.Hits(PulseType.ePulseBottom));
                Assert.EndsWith("caxixi.wav", App.Patch(PulseType.ePulseBottom));
                Assert.True(App.PumpUntil(() => App.HasPlayed(1111)));
                // A sound map with no bank to play through skips its periodic reload.
                typeof(SoundMap).GetMethod("_Timer_Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(new SoundMap(null), new object[] { null, EventArgs.Empty });
                // Each change of the top sound reloads that direction's player, so its file
                // follows the latest choice.
                App.Engine.SetInstrumentTop((int)InstrumentSound.eRideCymbal1);
                Assert.EndsWith("RideCymbal1.wav", App.Patch(PulseType.ePulseTop));
                App.Engine.SetInstrumentTop((int)InstrumentSound.eCrashCymbal1);
                Assert.EndsWith("CrashCymbal1.wav", App.Patch(PulseType.ePulseTop));
            }
        }

        [Fact]
        public void AShakeFiresItsPulsePlaysItsSoundShakesThePodAndKeepsTheDeviceAwake()
        {
            // The file is named in the variable before App starts, so the program reads its motion
            // from it.
            string motion = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("ACCELEROMETER_FILE", motion);
            try
            {
                using (App app = new App())
                {
                    var pulses = new List<PulseType>();
                    App.Engine.FireMotionPulse += (type, amplitude, samples, time) => pulses.Add(type);
                    // An engine that nothing listens to drops the pulse of the same shake.
                    var unheard = new EngineY();
                    // The pod's place and a screen capture are taken before the shake so the
                    // animation can be checked against them.
                    var pod = HomePods.Buttons[(int)PulseType.ePulseBottom];
                    var place = pod.Location;
                    var screen = app.Screen();
                    var lines = new List<string>();
                    // Each y value is written on three lines, with x 0 and z 1; y rises from 0.5
                    // to 2.5 and falls to 0.3, and this one rise makes a single bottom pulse.
                    foreach (double y in new[] { 0.5, 1.0, 1.5, 2.0, 2.5, 2.5, 2.5, 2.0, 1.5, 1.2, 1.0, 0.8, 0.6, 0.5, 0.4, 0.3 })
                        for (int i = 0; i < 3; i++) lines.Add("0 " + y + " 1");
                    File.WriteAllLines(motion, lines);
                    Assert.True(App.PumpUntil(() => pulses.Count > 0));
                    Assert.Equal(PulseType.ePulseBottom, Assert.Single(pulses));
                    unheard.Stop();
                    // Within 500 ms the pod has moved and the bank has played once; it must then
                    // return to its place, and the screen must match the capture again.
                    Assert.True(App.PumpUntil(() => pod.Location != place, 500));
                    Assert.Equal(1, App.Hits(PulseType.ePulseBottom));
                    Assert.True(App.PumpUntil(() => pod.Location == place, 2000));
                    Assert.True(App.PumpUntil(() => app.Screen().SequenceEqual(screen), 1000), "the pod's path stays on screen");

                    var power = App.Part<Caxixi.Utility.PowerManager>("_PowerManager");
                    // The shake sets PowerManager's _ResetFlag, and a call to its private Tick
                    // clears it again.
                    Assert.True(App.Get<bool>(power, "_ResetFlag"));
                    typeof(Caxixi.Utility.PowerManager).GetMethod("Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(power, new object[] { null, EventArgs.Empty });
                    Assert.False(App.Get<bool>(power, "_ResetFlag"));
                }
            }
            finally
            {
                // Clearing the variable and deleting the file keeps later Apps from reading this
                // motion.
                Environment.SetEnvironmentVariable("ACCELEROMETER_FILE", null);
                File.Delete(motion);
            }
        }

        [Fact]
        public void EachSoundPulseReachesTheHapticsWhileVibrationIsOnAndTheStatusBarShowsIt()
        {
            var haptics = new Recorder();
            // The listener stays for the whole App and is removed in finally so later tests are
            // not counted.
            Trace.Listeners.Add(haptics);
            try
            {
                using (App app = new App())
                {
                    var statusBar = App.Get<Canvas>(App.Root, "_statusBar");
                    Assert.True(App.Engine.Vibration);
                    // Assert.Same checks that the status bar holds the very image cached in
                    // Resources.Images.
                    Assert.Same(Resources.Images["icon_vibrate_on.png"], App.Get<Imaging.IImage>(statusBar, "imgVibrationStatus"));
                    app.Tap(HomePods.Buttons[(int)PulseType.ePulseTop]);
                    // The call is counted even though PlayNotes returns HapticsInvalidKey.
                    Assert.Equal(1, haptics.PlayNotes);

                    app.Tap(App.Get<ToggleButton>(App.Get<NavigationBar>(App.Root, "_navigationBar"), "_btnSettings"));
                    app.Tap(App.Get<ToggleButton>(App.Page<Page>("Settings"), "_btnVibration"));
                    Assert.False(App.Engine.Vibration);
                    Assert.Same(Resources.Images["icon_vibrate_off.png"], App.Get<Imaging.IImage>(statusBar, "imgVibrationStatus"));
                    var heard = SoundPulses();
                    // With vibration off, a pulse still plays its sound, but PlayNotes is not
                    // called, so the count stays at 1.
                    App.Engine.UIPulse(PulseType.ePulseTop, 2.0f, 100, DateTime.Now);
                    Assert.Single(heard);
                    Assert.Equal(1, haptics.PlayNotes);
                }
            }
            finally
            {
                Trace.Listeners.Remove(haptics);
            }
        }

        [Fact]
        public void APodOfTheEditorChoosesItsSoundAndRandomAssignsSounds()
        {
            App.WritePatch(InstrumentSound.eTriangle, 3333);
            using (App app = new App())
            {
                app.Tap(App.Get<ToggleButton>(App.Get<NavigationBar>(App.Root, "_navigationBar"), "_btnInstr"));
                var editor = App.Page<InstrumentEditorPage>("InstrumentEditor");
                var pods = App.Get<InstrumentCircle>(editor, "_uiInstrCircle");
                // Tapping the editor's top pod opens the selection page, titled with the
                // direction, with the current sound selected.
                app.Tap(pods.Buttons[(int)PulseType.ePulseTop]);
                var selection = App.Page<SelectionPage>("InstrumentSoundSelection");
                Assert.Equal("Sound Selection - Top", selection.Text);
                Assert.Equal((int)InstrumentSound.eCaxixi, selection.ListView.SelectedIndex);

                app.Tap(App.Get<Button>(App.Get<ComboBox>(selection.ListView, "_comboPages"), "_btnRight"));
                Assert.Equal(1, selection.ListView.CurrentPage);
                var grid = App.Get<GridLayout>(selection.ListView, "_gridLayout");
                // On the second list page this cell is the triangle, and choosing it assigns the
                // sound to top and plays its patch.
                app.Tap(grid.GetCell(0, 1));
                Assert.Equal((int)InstrumentSound.eTriangle, App.Engine.GetInstrument(PulseType.ePulseTop));
                Assert.True(App.PumpUntil(() => App.HasPlayed(3333)));
                app.Tap(App.Get<Button>(selection, "_btnDone"));

                app.Tap(pods.Buttons[(int)PulseType.ePulseRight]);
                Assert.Equal("Sound Selection - Right", selection.Text);
                // The tapped cell assigns eCaxixi to right, and Done returns to the editor.
                app.Tap(grid.GetCell(1, 0));
                app.Tap(App.Get<Button>(selection, "_btnDone"));
                Assert.Equal("InstrumentEditor", App.PageName);
                Assert.Equal((int)InstrumentSound.eCaxixi, App.Engine.GetInstrument(PulseType.ePulseRight));

                // The picker opened for the Up direction, as the pods open it for theirs, assigns Up.
                Visuals.Root.NavigateTo("InstrumentSoundSelection", PulseType.ePulseUp);
                Assert.Equal("Sound Selection - Up", selection.Text);
                // Setting SelectedIndex directly assigns the sound, just as a tap does.
                selection.ListView.SelectedIndex = (int)InstrumentSound.eTriangle;
                Assert.Equal((int)InstrumentSound.eTriangle, App.Engine.GetInstrument(PulseType.ePulseUp));
                app.Tap(App.Get<Button>(selection, "_btnDone"));
                // A pod with an assigned sound uses the PodEditAssigned skin, and one with none,
                // here Down, uses PodEdit.
                Assert.Same(Resources.Skins["PodEditAssigned"], App.Get<ButtonSkin>(pods.Buttons[(int)PulseType.ePulseRight], "_skin"));
                Assert.Same(Resources.Skins["PodEdit"], App.Get<ButtonSkin>(pods.Buttons[(int)PulseType.ePulseDown], "_skin"));

                // The sounds of all five directions are kept, so the check passes if Random
                // changed any of them, with each result from 0 to 48.
                var before = new int[5];
                for (int i = 0; i < 5; i++) before[i] = App.Engine.GetInstrument((PulseType)i);
                app.Tap(App.Get<Button>(editor, "_btnRandom"));
                var after = new int[5];
                for (int i = 0; i < 5; i++) after[i] = App.Engine.GetInstrument((PulseType)i);
                Assert.NotEqual(before, after);
                Assert.All(after, sound => Assert.InRange(sound, 0, 48));
            }
        }
    }
}
