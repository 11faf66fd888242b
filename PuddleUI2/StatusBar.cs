/*
 * Draws a 28-pixel-high bar across the screen with a background, three status icons for vibration,
 * playback and recording, and help and exit buttons. The icon fields are swapped by handlers
 * subscribed to engine events, each of which calls Invalidate so the bar redraws, and Render
 * paints whatever images the fields hold at that time. The constructor calls two handlers directly
 * so the first icons match the engine's current state.
 */
using System.Drawing;
using Gooey;
using Caxixi;
using Caxixi.Studio;

namespace PuddleUI2
{
    /// <summary>
    /// Status bar visible for most screens in the UI.
    /// </summary>
    internal class StatusBar : Canvas
    {
        Imaging.IImage _imgBackground;
        Imaging.IImage imgComposerStatus;
        Imaging.IImage imgVibrationStatus;
        Imaging.IImage imgRecordStatus;

        Button _btnHelp;
        Button _btnExit;


        public StatusBar()
        {
            Visuals.LoadImageResource( "status_bar.png", out _imgBackground );

            imgComposerStatus = Resources.Images["icon_metronome_off.png"];
            imgRecordStatus = Resources.Images["icon_recording_off.png"];

            // These run before the engine events are subscribed; the recording icon gets no such
            // call and keeps the fixed off image set above.
            Engine_ComposerPlayChanged( CaxixiCore.Engine.ComposerPlaying() );
            Engine_VibrationChanged( CaxixiCore.Engine.Vibration );

            Size = new Size(AppMetrics.ScreenWidth, 28);

            Size pad = new Size( 12, 5 );
            int x = pad.Width;
            // With a height of 28 and a vertical pad of 5, each button is an 18-pixel square
            // placed 5 pixels from the top.
            int diam = Size.Height - (pad.Height * 2);
            _btnHelp = new Gooey.Button();
            _btnHelp.Icon = "icons/icon_help.png";
            _btnHelp.Location = new Point( x, pad.Height );
            _btnHelp.Size = new Size( diam,diam );
            _btnHelp.Clicked += new System.EventHandler( _btnHelp_Clicked );
            x += diam + pad.Width;


            _btnExit = new Gooey.Button();
            _btnExit.Icon = "icons/icon_close.png";
            // The left edge is at width - 18 - 5 - 3, so the exit button's right edge is 8 pixels
            // from the bar's right end.
            _btnExit.Location = new Point(Size.Width - diam-pad.Height-3, pad.Height) ;
            _btnExit.Size = new Size( diam,diam );
            _btnExit.Clicked += new System.EventHandler( _btnExit_Clicked );
            


            AddChild( _btnHelp );
            AddChild( _btnExit );

            CaxixiCore.Engine.VibrationChanged += Engine_VibrationChanged;
            CaxixiCore.Engine.ComposerPlayChanged += Engine_ComposerPlayChanged;
            CaxixiCore.Engine.RecorderStateChanged += Engine_RecorderStateChanged;
        }

        public void Engine_RecorderStateChanged(RecorderState state)
        {        	
    		// ePlaying changes the playback icon, not the recording one; eStopped resets both; any
    		// other state only triggers a redraw.
    		switch (state)
			{
				case RecorderState.ePlaying:
                    imgComposerStatus = Resources.Images["icon_play_on.png"];
					break;
				case RecorderState.eRecording:
                    imgRecordStatus = Resources.Images["icon_recording_on.png"];             
					break;
				case RecorderState.eStopped:
                    imgRecordStatus = Resources.Images["icon_recording_off.png"];
                    imgComposerStatus = Resources.Images["icon_play_off.png"];
					break;
			}
            Invalidate();
        }

        void Engine_ComposerPlayChanged( bool isOn )
        {
            if( isOn )
            {
                imgComposerStatus = Resources.Images["icon_play_on.png"];
            }
            else
            {
                imgComposerStatus = Resources.Images["icon_play_off.png"];
            }

            Invalidate();
        }

        void Engine_VibrationChanged( bool isOn )
        {
            if( isOn )
            {
                imgVibrationStatus = Resources.Images["icon_vibrate_on.png"];
            }
            else
            {
                imgVibrationStatus = Resources.Images["icon_vibrate_off.png"];
            }

            Invalidate();
        }

        void _btnHelp_Clicked( object sender, System.EventArgs e )
        {
            string origin = Visuals.Root.ActivePage.Name;
            // While a help page is showing, the help button acts as a back button.
            if (origin.Contains(HelpPage.HelpPageStub))
            {
                Visuals.Root.NavBack();
            }
            else
            {
                // Number page for help have "_h" attached. Since Play, Recorde
                // and Composer pages all have two parts associated with help,
                // we need to convert the page name to the help page name
                string helpPageName = RootFrame.HelpPageConverter(origin + HelpPage.HelpPageStub);

                // Nothing happens if the converted name has no help page; otherwise the origin
                // page name is passed along with it.
                if (RootFrame.IsHelpPageExist(helpPageName))
                {
                    Visuals.Root.NavigateTo(helpPageName, origin);
                }
            }
        }

        void _btnExit_Clicked( object sender, System.EventArgs e )
        {
            Visuals.Quit();
        }

        public override void Render()
        {
            // The background is drawn first, then the icons at fixed x positions 45, 70 and 95,
            // and base.Render runs after them.
            Visuals.DrawImage( _imgBackground, 0, 0 );

            Visuals.DrawImage( imgVibrationStatus, 45, 5 );
            Visuals.DrawImage( imgComposerStatus, 70, 5 );
            Visuals.DrawImage( imgRecordStatus, 95, 5 );

            base.Render();
        }
    }
}
