/*
 * Keeps a named instrument that maps each of six strike directions to an InstrumentSound, and
 * stores it as one line of text. SetInstrumentSound routes a PulseType to the matching slot, and
 * Reset clears all six slots to eNone. Save and Load write and read the same line, so a saved
 * instrument can be read back. The line holds the word Instrument, then the name, then six integer
 * sound numbers in the order bottom, top, left, right, down, up.
 */
using System;
using System.IO;

using Caxixi.Motion;

namespace Caxixi
{
    public class Instrument
    {
        /// <summary>
        /// Default name until Load or the Name setter replaces it; Reset leaves the name alone.
        /// </summary>
        string _Name = "TalkingDrum";

        InstrumentSound _InstrumentBottom;
        InstrumentSound _InstrumentTop;
        InstrumentSound _InstrumentLeft;
        InstrumentSound _InstrumentRight;
        InstrumentSound _InstrumentDown;
        InstrumentSound _InstrumentUp;

        #region Properties
        public string Name { get { return _Name; } set { _Name = value; } }

        public InstrumentSound InstrumentTopSound { get { return _InstrumentTop; } set { _InstrumentTop = value; } }
        public InstrumentSound InstrumentBottomSound { get { return _InstrumentBottom; } set { _InstrumentBottom = value; } }
        public InstrumentSound InstrumentLeftSound { get { return _InstrumentLeft; } set { _InstrumentLeft = value; } }
        public InstrumentSound InstrumentRightSound { get { return _InstrumentRight; } set { _InstrumentRight = value; } }
        public InstrumentSound InstrumentUpSound { get { return _InstrumentUp; } set { _InstrumentUp = value; } }
        public InstrumentSound InstrumentDownSound { get { return _InstrumentDown; } set { _InstrumentDown = value; } }
        #endregion

        /// <summary>
        /// Returns false and changes nothing for any PulseType other than the six direction values
        /// tested below.
        /// </summary>
        public bool SetInstrumentSound(PulseType iPulseType, InstrumentSound iSound)
        {
            if (iPulseType == PulseType.ePulseBottom) InstrumentBottomSound = iSound;
            else if (iPulseType == PulseType.ePulseTop)	InstrumentTopSound = iSound;
            else if (iPulseType == PulseType.ePulseLeft) InstrumentLeftSound = iSound;
            else if (iPulseType == PulseType.ePulseRight) InstrumentRightSound = iSound;
            else if (iPulseType == PulseType.ePulseDown) InstrumentDownSound = iSound;
            else if (iPulseType == PulseType.ePulseUp) InstrumentUpSound = iSound;
            else return false;

            return true;
        }

        public void Reset()
        {
            _InstrumentBottom = InstrumentSound.eNone;
            _InstrumentTop = InstrumentSound.eNone;
            _InstrumentLeft = InstrumentSound.eNone;
            _InstrumentRight = InstrumentSound.eNone;
            _InstrumentDown = InstrumentSound.eNone;
            _InstrumentUp = InstrumentSound.eNone;
        }

        /// <summary>
        /// Reads exactly one line from the reader's current position, so several instruments can
        /// follow one another in a stream. Any parse exception, such as a non-numeric field, is
        /// caught and reported as false.
        /// </summary>
        public bool Load(StreamReader iStreamReader)
        {
            if (iStreamReader == null) return false;

            try
            {
                char[] separator = { ' ' };

                string line;
                line = iStreamReader.ReadLine();
                if (line == null) return false;

                // Splitting on single spaces means a name containing a space changes the word
                // count. For example, 'Instrument Big Drum 1 2 0 0 3 4' gives nine words and is
                // rejected.
                string[] words = line.Split(separator);
                if (words.Length != 8) return false;

                if (words[0] != "Instrument") return false;

                // The name is taken before any number is checked, so a load that fails later has
                // still replaced it.
                _Name = words[1];

                int instrumentIdx;
                // For 'Instrument Drum 1 2 0 0 3 4', words[2] is 1, so bottom becomes sound 1,
                // then top 2, left 0, right 0, down 3 and up 4.
                instrumentIdx = Int32.Parse(words[2]);
                // Only the upper bound eNumSounds is checked; negative values are cast as they
                // are. A rejected field leaves earlier fields already assigned.
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentBottom = (InstrumentSound)instrumentIdx;

                instrumentIdx = Int32.Parse(words[3]);
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentTop = (InstrumentSound)instrumentIdx;

                instrumentIdx = Int32.Parse(words[4]);
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentLeft = (InstrumentSound)instrumentIdx;

                instrumentIdx = Int32.Parse(words[5]);
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentRight = (InstrumentSound)instrumentIdx;

                instrumentIdx = Int32.Parse(words[6]);
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentDown = (InstrumentSound)instrumentIdx;

                instrumentIdx = Int32.Parse(words[7]);
                if (instrumentIdx > (int)InstrumentSound.eNumSounds) return false;
                _InstrumentUp = (InstrumentSound)instrumentIdx;

            }

            catch { return false; }

            return true;
        }

        /// <summary>
        /// Writes the slots in the same order Load reads them, and write exceptions are caught and
        /// returned as false. A name containing a space is saved but cannot be loaded again.
        /// </summary>
        public bool Save(StreamWriter ioStreamWriter)
        {
            if (ioStreamWriter == null) return false;

            try
            {
                ioStreamWriter.WriteLine("Instrument {0} {1} {2} {3} {4} {5} {6}",
                    _Name, (int)_InstrumentBottom, (int)_InstrumentTop, (int)_InstrumentLeft,
                    (int)_InstrumentRight, (int)_InstrumentDown, (int)_InstrumentUp);
            }

            catch { return false; }

            return true;
        }
    }
}
