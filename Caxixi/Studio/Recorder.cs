/*
 * Captures timed sound pulses while recording, keeps them alongside backing-track pulses, and
 * turns both into a WAV file that a privately owned Looper plays back. A registered SoundMap feeds
 * OnSoundPulse, which stamps each pulse with its time since the recording began. Record,
 * PauseRecord, ResumeRecord and Stop move through the RecorderState values and add each finished
 * segment to the running duration through UpdateRecording. Stop after recording exports the merged
 * pulses to the recording file and loads it into the player, and Play needs that file before it
 * will start. Save and Load store both pulse lists and the duration as text.
 */
using System;
using System.Collections.Generic;
using System.Media;
using Caxixi.Sound;
using Caxixi.Utility;

namespace Caxixi.Studio
{
    /// <summary>
    /// Recorder object
    /// </summary>
    public class Recorder
    {
        /// <summary>
        /// Most public operations check _State first and return false when it does not match.
        /// </summary>
        private RecorderState _State; // recorder state;
        private DateTime _StartTime; // time when recording/playback started
        private DateTime _PauseTime; // time when recording/playback paused
        /// <summary>
        /// This is the sum of all finished segments, after any auto trim. It is also the time base
        /// that pulses in the current segment are added onto.
        /// </summary>
        private double _RecordingDuration; // recording duration (in milliseconds)
        private List<TimedSoundPulse> _PulseList; // list of timed sound pulses, recording
        private List<TimedSoundPulse> _BackingPulseList; // list of timed sound pulses, backing track
        private bool _AutoTrimFlag; // whether to trim the last pass on exit
        private bool _CountInFlag; // whether to play a count in before recording
        private Composer _Composer; // composer
        private Mixer _Mixer; // mixer
        /// <summary>
        /// _Looper comes from the caller and plays the backing track. _Player is created here and
        /// plays the exported recording.
        /// </summary>
        private Looper _Looper; // the track looper (stored here so we can turn it off when recording pauses)
        private Looper _Player; // player

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="iComposer">Composer</param>
        /// <param name="iMixer">Mixer</param>
        /// <param name="iLooper">Looper</param>
        public Recorder(Composer iComposer, Mixer iMixer, Looper iLooper)
        {
            _Composer = iComposer;
            _Mixer = iMixer;
            _State = RecorderState.eStopped;
            _RecordingDuration = 0;
            _PulseList = new List<TimedSoundPulse>();
            _BackingPulseList = new List<TimedSoundPulse>();
            _Player = new Looper();
            _Looper = iLooper;
            _AutoTrimFlag = false;
            _CountInFlag = false;
        }

        /// <summary>
        /// Register a SoundMap object with this recorder so that it receives sound pulse events
        /// </summary>
        /// <param name="iSoundMap"></param>
        /// <returns></returns>
        public bool RegisterSoundMap(SoundMap iSoundMap)
        {
            // Each call adds another handler, so registering the same SoundMap twice records each
            // of its pulses twice.
            iSoundMap.FireSoundPulse += new SoundPulseHandler(OnSoundPulse);
            return true;
        }

        /// <summary>
        /// Start recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool Record()
        {
            // Only a stopped recorder can start. A paused one must go through ResumeRecord.
            if (_State != RecorderState.eStopped)
            {
                return false;
            }

            if(_Composer != null)
                _Composer.GetReady();

            // The count-in plays synchronously and blocks, so it ends before the backing track
            // starts and before the start time is taken. Its length is not part of the recording.
            if (_CountInFlag)
                CountInRecording();

            if (_Composer != null && _Looper != null && _Composer.BackingTrackOn)
                _Looper.PlayLooping();

            // The duration restarts at 0, so pulses from now on are timed from this moment.
            _StartTime = Time.Now;
            _RecordingDuration = 0;
            _State = RecorderState.eRecording;

            return true;
        }

