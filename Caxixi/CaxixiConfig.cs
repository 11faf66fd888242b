/*
 * Holds the application-wide settings and reads or writes them as a fixed sequence of text lines,
 * each a key followed by its value or values. The constructor fills in defaults, and Load
 * overwrites fields in the same order that Save writes them, so the two methods must keep the same
 * key order and spelling. Load stops at the first line that is missing, misnamed or cannot be
 * parsed, and returns false. Any fields read before that line keep their new values.
 */
using System;

namespace Caxixi
{
    /// <summary>
    /// Global configuration settings
    /// </summary>
    public class CaxixiConfig
    {
        public string _PlayerName;
        public Handedness _Handedness;
        public double _ThresholdX;
        public double _ThresholdY;
        public double _ThresholdZ;
        public bool _VibrationOn;
        /// <summary>
        /// _Tempo and _Beats get no value in the constructor, so they stay 0 until Load reads them.
        /// </summary>
        public int _Tempo;
        public int _Beats;
        public bool _StudioMetronomeOn;
        public bool _StudioLoopOn;
        public bool _StudioAutoTrimFlag;
        public bool _PauseFlag;
        public int _TempoIncrement;
        public bool _CountInFlag;
        public int _TimerInterval;

        /// <summary>
        /// Class constructor
        /// </summary>
        public CaxixiConfig()
        {
            _PlayerName = "Calrara Drummer";
            _Handedness = Handedness.eRightHanded;
            _ThresholdX = 1.0;
            _ThresholdY = 0.75;
            _ThresholdZ = 0.75;
            _VibrationOn = true;
            _PauseFlag = false;
            _StudioMetronomeOn = false;
            _StudioLoopOn = true;
            _StudioAutoTrimFlag = false;
            _TempoIncrement = 2;
            _CountInFlag = false;
            _TimerInterval = 10;
        }

