/*
 * Draws a row of up to 16 toggleable ticks, each 12 wide, whose values are 0 (unchecked), 1
 * (checked) or 2 (disabled) and index three shared tick images. Tapping an active tick flips it
 * between 0 and 1, raises TickToggled with the tick's index and new value, and redraws; disabled
 * ticks ignore taps. InitializeTrack or TickCount sets how many ticks are active, and GetTickValue
 * or TickValues read the results.
 */
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Drawing;

using Gooey;

namespace PuddleUI2
{
    public delegate void TickEventHandler(Trackbar sender, int index, int value);
    
    public class Trackbar : UIContainer
    {
        const int _maxTicks = 16;
        const int _tickWidth = 12;
        
        /// <summary>
        /// Shared by every instance and loaded once by the static constructor; slots 0, 1 and 2
        /// match the tick values unchecked, checked and disabled.
        /// </summary>
        private static Image[] _imgTick;
        
        int[] _tickValueArray;
        int _activeTickCount;

        static Point _tickBoxLocation;
        public event TickEventHandler TickToggled;

        // resources are static, loads files into static memory
        static Trackbar()
        {
            _imgTick = new Image[3];
            
            Visuals.LoadImageResource("skins/tick_unchecked.png", out _imgTick[0]);
            Visuals.LoadImageResource("skins/tick_checked.png", out _imgTick[1]);
            Visuals.LoadImageResource("skins/tick_disabled.png", out _imgTick[2]);

            _tickBoxLocation = new Point(42, 8);
        }
        
        public Trackbar()
        {
            // A new trackbar starts with all 16 ticks active and off; its 192 width equals 16
            // ticks of 12.
            _activeTickCount = _maxTicks;
            _tickValueArray = new int[_maxTicks];
            Size = new Size(192, 27);
            MouseDown += new MouseEventHandler(Trackbar_MouseDown);
        }

        void Trackbar_MouseDown(object sender, MouseEventArgs e)
        {
            // For example, an e.X of 30 gives tick 2.
            int tickIndex = e.X / _tickWidth;
            if (tickIndex >= 0 && tickIndex < _maxTicks)
            {
                if (_tickValueArray[tickIndex] == 0)
                {
                    _tickValueArray[tickIndex] = 1;
                }
                else if (_tickValueArray[tickIndex] == 1)
                {
                    _tickValueArray[tickIndex] = 0;
                }
                else
                {
                    // A value of 2 marks a disabled tick, so the tap is dropped with no event and
                    // no redraw.
                    return;
                }

                if (TickToggled != null)
                {
                    TickToggled(this, tickIndex, _tickValueArray[tickIndex]);
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Performs no bounds check, so the index must fall inside the array or the access throws.
        /// </summary>
        public int GetTickValue(int index)
        {
            return _tickValueArray[index];
        }

        /// <summary>
        /// Returns false and changes nothing when the count exceeds 16. Otherwise TickCount first
        /// disables every tick from tickCount up, then the first tickCount values are copied from
        /// ticks, which must hold at least that many. Copied values are not checked, so each should
        /// be 0, 1 or 2 to index a tick image.
        /// </summary>
        public bool InitializeTrack(int tickCount, int[] ticks)
        {
            if (tickCount > _maxTicks)
                return false;
            
            this.TickCount = tickCount;
            for (int i = 0; i < tickCount; i++)
            {
                _tickValueArray[i] = ticks[i];
            }
            Invalidate();
            return true;
        }
        
        /// <summary>
        /// Ticks below the new count that were disabled become 0, while checked or unchecked ones
        /// keep their state; every tick at or above the count becomes 2. For example, going from 16
        /// to 8 disables ticks 8 to 15, and going back to 16 turns them on as 0.
        /// </summary>
        public int TickCount
        {
            get { return _activeTickCount; }

            set
            {
                _activeTickCount = value;
                for (int i = 0; i < _maxTicks; i++)
                {
                    if (i < _activeTickCount && _tickValueArray[i] == 2)
                    {
                        _tickValueArray[i] = 0;
                    } 
                    else if (i >= _activeTickCount)
                    {
                        _tickValueArray[i] = 2;
                    }
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Turns off only the active ticks; disabled ticks stay at 2.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < _activeTickCount; i++)
                _tickValueArray[i] = 0;
            
            Invalidate();
        }

        /// <summary>
        /// Returns the live array rather than a copy, so a caller's edits change the ticks without
        /// a redraw. A replacement array should hold 16 values from 0 to 2, because TickCount and
        /// the mouse handler index up to 15.
        /// </summary>
        public int[] TickValues
        {
            get { return _tickValueArray; }
            set { _tickValueArray = value; }
        }

        /// <summary>
        /// Draws every array entry left to right from Location, stepping 12 per tick and using each
        /// value as the image index.
        /// </summary>
        public override void Render()
        {
            int x, y;

            x = this.Location.X;
            y = this.Location.Y;

            foreach (int tickValue in _tickValueArray)
            {
                Visuals.DrawImage(_imgTick[tickValue], x, y);
                Visuals.DrawImage(_imgTick[tickValue], x, y);
                x += _tickWidth;
            }
        }
    }
}