        /// <summary>
        /// Pause a current recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool PauseRecord()
        {
            if (_State != RecorderState.eRecording)
            {
                return false;
            }

            // The backing loop is stopped so it does not play on while nothing is recorded.
            if (_Composer != null && _Looper != null && _Composer.BackingTrackOn)
                _Looper.Stop();

            _PauseTime = Time.Now;
            // The time since the last Record or ResumeRecord becomes one segment. With auto trim
            // on, UpdateRecording may shorten it to whole measures.
            TimeSpan duration = _PauseTime - _StartTime;
            double durationInMilliseconds = duration.TotalMilliseconds;
            UpdateRecording(durationInMilliseconds);
            // In the paused state, OnSoundPulse ignores incoming pulses.
            _State = RecorderState.eRecordingPaused;
            return true;
        }

        /// <summary>
        /// Resume a paused recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool ResumeRecord()
        {
            if (_State != RecorderState.eRecordingPaused)
            {
                return false;
            }

            if (_CountInFlag)
                CountInRecording();

            if (_Composer != null && _Looper != null && _Composer.BackingTrackOn)
                _Looper.PlayLooping();

            // Only the start time is reset. The accumulated duration stays, so pulses after the
            // resume are timed after the earlier segments.
            _StartTime = Time.Now;
            _State = RecorderState.eRecording;
            return true;
        }

        /// <summary>
        /// Start playing the current recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool Play()
        {
            if (_PulseList == null || _Composer == null)
            {
                return false;
            }

            if (_State != RecorderState.eStopped)
            {
                return false;
            }

            // ensure the music is exported
            string filename = Caxixi.Utility.Path.RecordingFilename();
            // Play needs the WAV written by Stop or Load. Without that file it fails, and the
            // state stays stopped.
            if (!System.IO.File.Exists(filename))
            {
                return false;
            }

            // start player
            if (_Player == null)
            {
                return false;
            }
            // The recording loops until Stop is called.
            _Player.PlayLooping();

            // set the state
            _State = RecorderState.ePlaying;

            return true;
        }

        /// <summary>
        /// Pause the play back of the current recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool PausePlay()
        {
            return false;
        }

        /// <summary>
        /// Resume playing of the currently paused recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool ResumePlay()
        {
            return false;
        }

        /// <summary>
        /// Stop recording or playing
        /// </summary>
        /// <returns>true/false</returns>
        public bool Stop()
        {
            if(_PulseList == null)
            {
                return false;
            }

            // 1. If recording, update, write to wav file
            if (_State == RecorderState.eRecording || _State == RecorderState.eRecordingPaused)
            {
                if (_Composer != null && _Looper != null && _Composer.BackingTrackOn)
                    _Looper.Stop();

                // The time since the last Record or ResumeRecord is passed to UpdateRecording as
                // the closing segment.
                _PauseTime = Time.Now;
                TimeSpan duration = _PauseTime - _StartTime;
                double durationInMilliseconds = duration.TotalMilliseconds;
                UpdateRecording(durationInMilliseconds);
                string filename = Caxixi.Utility.Path.RecordingFilename();
                try
                {
                    // If export returns false, as it does when both lists are empty, nothing is
                    // loaded. The recorder still ends stopped with its pulses kept.
                    if (ExportToWav(filename))
                    {
                        if (_Player != null)
                        {
                            _Player.Load(filename);
                        }
                    }
                }
                catch (Exception)
                {
                    // discard the recording on failure
                    _State = RecorderState.eStopped;
                    // The state is set to stopped first because Clear refuses any other state.
                    // Clear also deletes the recording file, and the exception is then passed on
                    // to the caller.
                    Clear();
                    throw;
                }
            }
            // 2. If playing, stop playing
            else if (_State == RecorderState.ePlaying || _State == RecorderState.ePlayingPaused)
            {
                if (_Player != null)
                {
                    _Player.Stop();
                }
            }

            // set the state
            _State = RecorderState.eStopped;

            return true;
        }

        /// <summary>
        /// Clear the recording
        /// </summary>
        /// <returns>true/false</returns>
        public bool Clear()
        {
            if (_PulseList == null)
            {
                return false;
            }

            // Clearing is refused while recording or playing.
            if (_State != RecorderState.eStopped)
            {
                return false;
            }

            // reset the duration
            _RecordingDuration = 0;

            // - clear the pulse list
            _PulseList.Clear();

            // - clear the backing pulse list
            _BackingPulseList.Clear();

            // - delete the file
            string filename = Caxixi.Utility.Path.RecordingFilename();
            if (System.IO.File.Exists(filename))
            {
                // Deleting the file means a later Play finds nothing and returns false.
                System.IO.File.Delete(filename);
            }

            return true;
        }

