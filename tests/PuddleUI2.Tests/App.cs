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
            Form = new MainForm();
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
