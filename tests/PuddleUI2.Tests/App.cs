using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Gooey;
using PuddleUI2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PuddleUI2.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does and drives it as a user would: taps go through the
    /// form's own mouse handlers, and the message loop is pumped so its timers run.
    /// </summary>
    public sealed class App : IDisposable
    {
        public readonly MainForm Form;

        public static string Folder { get { return Caxixi.Utility.Path.ProgramFolder(); } }

        public App(bool keepSavedState = false)
        {
            if (!keepSavedState) File.Delete(Folder + "caxcfg.cfg");
            Environment.SetEnvironmentVariable("SOUND_DEVICE_FILE", Played);
            File.Delete(Played);
            Form = new MainForm();
            // At its designed place (0,0), as on the phone, so Screen can read it on the display.
            Form.StartPosition = FormStartPosition.Manual;
            Form.Show();
            Pump(100);
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(1);
            } while (DateTime.Now < end);
        }

        public static bool PumpUntil(Func<bool> done, int milliseconds = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(1);
            }
            return done();
        }

        /// <summary>Presses and releases at a point of the form's client area.</summary>
        public void Tap(int x, int y)
        {
            Mouse("OnMouseDown", x, y);
            Mouse("OnMouseUp", x, y);
            Pump(20);
        }

        /// <summary>Taps the middle of an element, found on screen from its bounds.</summary>
        public void Tap(UIElement element)
        {
            Rectangle r = element.ScreenBounds;
            Tap(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        private void Mouse(string handler, int x, int y)
        {
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        }

        /// <summary>The form's client area as the display shows it, read back from the display.</summary>
        public byte[] Screen()
        {
            Rectangle r = Form.RectangleToScreen(Form.ClientRectangle);
            using (Bitmap shot = new Bitmap(r.Width, r.Height))
            using (MemoryStream data = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(shot)) g.CopyFromScreen(r.Location, Point.Empty, r.Size);
                shot.Save(data, System.Drawing.Imaging.ImageFormat.Bmp);
                return data.ToArray();
            }
        }

        /// <summary>The file the sound device stand-in writes what is played to.</summary>
        public static string Played { get { return Path.Combine(Path.GetDirectoryName(typeof(App).Assembly.Location), "played.raw"); } }

        /// <summary>
        /// Writes a patch of 50 ms holding one sample value, 16-bit stereo 44.1 kHz, where SoundBank
        /// reads the sound's file; the program reads its patches when it starts.
        /// </summary>
        public static void WritePatch(Caxixi.InstrumentSound sound, short value)
        {
            string path = new Caxixi.Sound.SoundBank().GetPatchLocation(sound).Replace('\\', '/');
            int size = 8820;
            using (BinaryWriter w = new BinaryWriter(File.Open(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)))
            {
                w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + size);
                w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16);
                w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(176400); w.Write((short)4); w.Write((short)16);
                w.Write(System.Text.Encoding.ASCII.GetBytes("data")); w.Write(size);
                for (int i = 0; i < size / 2; i++) w.Write(value);
            }
        }

        /// <summary>Whether the sound device stand-in has played a run of the given sample value.</summary>
        public static bool HasPlayed(short value)
        {
            if (!File.Exists(Played)) return false;
            byte[] data = File.ReadAllBytes(Played);
            int run = 0;
            for (int i = 0; i + 1 < data.Length && run < 100; i += 2)
                run = BitConverter.ToInt16(data, i) == value ? run + 1 : 0;
            return run >= 100;
        }

        /// <summary>
        /// How often SoundBank has played the direction, as its ring of players counts (up to 4),
        /// and the patch its players hold.
        /// </summary>
        public static int Hits(Caxixi.Motion.PulseType type)
        {
            return Get<int[]>(Part<Caxixi.Sound.SoundBank>("_SoundBank"), "_BufferIndex")[(int)type];
        }

        public static string Patch(Caxixi.Motion.PulseType type)
        {
            return Get<System.Media.SoundPlayer[,]>(Part<Caxixi.Sound.SoundBank>("_SoundBank"), "_TonePlayer")[(int)type, 0].SoundLocation;
        }

        /// <summary>The 16-bit sample of the left channel at a time, in ms, of a WAV file the program wrote.</summary>
        public static short SampleAt(string wavFile, double milliseconds)
        {
            byte[] data = File.ReadAllBytes(wavFile.Replace('\\', '/'));
            return BitConverter.ToInt16(data, 44 + 4 * ((int)(milliseconds * 44.1) + 10));
        }

        /// <summary>The time, in ms, of the first sample that is not silent.</summary>
        public static double FirstSound(string wavFile)
        {
            byte[] data = File.ReadAllBytes(wavFile.Replace('\\', '/'));
            for (int i = 44; i + 1 < data.Length; i += 2)
                if (BitConverter.ToInt16(data, i) != 0) return (i - 44) / 4 / 44.1;
            return -1;
        }

        public static Caxixi.CaxixiFacade Engine { get { return CaxixiCore.Engine; } }

        /// <summary>A private part of the engine, such as its sound map.</summary>
        public static T Part<T>(string field) { return Get<T>(CaxixiCore.Engine, field); }

        public void Navigate(string button)
        {
            Tap(Get<ToggleButton>(Get<NavigationBar>(Root, "_navigationBar"), button));
        }

        /// <summary>Types on the on-screen keyboard: letters, '\b' for Back, '\n' for Save, '\x1b' for Cancel.</summary>
        public void Type(string text)
        {
            ToggleButton[] keys = Get<ToggleButton[]>(Get<Keyboard>(Get<TextInputDialog>(Root, "_keyboard"), "_keyBoard"), "_keys");
            foreach (char c in text)
            {
                Keys key = c == '\b' ? Keys.Back : c == '\n' ? Keys.Enter : c == '\x1b' ? Keys.Cancel : (Keys)char.ToUpper(c);
                Tap(Array.Find(keys, k => (Keys)k.Tag == key));
            }
        }

        /// <summary>Raises the form's Deactivate or Activated event, as the window system does.</summary>
        public void Activate(bool active)
        {
            typeof(Form).GetMethod(active ? "OnActivated" : "OnDeactivate", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Form, new object[] { EventArgs.Empty });
        }

        public static RootFrame Root { get { return (RootFrame)Visuals.Root; } }

        public static string PageName { get { return Visuals.Root.ActivePage.Name; } }

        public static T Page<T>(string name) where T : Page { return (T)Visuals.Root.GetPage(name); }

        /// <summary>A private field of one of the program's objects, such as a page's button.</summary>
        public static T Get<T>(object owner, string field)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
                if (f != null) return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        public void Dispose()
        {
            if (!Form.IsDisposed) Form.Close();
            Pump(50);
        }
    }
}
