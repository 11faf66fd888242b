/*
 * Builds the home page around a circle of instrument pods. Touching a pod hands a UI pulse to the
 * engine, and each engine pulse of types 0 to 4 shakes the matching pod. Each time the page is
 * shown, the pod icons and skins are refreshed from the engine's current instrument assignments.
 * The engine subscription is made once in the constructor.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

using Caxixi;
using Caxixi.Utility;
using Caxixi.Motion;
using Caxixi.Studio;
using Gooey;

namespace PuddleUI2
{
    public class HomePage : Page
    {
        private InstrumentCircle _uiInstrCircle;

        public HomePage()
            :
            base("Home")
        {
            _uiInstrCircle = new InstrumentCircle("Pod");
            // Centres the circle and moves it 15 down. For example, with a 240 by 400 page and a
            // 200 by 200 circle, the location is (20, 115).
            _uiInstrCircle.Location = new Point((this.Size.Width - _uiInstrCircle.Size.Width) / 2, (this.Size.Height - _uiInstrCircle.Size.Height) / 2 + 15);
            _uiInstrCircle.PodTouched += new PodEventHandler(_uiInstrCircle_PodTouched);
            this.AddChild(_uiInstrCircle);

            CaxixiCore.Engine.FireMotionPulse += new MotionPulseHandler(Engine_FireMotionPulse);
            this.Shown += new EventHandler(HomePage_Shown);
        }

        private void _messageBox_Closed(Page sender, PageResult result)
        {
        }

        private void _uiInstrCircle_PodTouched(PulseType pulseType)
        {
            // retrieve current time
            DateTime time = Time.Now;

            // call engine's public interface
            CaxixiCore.Engine.UIPulse(pulseType, 2.0f, 100, time);
        }

        private void HomePage_Shown(object sender, EventArgs e)
        {
            int assigned;

            // Pulse types 0 to 4 map one to one onto Buttons 0 to 4. The icon comes from the
            // assigned instrument; instrument 0 gets the plain Pod skin, and any other value gets
            // PodAssigned.
            for (int i = 0; i < 5; i++)
            {
                assigned = CaxixiCore.Engine.GetInstrument((PulseType)i);
                _uiInstrCircle.Buttons[i].Icon = "icons/Instruments/" + ImageFile.GetValue((InstrumentSound)assigned);

                if (assigned != 0)
                    _uiInstrCircle.Buttons[i].Skin = Resources.Skins["PodAssigned"];
                else
                    _uiInstrCircle.Buttons[i].Skin = Resources.Skins["Pod"];
            }
        }

        private void Engine_FireMotionPulse(PulseType pulseType, float pulseAmplitude, ushort numSamples, DateTime time)
        {
            // Only pulse types below 5 have a pod; higher values are ignored.
            int p = (int)pulseType;
            if (p < 5)
            {
                _uiInstrCircle.Shake(pulseType);
            }
        }



    }
}
