/*
 * A 220x220 canvas holds five pod buttons in a cross (top, bottom, left, right and centre) over a
 * circular background image. Each pod is tagged with its PulseType, so presses and clicks can be
 * forwarded as PodTouched and PodClicked with that type. The pod array is indexed by the integer
 * value of PulseType, so the five values used must be distinct and lie between 0 and 4. Shake
 * reuses a single translate animation: it moves a pod 100 pixels down, then reverses its direction
 * on completion to bring the pod back.
 */
using System;
using Gooey;
using System.Drawing;
using System.Windows.Forms;
using Caxixi;
using Caxixi.Motion;
using Button = Gooey.Button;

namespace PuddleUI2
{
    public class InstrumentCircle : Canvas
    {
            private Image _imgBackground;
            public event PodEventHandler PodClicked;
            public event PodEventHandler PodTouched;
            private Button[] _instrumentPods;
            private TranslateAnimation _translateAnim;

            public InstrumentCircle(string skinName)
            {
                // skinName also selects the pod skin from Resources.Skins. A null name throws here
                // on CompareTo, and any name other than an exact "PodEdit" gets the default
                // background.
                if (skinName.CompareTo("PodEdit") == 0)
                {
                    Visuals.LoadImageResource("instr_circle_edit.png", out _imgBackground);
                }
                else
                {
                    Visuals.LoadImageResource("instr_circle.png", out _imgBackground);
                }
                this.Name = "InstrumentCircle";
                Size = new Size(220, 220);
                Size padSize = new Size(60, 60);
                // midX = (220 - 60) / 2 = 80. It serves both axes because the canvas is square, so
                // the centre pod sits at (80, 80).
                int midX = (Size.Width - padSize.Width) / 2;

                _instrumentPods = new Button[5]; // North, South, East, West, and center
                _instrumentPods[(int)PulseType.ePulseTop] = new Button(Resources.Skins[skinName]);
                _instrumentPods[(int)PulseType.ePulseTop].Size = padSize;
                _instrumentPods[(int)PulseType.ePulseTop].Location = new Point(midX, 0);
                _instrumentPods[(int)PulseType.ePulseTop].Tag = PulseType.ePulseTop;
                _instrumentPods[(int)PulseType.ePulseBottom] = new Button(Resources.Skins[skinName]);
                _instrumentPods[(int)PulseType.ePulseBottom].Size = padSize;
                // y = 220 - 60 + 1 = 161, so this pod spans rows 161 to 220; the right pod is
                // placed the same way horizontally.
                _instrumentPods[(int)PulseType.ePulseBottom].Location = new Point(midX, Size.Height - padSize.Height + 1);
                _instrumentPods[(int)PulseType.ePulseBottom].Tag = PulseType.ePulseBottom;
                _instrumentPods[(int)PulseType.ePulseLeft] = new Button(Resources.Skins[skinName]);
                _instrumentPods[(int)PulseType.ePulseLeft].Size = padSize;
                _instrumentPods[(int)PulseType.ePulseLeft].Location = new Point(0, midX);
                _instrumentPods[(int)PulseType.ePulseLeft].Tag = PulseType.ePulseLeft;
                _instrumentPods[(int)PulseType.ePulseRight] = new Button(Resources.Skins[skinName]);
                _instrumentPods[(int)PulseType.ePulseRight].Size = padSize;
                _instrumentPods[(int)PulseType.ePulseRight].Location = new Point(Size.Width - padSize.Width + 1, midX);
                _instrumentPods[(int)PulseType.ePulseRight].Tag = PulseType.ePulseRight;
                _instrumentPods[(int)PulseType.ePulseDown] = new Button(Resources.Skins[skinName]);
                _instrumentPods[(int)PulseType.ePulseDown].Size = padSize;
                _instrumentPods[(int)PulseType.ePulseDown].Location = new Point(midX, midX);
                _instrumentPods[(int)PulseType.ePulseDown].Tag = PulseType.ePulseDown;

                foreach (Button pod in _instrumentPods)
                {
                    AddChild(pod);
                    pod.IconOffset = new Point(8, 8);
                    // All pods share these two handlers, which tell the pods apart only by their
                    // Tag.
                    pod.Clicked += new EventHandler(pod_Clicked);
                    pod.MouseDown += new MouseEventHandler(pod_MouseDown);
                }
                _translateAnim = new TranslateAnimation();
                // The bottom pod is only the initial target; Shake retargets the animation before
                // each run.
                _translateAnim.TargetElement = _instrumentPods[(int)PulseType.ePulseBottom];
                _translateAnim.Duration = 250;
                _translateAnim.Translation = new Point(0, 100);
                _translateAnim.AnimationComplete += new AnimationEventHandler(_translateAnim_AnimationComplete);
            }

            public Button[] Buttons { get { return _instrumentPods; } }

            void _translateAnim_AnimationComplete(Animation animation, UIElement target)
            {
                // Negating Y alternates the translation between (0, 100) and (0, -100). The
                // outward run completes and becomes -100, so the return run starts. When that
                // completes, the value is back to +100, so no third run starts and the next Shake
                // moves outward again.
                _translateAnim.Translation = new Point(0, -_translateAnim.Translation.Y);
                // The run back starts as soon as the run out ends.
                if (_translateAnim.Translation.Y < 0)
                    _translateAnim.Begin();
            }
            void pod_Clicked(object sender, EventArgs e)
            {
                Button button = sender as Button;
                if (PodClicked != null)
                {
                    // Tag holds the boxed PulseType set in the constructor, and the cast unboxes
                    // it back.
                    PodClicked((PulseType)button.Tag);
                }
            }
            void pod_MouseDown(object sender, MouseEventArgs e)
            {
                Button button = sender as Button;
                if (PodTouched != null)
                {
                    // This fires on mouse down, as opposed to PodClicked, which comes from the
                    // pod's Clicked event.
                    PodTouched((PulseType)button.Tag);
                }
            }
            public override void Render()
            {
                // The background is offset (24, 21) inside the canvas; the pods are drawn
                // afterwards by the base render, so they sit on top.
                Visuals.DrawImage(_imgBackground, Location.X + 24, Location.Y + 21);
                base.Render();
            }

            /// <summary>
            /// Moves the pod out and back. A shake still running finishes first.
            /// </summary>
            public void Shake(PulseType pulseType)
            {
                // A request made during a shake is dropped rather than queued, so the requested
                // pod does not move.
                if (_translateAnim.Running)
                    return;
                // Retargeting happens only while idle, so the return run always moves the same pod
                // as the outward run.
                _translateAnim.TargetElement = _instrumentPods[(int)pulseType];
                _translateAnim.Begin();
            }
    }
}