        /// <summary>
        /// Load the recording from an input stream
        /// </summary>
        /// <param name="iStreamReader"></param>
        /// <returns>true/false</returns>
        public bool Load(System.IO.StreamReader iStreamReader)
        {
            if (iStreamReader == null) return false;
            try
            {
                string line;
                char[] separator = { ' ' };
                string[] tokens;

                // Backing pulses
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length !=2) return false;
                if (tokens[0] != "#BackingPulses") return false;
                // The expected text starts with "#BackingPulses 2" followed by two lines such as
                // "0 1500 3 0.8 120" (tag, time, instrument, amplitude, period). Then comes
                // "#RecordingPulses" with lines tagged 1, and last a line such as "Duration 8000".
                int count = Int32.Parse(tokens[1]);

                // Both sections are parsed into temporary lists first, so a malformed line returns
                // false before the current lists are touched.
                List<TimedSoundPulse> backingList = new List<TimedSoundPulse>();
                for (int i=0; i<count; i++)
                {
                    line = iStreamReader.ReadLine();
                    if (line == null) return false;
                    tokens = line.Split(separator);
                    if (tokens.Length != 5) return false;
                    // The tag must match its section, so a recording line under the backing header
                    // fails the load.
                    if (tokens[0] != "0") return false; // backing = 0
                    TimedSoundPulse pulse = new TimedSoundPulse();
                    pulse._Time = Double.Parse(tokens[1]);
                    pulse._SoundPulse._Instrument = Byte.Parse(tokens[2]);
                    pulse._SoundPulse._Amplitude = Single.Parse(tokens[3]);
                    pulse._SoundPulse._Period = UInt16.Parse(tokens[4]);
                    backingList.Add(pulse);
                }

                // Recording pulses
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length !=2) return false;
                if (tokens[0] != "#RecordingPulses") return false;
                count = Int32.Parse(tokens[1]);

                List<TimedSoundPulse> recordingList = new List<TimedSoundPulse>();
                for (int i = 0; i < count; i++)
                {
                    line = iStreamReader.ReadLine();
                    if (line == null) return false;
                    tokens = line.Split(separator);
                    if (tokens.Length != 5) return false;
                    if (tokens[0] != "1") return false; // recording = 1
                    TimedSoundPulse pulse = new TimedSoundPulse();
                    pulse._Time = Double.Parse(tokens[1]);
                    pulse._SoundPulse._Instrument = Byte.Parse(tokens[2]);
                    pulse._SoundPulse._Amplitude = Single.Parse(tokens[3]);
                    pulse._SoundPulse._Period = UInt16.Parse(tokens[4]);
                    recordingList.Add(pulse);
                }

                // Duration
                line = iStreamReader.ReadLine();
                if (line == null) return false;
                tokens = line.Split(separator);
                if (tokens.Length != 2) return false;
                if (tokens[0] != "Duration") return false;
                double duration = Double.Parse(tokens[1]);

                // From here the live lists are replaced. An exception after this point, such as
                // one from the export, still returns false but leaves the new pulses in place.
                _BackingPulseList.Clear();
                for (int i=0; i<backingList.Count; i++)
                {
                    _BackingPulseList.Add(backingList[i]);
                }

                _PulseList.Clear();
                for (int i=0; i<recordingList.Count; i++)
                {
                    _PulseList.Add(recordingList[i]);
                }

                string filename = Caxixi.Utility.Path.RecordingFilename();
                // If the export returns false, Load still succeeds, but no playable file is loaded
                // for Play.
                if (ExportToWav(filename))
                {
                    if (_Player != null)
                    {
                        _Player.Load(filename);
                    }
                }

