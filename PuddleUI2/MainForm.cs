using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Gooey;
using Caxixi;
using Microsoft.WindowsCE.Forms;
using ScreenOrientation = Microsoft.WindowsCE.Forms.ScreenOrientation;
using Microsoft.Win32;

namespace PuddleUI2
{
    /// <summary>
    /// The application form that holds it all together.
    /// </summary>
    public class MainForm : Form
    {
        private IContainer components;
        private RootFrame _rootFrame;
        private Caxixi.Utility.RegistryManager _RegistryManager;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(240, 400);
            this.ControlBox = false;
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.Text = "Caxixi";
            this.WindowState = FormWindowState.Maximized;
            // 
            // MainForm
            // 
            this.Deactivate += new System.EventHandler(this.MainForm_Deactivate);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Activated += new System.EventHandler(this.MainForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.ResumeLayout( false );
        }

        // Added in response to an undetermined bug on some devices, the
        // application changed orientation during play flow. Adding a flag
        // to the app which will check the orientation is corrected whenever
        // the app moves to the foreground.
        private bool _CheckOrientation = true;

        /// <summary>
        /// The constructor.
        /// </summary>
        public MainForm()
        {
            // Cache runs before FixOrientation writes AutoOrientation. Restore runs on Deactivate
            // and Closing.
            _RegistryManager = new Caxixi.Utility.RegistryManager();
            if (_RegistryManager != null)
            {
                _RegistryManager.Cache();
            }
            FixOrientation();

            // DoEvents lets the splash paint before the slow setup below blocks the UI thread.
            Splash splash = new Splash();

            splash.Show();
            Application.DoEvents();

            InstallCleanup();
            // The form must be set up before Visuals.Initialize receives it.
            InitializeComponent();

            // init UI stuff
            Visuals.Initialize( this );

            // Must precede RootFrame, because pages read CaxixiCore.Engine when they are built.
            CaxixiCore.Initialize();

            // create root in UI thread
            _rootFrame = new RootFrame();
            Visuals.Root = _rootFrame;
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            // Retries on every paint until FixOrientation succeeds once.
            if (_CheckOrientation)
            {
                FixOrientation();
            }
            Visuals.Render( e.Graphics );
            base.OnPaint( e );
        }

        protected override void OnPaintBackground( PaintEventArgs e )
        {
            // do NOT do any processing here to prevent mem leak
            // look at: http://support.microsoft.com/default.aspx?scid=kb;en-us;830475
        }


        private void MainForm_Load(object sender, System.EventArgs e)
        {
        }

        private void MainForm_Closing( object sender, CancelEventArgs e )
        {
            CaxixiCore.Uninitialize();

            if (_RegistryManager != null)
            {
                _RegistryManager.Restore();
            }
        }

        private void MainForm_Activated(object sender, System.EventArgs e)
        {
            // _rootFrame stays null until the last step of the constructor.
            if( _rootFrame != null )
                _rootFrame.Resume();

            // Deactivate sets the flag, so each return to the foreground re-caches the settings
            // and forces the orientation again.
            if (_CheckOrientation)
            {
                if (_RegistryManager != null)
                {
                    _RegistryManager.Cache();
                }
                FixOrientation();
            }

            if( Visuals.Root != null )
                Visuals.Root.Invalidate();
        }

        private void MainForm_Deactivate(object sender, System.EventArgs e)
        {
            if( _rootFrame != null )
            _rootFrame.Suspend();
            // Restore runs while the app is in the background. Activated then reapplies this app's
            // orientation.
            _CheckOrientation = true;
            if (_RegistryManager != null)
            {
                _RegistryManager.Restore();
            }
        }

        private void FixOrientation()
        {
            // If the key is missing, OpenSubKey returns null. SetValue then throws inside the try,
            // and the flag stays set for another attempt.
            using (RegistryKey sensorSettings = Registry.CurrentUser.OpenSubKey(@"ControlPanel\MotionSensor", true))
            {
                try
                {
                    // Turn off auto setting for orientation
                    sensorSettings.SetValue("AutoOrientation", 0);

                    SystemSettings.ScreenOrientation = ScreenOrientation.Angle0;

                    // Cleared only when both the registry write and the rotation succeed.
                    _CheckOrientation = false;
                }
                catch (Exception)
                {
                    // Couldn't set the automatic orientation.
                }
            }
        }

        void InstallCleanup()
        {
            try
            {
                string folder = Caxixi.Utility.Path.ProgramFolder();
                // The path is built by plain concatenation, so ProgramFolder must end with a
                // separator. Any IO failure is ignored.
                string path = folder + "InstallHelper.exe";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                path = folder + "CaxixiInstaller.dll";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                // Not a big deal, just fail
            }

        }
    }
}
