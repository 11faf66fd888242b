/*
 * Shows a full-screen splash image and closes itself 3.5 seconds after construction, using a
 * WinForms timer that is started once the form is built.
 */
using System.Windows.Forms;

namespace PuddleUI2
{
    public class Splash : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private PictureBox pictureBox1;
        private Timer _Timer;

        public Splash()
        {
            _Timer = new Timer();
            _Timer.Interval = 3500;
            _Timer.Tick += _Timer_Tick;
            InitializeComponent();
            _Timer.Enabled = true;
        }

        void _Timer_Tick(object sender, System.EventArgs e)
        {
            // The timer is disabled before closing so the tick runs only once.
            _Timer.Enabled = false;
            Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(240, 400);
            // 
            // Splash
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 320);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Location = new System.Drawing.Point(0, 0);
            this.MinimizeBox = false;
            this.Name = "Splash";
            this.Text = "Splash";
            this.WindowState = FormWindowState.Maximized;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