                // The duration is set last, so it changes only when the export and player load
                // have not thrown.
                _RecordingDuration = duration;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save the recording to an output stream
        /// </summary>
        /// <param name="ioStreamWriter"></param>
        /// <returns>true/false</returns>
        public bool Save(System.IO.StreamWriter ioStreamWriter)
        {
            if (ioStreamWriter == null) return false;
            if (_BackingPulseList == null || _PulseList == null) return false;
            try
            {
                int count;
                // Backing pulses
                count = _BackingPulseList.Count;
                ioStreamWriter.WriteLine("#BackingPulses {0}",count);
                for (int i=0; i<count; i++)
                {
                    TimedSoundPulse pulse = _BackingPulseList[i];
                    ioStreamWriter.WriteLine("{0} {1} {2} {3} {4}",
                        0,
                        pulse._Time,
                        pulse._SoundPulse._Instrument,
                        pulse._SoundPulse._Amplitude,
                        pulse._SoundPulse._Period);
                }

                // Recording pulses
                count = _PulseList.Count;
                ioStreamWriter.WriteLine("#RecordingPulses {0}", count);
                for (int i = 0; i < _PulseList.Count; i++)
                {
                    TimedSoundPulse pulse = _PulseList[i];
                    ioStreamWriter.WriteLine("{0} {1} {2} {3} {4}",
                        1,
                        pulse._Time,
                        pulse._SoundPulse._Instrument,
                        pulse._SoundPulse._Amplitude,
                        pulse._SoundPulse._Period);
                }

                // Duration
                ioStreamWriter.WriteLine("Duration {0}", _RecordingDuration.ToString());
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Export recording to a WAV file
        /// </summary>
        /// <param name="ioFilename">name for WAV file</param>
        /// <returns>true/false</returns>
        public bool ExportToWav(string ioFilename)
        {
            if (_PulseList == null)
            {
                return false;
            }

            if (_BackingPulseList == null)
            {
                return false;
            }

            if (_Mixer == null)
            {
                return false;
            }

            // With nothing to mix, no file is written and the result is false.
            if (_BackingPulseList.Count == 0 && _PulseList.Count == 0)
            {
                return false;
            }

            // merge the 2 lists
            List<TimedSoundPulse> outputList = new List<TimedSoundPulse>();
            for (int i = 0; i < _BackingPulseList.Count; i++)
            {
                // Backing pulses come first, then recorded ones. The merged list is not sorted by
                // time here.
                outputList.Add(_BackingPulseList[i]);
            }
            for (int i = 0; i < _PulseList.Count; i++)
            {
                outputList.Add(_PulseList[i]);
            }

            // Export
            if (!_Mixer.Mix(outputList, ioFilename))
            {
                return false;
            }

            // Success also requires the file to exist after mixing.
            if (!System.IO.File.Exists(ioFilename))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// State
        /// </summary>
        public RecorderState State
        {
            get { return _State; }
        }

        /// <summary>
        /// Recording empty ?
        /// </summary>
        public bool RecordingEmpty
        {
            get 
            {
                // Emptiness is judged by duration, not by pulse count. With auto trim on, a first
                // segment shorter than one measure leaves the duration at 0.
                return _RecordingDuration == 0;
            }
        }

        /// <summary>
        /// Auto Trim Flag
        /// </summary>
        public bool AutoTrimFlag
        {
            get { return _AutoTrimFlag; }
            set { _AutoTrimFlag = value; }
        }

        /// <summary>
        /// Count In Flag
        /// </summary>
        public bool CountInFlag
        {
            get { return _CountInFlag; }
            set { _CountInFlag = value; }
        }

        /// <summary>
        /// Recording duration in milliseconds
        /// </summary>
        public double RecordingDuration
        {
            get { return _RecordingDuration; }
        }

        /// <summary>
        /// Called when a sound event (InstrumentSound, amplitude, period, time) occurs
        /// </summary>
        /// <param name="iInstrument"></param>
        /// <param name="iAmplitude"></param>
        /// <param name="iPeriod"></param>
        /// <param name="iTime"></param>
        private void OnSoundPulse(InstrumentSound iInstrument, Single iAmplitude, UInt16 iPeriod, DateTime iTime)
        {
            // Pulses that arrive while paused, playing or stopped are dropped.
            if (_State == RecorderState.eRecording)
            {
                // 1. compute sound pulse time, relative to start of recording
                DateTime now = Time.Now;
                TimeSpan span = now - _StartTime;
                // For example, with 4000 ms already recorded and 1500 ms since the last start, the
                // pulse time is 4000 + 1500 - 300 = 5200 ms.
                double pulseTime = _RecordingDuration + span.TotalMilliseconds - _RecordOffset;
                // 2. add sound pulse object to list
                SoundPulse pulse = new SoundPulse((byte)iInstrument, iAmplitude, iPeriod);
                TimedSoundPulse timedPulse = new TimedSoundPulse(pulseTime, pulse);
                if (_PulseList != null)
                {
                    _PulseList.Add(timedPulse);
                }
            }
        }

        /// <summary>
        /// play the recording count-in
        /// </summary>
        /// <returns></returns>
        private bool CountInRecording()
        {
            string filename = Caxixi.Utility.Path.CountInTrackFilename();
            // Without a count-in file the method returns false and recording goes ahead with no
            // count-in, since callers ignore the result.
            if (!System.IO.File.Exists(filename))
            {
                return false;
            }
            SoundPlayer player = new SoundPlayer();
            if (player == null)
            {
                return false;
            }
            player.SoundLocation = filename;
            player.Load();
            // PlaySync blocks the calling thread until the count-in ends.
            player.PlaySync();
            return true;
        }

        /// <summary>
        /// Update the current recording with a new segment of specified duration
        /// </summary>
        /// <param name="iDuration">duration in milliseconds</param>
        /// <returns>true/false</returns>
        private bool UpdateRecording(double iDuration)
        {
            if (_Composer == null)
            {
                return false;
            }

            if (_BackingPulseList == null)
            {
                return false;
            }

            // get the pulses for the new segment
            if(_Composer.LoopFlag)
            {
                // When the composer is looping, it is given the current duration, the segment
                // length and the trim flag, and it fills _BackingPulseList for the segment. A
                // false result ends the update without changing the duration.
                if (!_Composer.GetLoopPulses(_RecordingDuration, iDuration, 
                    _AutoTrimFlag,_BackingPulseList))
                {
                    return false;
                }
            }

            // Auto Trim
            if(_AutoTrimFlag)
            {
                double measureDuration = _Composer.MeasureDuration;
                // For example, with 2000 ms measures and a 5300 ms segment, the count is 2. Pulses
                // after _RecordingDuration + 4000 are trimmed, and the segment counts as 4000 ms.
                int measureCount = (int)(iDuration / measureDuration);
                double timeThreshold = _RecordingDuration + measureCount * measureDuration;
                Trim(timeThreshold);
                // The segment is rounded down to whole measures, so the next segment starts on a
                // measure boundary.
                iDuration = measureDuration * measureCount;
            }

            // update the total recording duration
            _RecordingDuration = _RecordingDuration + iDuration;

            return true;
        }

        /// <summary>
        /// Trim recording to specified time threshold
        /// </summary>
        /// <param name="iTimeThreshold">time in milliseconds</param>
        /// <returns>true/false</returns>
        private bool Trim(double iTimeThreshold)
        {
            if (_PulseList == null)
            {
                return false;
            }
            bool quit = false;
            bool rangeFound = false;
            int clipPoint = _PulseList.Count - 1;
            // The scan runs from the end and stops at the first pulse at or before the threshold.
            // This relies on pulses being appended in time order.
            for (int i = _PulseList.Count - 1; i >= 0 && !quit; i--)
            {
                double time = _PulseList[i]._Time;
                if (time > iTimeThreshold)
                {
                    // For example, with times 100, 900, 2100 and 2500 and a 2000 threshold, the
                    // clip point settles at index 2, and the last two pulses are removed.
                    clipPoint = i;
                    rangeFound = true;
                }
                else if (time <= iTimeThreshold)
                {
                    quit = true;
                }
            }
            // With an empty list or no pulse past the threshold, nothing is removed and the result
            // is still true.
            if (rangeFound)
            {
                _PulseList.RemoveRange(clipPoint, _PulseList.Count - clipPoint);
            }
            return true;
        }

        // data
        private static int _RecordOffset = 300; // recording offset in ms
    }
}