        /// <summary>
        /// Load config info from an input stream
        /// </summary>
        /// <param name="iStreamReader"></param>
        /// <returns></returns>
        public bool Load(System.IO.StreamReader iStreamReader)
        {
            // A null reader yields false with every field left as it was.
            if (iStreamReader == null) return false;
            try
            {
                string line;
                // Splitting on a single space keeps empty tokens, so an extra space adds a token:
                // "Tempo  120" with two spaces splits into three tokens and fails the count check.
                char[] separator = { ' ' };
                string[] tokens;

                // PlayerName
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                // At least one token must follow the key. "PlayerName " still passes, because the
                // trailing space yields an empty second token, and gives an empty name.
                if (tokens.Length < 2) return false;
                // Each line must start with its exact key, with matching case. A line out of order
                // fails here and ends the load with the earlier fields already set.
                if (tokens[0] != "PlayerName") return false;
                // The name is reset before being rebuilt, so a failure on a later line still
                // leaves the new name in place.
                _PlayerName = "";
                // The name may contain spaces. Tokens after the key are rejoined with single
                // spaces, so "PlayerName Calrara Drummer" gives "Calrara Drummer".
                for (int i = 1; i < tokens.Length; i++)
                {
                    if (i > 1) _PlayerName += " ";
                    _PlayerName += tokens[i];
                }
                // Handedness
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                // Every line after the name needs an exact token count (two here, four for
                // thresholds), so these values cannot contain spaces.
                if (tokens.Length != 2) return false;
                if (tokens[0] != "Handed") return false;
                // Only "Right" and "Left" are accepted, which are the two words Save writes.
                if (tokens[1] == "Right")
                {
                    _Handedness = Handedness.eRightHanded;
                }
                else if (tokens[1] == "Left")
                {
                    _Handedness = Handedness.eLeftHanded;
                }
                else return false;
                // ThresholdX ThresholdY ThresholdZ
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 4) return false;
                if (tokens[0] != "Threshold") return false;
                // Double.Parse throws on text it cannot read. The catch below turns that into a
                // false return, and ThresholdX may already be set when Y or Z fails.
                _ThresholdX = Double.Parse(tokens[1]);
                _ThresholdY = Double.Parse(tokens[2]);
                _ThresholdZ = Double.Parse(tokens[3]);
                // VibrationOn
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "VibrationOn") return false;
                // Boolean.Parse accepts "True" or "False" in any case, which covers the text that
                // bool.ToString produces in Save.
                _VibrationOn = Boolean.Parse(tokens[1]);
                // Tempo
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "Tempo") return false;
                // Int32.Parse rejects fractions and out-of-range values by throwing, which also
                // ends in a false return.
                _Tempo = Int32.Parse(tokens[1]);
                // Beats
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "Beats") return false;
                _Beats = Int32.Parse(tokens[1]);
                // MetronomeOn
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "MetronomeOn") return false;
                _StudioMetronomeOn = Boolean.Parse(tokens[1]);
                // LoopOn
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "LoopOn") return false;
                _StudioLoopOn = Boolean.Parse(tokens[1]);
                // AutoTrimFlag
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "AutoTrimFlag") return false;
                _StudioAutoTrimFlag = Boolean.Parse(tokens[1]);
                 // PauseFlag
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "PauseFlag") return false;
                _PauseFlag = Boolean.Parse(tokens[1]);
                // TempoIncrement
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "TempoIncrement") return false;
                _TempoIncrement = Int32.Parse(tokens[1]);
                // CountInFlag
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "CountInFlag") return false;
                _CountInFlag = Boolean.Parse(tokens[1]);
                // TimerInterval
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "TimerInterval") return false;
                _TimerInterval = Int32.Parse(tokens[1]);
            }
            catch
            {
                // Any read or parse exception fails the whole load, and no field is restored to
                // its earlier value.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save config info to an output stream
        /// </summary>
        /// <param name="ioStreamWriter"></param>
        /// <returns></returns>
        public bool Save(System.IO.StreamWriter ioStreamWriter)
        {
            // A null writer yields false and nothing is written.
            if (ioStreamWriter == null) return false;
            try
            {
                // PlayerName 
                ioStreamWriter.WriteLine("PlayerName {0}", _PlayerName);
                // Handedness
                string line = "Handed Right";
                // Any handedness other than left is written as Right, so Load always sees one of
                // its two accepted words.
                if (_Handedness == Handedness.eLeftHanded)
                {
                    line = "Handed Left";
                }
                ioStreamWriter.WriteLine(line);
                // ThresholdX ThresholdY ThresholdZ 
                ioStreamWriter.WriteLine("Threshold {0} {1} {2}",
                    _ThresholdX.ToString(), 
                    _ThresholdY.ToString(), 
                    _ThresholdZ.ToString());
                // VibrationOn
                ioStreamWriter.WriteLine("VibrationOn {0}", _VibrationOn.ToString());
                // Tempo
                ioStreamWriter.WriteLine("Tempo {0}", _Tempo);
                // Beats
                ioStreamWriter.WriteLine("Beats {0}", _Beats);
                // MetronomeOn
                ioStreamWriter.WriteLine("MetronomeOn {0}", _StudioMetronomeOn.ToString());
                // LoopOn
                ioStreamWriter.WriteLine("LoopOn {0}", _StudioLoopOn.ToString());
                // AutoTrimFlag
                ioStreamWriter.WriteLine("AutoTrimFlag {0}", _StudioAutoTrimFlag.ToString());
                // PauseFlag
                ioStreamWriter.WriteLine("PauseFlag {0}", _PauseFlag.ToString());
                // TempoIncrement
                ioStreamWriter.WriteLine("TempoIncrement {0}", _TempoIncrement.ToString());
                // CountInFlag
                ioStreamWriter.WriteLine("CountInFlag {0}", _CountInFlag.ToString());
                // TimerInterval
                ioStreamWriter.WriteLine("TimerInterval {0}", _TimerInterval.ToString());
            }
            catch
            {
                // A write exception gives false, and lines already written stay in the stream.
                return false;
            }
            return true;
        }
    }
}
