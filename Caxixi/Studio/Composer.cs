using System;
using System.Collections.Generic;
using System.IO;

using Caxixi.Utility;
using Caxixi.Sound;

namespace Caxixi.Studio
{
	/// <summary>
	/// Holds a grid of tracks with one cell per tick, plus the pulse lists derived from it. Every
	/// mutating call sets _DirtyFlag, so GetReady rebuilds the looped backing mix only after a
	/// change.
	/// </summary>
	public class Composer
	{
		private const int kMaxTracks = 5;

		private int _NumTracks;
		private int _Tempo;
		private int _Beats;
		private int _Ticks;					// Number of ticks per beat.

		private InstrumentSound[] _TrackInstrumentSound;
		private bool[] _TrackMuteFlag;

		/// <summary>
		/// With the defaults, 8 beats of 2 ticks give 16 cells per track.
		/// </summary>
		private int[][] _Track;				// [tracks][beats * ticks]

		/// <summary>
		/// Hit times in ms from the start of one measure. The list is empty for muted tracks and
		/// tracks set to eNone.
		/// </summary>
		private List<TimedSoundPulse>[] _TrackPulseList;
		private List<TimedSoundPulse> _MetronomePulseList;

		private bool _LoopFlag;
		private bool _MetronomeFlag;

		private Mixer _Mixer;
		private Looper _Looper;

		private bool _DirtyFlag;			// Indicates to GetReady() whether _Looper needs to be updated.


		public Composer(Mixer iMixer, Looper iLooper)
		{
			_Mixer = iMixer;
			_Looper = iLooper;

			// These must be set before Initialize, which sizes every array from them.
			_NumTracks = 5;
			_Tempo = 120;
			_Beats = 8;
			_Ticks = 2;

			_LoopFlag = true;
			_MetronomeFlag = true;
			_DirtyFlag = true;

			// Initialize also mixes the count-in file through _Mixer during construction.
			Initialize();
		}


		/// <summary>
		/// Create a mix of the backing tracks in a temporary wave file and load that wave file into the Looper.
		/// </summary>
		public void GetReady()
		{
			// MixDown clears the flag only after the Looper has loaded the new file, so a failed
			// mix is retried on the next call.
			if (_DirtyFlag)
			{
				MixDown();
			}
		}


		public bool GetInstrumentSound(int iTrackIndex, ref InstrumentSound oSound)
		{
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			oSound = _TrackInstrumentSound[iTrackIndex];
			return true;
		}


		/// <summary>
		/// Updates InstrumentSound for specified track.
		/// Updates the track's SoundPulseList.
		/// </summary>
		public bool SetInstrumentSound(int iTrackIndex, InstrumentSound iSound)
		{
			// Mutators refuse to run without a Looper; the getters do not check it.
			if (_Looper == null)
			{
				return false;
			}
			
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			_TrackInstrumentSound[iTrackIndex] = iSound;

			if (!UpdateTrackPulseList(iTrackIndex))
			{
				return false;
			}

			_DirtyFlag = true;

			return true;
		}


		public bool GetTrackMuteFlag(int iTrackIndex, ref bool oTrackMuteFlag)
		{
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}
			
			oTrackMuteFlag = _TrackMuteFlag[iTrackIndex];
			return true;
		}

		
		/// <summary>
		/// Toggles the MuteFlag for the specified track.
		/// Rebuilds the specified track's SoundPulseList.
		/// </summary>
		public bool ToggleTrackMuteFlag(int iTrackIndex)
		{
			if (_Looper == null)
			{
				return false;
			}

			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			_TrackMuteFlag[iTrackIndex] = !_TrackMuteFlag[iTrackIndex];

			if (!UpdateTrackPulseList(iTrackIndex))
			{
				return false;
			}

			_DirtyFlag = true;

			return true;
		}


		/// <summary>
		/// Gets all the beats in the specified track.
		/// </summary>
		public bool GetTrack(int iTrackIndex, int[] oTrack)
		{
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			// oTrack must hold at least Beats * Ticks entries, or Array.Copy throws.
			Array.Copy(_Track[iTrackIndex], oTrack, _Beats * _Ticks);

			return true;
		}


		/// <summary>
		/// Sets all the beats in the specified track.
		/// Rebuilds the specified track's SoundPulseList.
		/// </summary>
		public bool SetTrack(int iTrackIndex, int[] iTrack)
		{
			if (_Looper == null)
			{
				return false;
			}

			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}
			
			// iTrack must hold at least Beats * Ticks entries, or Array.Copy throws.
			Array.Copy(iTrack, _Track[iTrackIndex], _Beats * _Ticks);

			if (!UpdateTrackPulseList(iTrackIndex))
			{
				return false;
			}

			_DirtyFlag = true;

			return true;
		}


		/// <summary>
		/// Sets all the beats in the specified track to zero.
		/// Rebuilds the specified track's SoundPulseList.
		/// </summary>
		public bool ClearTrack(int iTrackIndex)
		{
			if (_Looper == null)
			{
				return false;
			}

			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			for (int i = 0; i < _Beats * _Ticks; i++)
			{
				_Track[iTrackIndex][i] = 0;
			}

			if (!UpdateTrackPulseList(iTrackIndex))
			{
				return false;
			}

			_DirtyFlag = true;

			return true;
		}


		public bool GetBeat(int iTrackIndex, int iBeatIndex, ref int oBeat)
		{
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			if (iBeatIndex < 0 || iBeatIndex >= _Beats * _Ticks)
			{
				return false;
			}

			oBeat = _Track[iTrackIndex][iBeatIndex];
			return true;
		}


		/// <summary>
		/// Rebuilds the specified track's SoundPulseList.
		/// </summary>
		public bool SetBeat(int iTrackIndex, int iBeatIndex, int iBeat)
		{
			if (_Looper == null)
			{
				return false;
			}

			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}

			if (iBeatIndex < 0 || iBeatIndex >= _Beats * _Ticks)
			{
				return false;
			}

			_Track[iTrackIndex][iBeatIndex] = iBeat;

			if (!UpdateTrackPulseList(iTrackIndex))
			{
				return false;
			}

			_DirtyFlag = true;

			return true;
		}


		/// <summary>
		/// NumTracks
		/// </summary>
		public int NumTracks
		{
			get
			{
				return _NumTracks;
			}
			set
			{
				if (_Looper != null)
				{
					_NumTracks = value;

					if (_NumTracks < 1)
					{
						_NumTracks = 1;
					}
					if (_NumTracks > kMaxTracks)
					{
						_NumTracks = kMaxTracks;
					}

					// Reallocates every track and pulse list, so all beats are discarded.
					InitializeTracks();

					_DirtyFlag = true;
				}
			}
		}


		/// <summary>
		/// Tempo
		/// </summary>
		public int Tempo
		{
			get
			{
				return _Tempo;
			}
			set
			{
				if (_Looper != null)
				{
					_Tempo = value;

					if (_Tempo < 30)
					{
						_Tempo = 30;
					}
					if (_Tempo > 240)
					{
						_Tempo = 240;
					}
					
					// Beat length depends on tempo, so the metronome, the count-in file and every
					// track's pulse times are rebuilt.
					UpdateMetronomePulseList();

					UpdateCountInTrack();

					for (int track = 0; track < _NumTracks; track++)
					{
						UpdateTrackPulseList(track);
					}

					_DirtyFlag = true;
				}
			}
		}


		/// <summary>
		/// Beats
		/// </summary>
		public int Beats
		{
			get
			{
				return _Beats;
			}
			set
			{
				if (_Looper != null)
				{
					_Beats = value;

					if (_Beats < 1)
					{
						_Beats = 1;
					}
					if (_Beats > 20)
					{
						_Beats = 20;
					}

					// Reallocates every track at the new length, which clears all beats and
					// rebuilds the metronome for the new beat count.
					InitializeTracks();

					_DirtyFlag = true;
				}
			}
		}


		/// <summary>
		/// Ticks
		/// </summary>
		public int Ticks
		{
			get
			{
				return _Ticks;
			}
			set
			{
				if (_Looper == null)
				{
					return;
				}

				_Ticks = value;

				if (_Ticks < 1)
				{
					_Ticks = 1;
				}
				if (_Ticks > 4)
				{
					_Ticks = 4;
				}

				// As with Beats, this clears all beats.
				InitializeTracks();

				_DirtyFlag = true;
			}
		}


		/// <summary>
		/// MeasureDuration - in milliseconds.
		/// </summary>
		public double MeasureDuration
		{
			get
			{
				// Integer division happens before the multiply. At tempo 70, 60000 / 70 gives 857,
				// so 8 beats give 6856 ms.
				double measureDuration = (60 * 1000 / _Tempo) * _Beats;

				return measureDuration;
			}
		}


		public bool LoopFlag
		{
			get
			{
				return _LoopFlag;
			}
			set
			{
				_LoopFlag = value;

				_DirtyFlag = true;
			}
		}


		public bool MetronomeFlag
		{
			get
			{
				return _MetronomeFlag;
			}
			set
			{
				_MetronomeFlag = value;

				_DirtyFlag = true;
			}
		}


		public bool BackingTrackOn
		{
			get
			{
				return _LoopFlag || _MetronomeFlag;
			}
		}


		/// <summary>
		///  Start if not playing.
		/// </summary>
		/// <returns>true for success, false for failure.</returns>
		public bool Start()
		{
			if (_Looper == null)
			{
				return false;
			}
			// Refreshes the mix first so the Looper plays the current composition.
			GetReady();
			return _Looper.PlayLooping();
		}


		/// <summary>
		///  Stop if playing.
		/// </summary>
		/// <returns>true for success, false for failure.</returns>
		public bool Stop()
		{
			if (_Looper == null)
			{
				return false;
			}
			return _Looper.Stop();
		}


		/// <summary>
		/// Playing
		/// </summary>
		public bool Playing
		{
			get
			{
				if (_Looper == null)
				{
					return false;
				}
				return _Looper.Playing;
			}
		}


		/// <summary>
		/// GetLoopPulses - not supported without an offset and duration.
		/// </summary>
		/// <returns>always false</returns>
		public bool GetLoopPulses(List<TimedSoundPulse> oLoopPulses)
		{
			return false;
		}


		/// <summary>
		/// GetLoopPulses - gets backing track loop sound pulses shifted by specified offset.
		/// Duration of mix is as indicated - returning either when duration is reached or shortly after at the end of the
		/// mixed loop depending upon iAutoTrim.
		/// </summary>
		/// <returns>true for success, false for failure</returns>
		public bool GetLoopPulses(double iStartOffset, double iDuration, bool iAutoTrim, List<TimedSoundPulse> oLoopPulses)
		{
			if (oLoopPulses == null)
			{
				return false;
			}
			
			double tick;
			double tickInterval;
			double measureDuration;
			double duration;
			int numWholeMeasures;
			int measure;
			int track;
			bool doneFlag;
			int i;

			// Get backing track measure duration.
			tickInterval = 60 * 1000 / _Tempo;
			// tickInterval is whole milliseconds. At 120 bpm with 8 beats a measure is 4000 ms.
			measureDuration = tickInterval * _Beats;
			
			// Figure out how many whole measures we can fit in specified duration (e.g. recording length).
			numWholeMeasures = (int) (iDuration / measureDuration);

			// Add measures to the point of exceeding duration.
			for (measure = 0; measure < numWholeMeasures; measure++)
			{
				// Add each track for this measure.
				tick = iStartOffset + measureDuration * measure;
				// For a 10000 ms duration with 4000 ms measures, copies go in at offsets 0 and
				// 4000, leaving 2000 ms for the partial part.
				for (track = 0; track < _NumTracks; track++)
				{
					if (_TrackPulseList[track] != null)
					{
						int size = _TrackPulseList[track].Count;
						for (i = 0; i < size; i++)
						{
							// A struct copy, so shifting its time leaves the stored track list
							// unchanged.
							TimedSoundPulse timedSoundPulse = _TrackPulseList[track][i];
							timedSoundPulse._Time += tick;
							oLoopPulses.Add(timedSoundPulse);
						}
					}
				}
			}
			
			// Add SoundPulses from the nex mixed measure only up throught the specified duration.
			if (iAutoTrim == false)
			{
				// Add each track throught specified duration.
				duration = numWholeMeasures * measureDuration;
				// Track lists are built in ascending tick order, so the first pulse past iDuration
				// ends that track. In the example, only pulses at or before 2000 ms into the
				// measure are added.
				for (track = 0; track < _NumTracks; track++)
				{
					if (_TrackPulseList[track] != null)
					{
						int numPulses = _TrackPulseList[track].Count;
						doneFlag = false;
						for (i = 0; i < numPulses && doneFlag == false; i++)
						{
							TimedSoundPulse stp = _TrackPulseList[track][i];
							double newTime = duration + stp._Time;
							if (newTime <= iDuration)
							{
								stp._Time = iStartOffset + newTime;
								oLoopPulses.Add(stp);
							}
							else
							{
								doneFlag = true;
							}
						}
					}
				}
			}
			else
			{
				// Create a null SoundPulse at end of measure.
				double endOfMeasure = iStartOffset + numWholeMeasures * measureDuration;
				// A marker at the end of the last whole measure: 8000 ms after the start offset in
				// the example, or at the offset when no whole measure fits.
				SoundPulse soundPulse = new SoundPulse((byte) InstrumentSound.eNone, 2, 10);
				TimedSoundPulse timedSoundPulse = new TimedSoundPulse(endOfMeasure, soundPulse);
				// Add it to the end of the list.
				oLoopPulses.Add(timedSoundPulse);
			}
			
			return true;
		}


		/// <summary>
		/// GenerateRecording - mix with specified backing track and save to file as specified.
		/// </summary>
		/// <returns>true for success - currently returns success even if there are hard errors</returns>
		public bool GenerateRecording(List<TimedSoundPulse> iPulseList, double iDuration, bool iBackingLoop, string iFilename)
		{
			if (_Mixer == null)
			{
				return false;
			}
			
			if (_Track == null)
			{
				return false;
			}

			if (_TrackInstrumentSound == null)
			{
				return false;
			}

			if (_TrackMuteFlag == null)
			{
				return false;
			}

			// The caller's list is extended in place with the backing pulses before mixing.
			if (iBackingLoop)
			{
				// Add the backing track (unmuted) to the recording.
			
				// Set up a template sound pulse.
				double time = 0;
				SoundPulse nullSoundPulse = new SoundPulse((byte) InstrumentSound.eNone, 2, 10);
				TimedSoundPulse timedNullSoundPulse = new TimedSoundPulse(time, nullSoundPulse);

				// Get backing track measure duration.
				double tickInterval = 60 * 1000 / _Tempo;
				double subTickInterval = tickInterval / _Ticks;
				double measureDuration = tickInterval * _Beats;
			
				// Figure out how many whole measures we can fit in the specified duration
				// (e.g. recording length).
				int numWholeMeasures = (int) (iDuration / measureDuration);

				// Add measures to the point of exceeding the duration.
				for (int measure = 0; measure < numWholeMeasures; measure++)
				{
					// Add each track for this measure.
					for (int track = 0; track < _NumTracks; track++)
					{
						// Skip muted tracks.
						if (_TrackMuteFlag[track] == true)
						{
							continue;
						}
					
						// Add any played and unmuted sound pulses.
						for (int tickIndex = 0; tickIndex < _Beats * _Ticks; tickIndex++)
						{
							// Unlike UpdateTrackPulseList, this does not skip tracks set to eNone;
							// their hits are added with that instrument value.
							if (_Track[track][tickIndex] != 0)
							{
								// Generate a new SoundPulse.
								time = tickIndex * subTickInterval;
								// The template is a struct, so each Add stores its own _Time.
								timedNullSoundPulse._Time = measure * measureDuration + time;
								timedNullSoundPulse._SoundPulse._Instrument = (byte) _TrackInstrumentSound[track];
								// Add it to the pulse list.
								iPulseList.Add(timedNullSoundPulse);
							}
						}
					}
				}
				
				// Add a pad sound pulse at iDuration to make sure that the backing track loop gets played out.
				time = numWholeMeasures * measureDuration;
				// Backing beats cover only whole measures. The rest of iDuration gets nothing but
				// this pad.
				timedNullSoundPulse._Time = time;
				timedNullSoundPulse._SoundPulse._Instrument = (byte) InstrumentSound.eNone;
				iPulseList.Add(timedNullSoundPulse);
			}

			_Mixer.Mix(iPulseList, iFilename);
			
			return true;
		}


		/// <summary>
		/// Read in a Composition file.
		/// Initialize.
		/// </summary>
		public bool Load(StreamReader iStreamReader)
		{
			if (iStreamReader == null)
			{
				return false;
			}

			try
			{
				string line;
				char[] delimiterChars = {' '};
				string[] words;
			
				// The header lines must come in exactly this order, each as keyword and value
				// separated by one space. A doubled space adds an empty word and fails the count.
				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				words = line.Split(delimiterChars);
				if (words.Length != 2)
				{
					return false;
				}
				if (words[0] != "#Tracks")
				{
					return false;
				}
				int numTracks = int.Parse(words[1]);

				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				words = line.Split(delimiterChars);
				if (words.Length != 2)
				{
					return false;
				}
				if (words[0] != "Tempo")
				{
					return false;
				}
				int tempo = int.Parse(words[1]);
				// Every beat length divides by the tempo.
				if (tempo <= 0)
				{
					return false;
				}
			
				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				words = line.Split(delimiterChars);
				if (words.Length != 2)
				{
					return false;
				}
				if (words[0] != "Beats")
				{
					return false;
				}
				int beats = int.Parse(words[1]);

				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				words = line.Split(delimiterChars);
				if (words.Length != 2)
				{
					return false;
				}
				if (words[0] != "Ticks")
				{
					return false;
				}
				int ticks = int.Parse(words[1]);

				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				words = line.Split(delimiterChars);
				if (words.Length != 3)
				{
					return false;
				}
				if (!(words[0] == "Track#" && words[1] == "InstrumentSound" && words[2] == "MuteFlag"))
				{
					return false;
				}

				InstrumentSound[] trackInstrumentSound;
				trackInstrumentSound = new InstrumentSound[numTracks];
				if (trackInstrumentSound == null)
				{
					return false;
				}

				bool[] trackMuteFlag;
				trackMuteFlag = new bool[numTracks];
				if (trackMuteFlag == null)
				{
					return false;
				}
			
				for (int track = 0; track < numTracks; track++)
				{
					line = iStreamReader.ReadLine();
					if (line == null)
					{
						return false;
					}
					words = line.Split(delimiterChars);
					if (words.Length != 4)
					{
						return false;
					}
					if (words[0] != "Track")
					{
						return false;
					}
					// Track rows must be numbered 0, 1, 2 and so on, in order.
					if (int.Parse(words[1]) != track)
					{
						return false;
					}
					int instrumentSound = int.Parse(words[2]);
					if (instrumentSound > (int)InstrumentSound.eRideCymbal1)
					{
						return false;
					}
					trackInstrumentSound[track] = (InstrumentSound) instrumentSound;
					// Only the exact text Boolean.TrueString, which Save writes, mutes a track.
					// Anything else reads as unmuted.
					trackMuteFlag[track] = Boolean.TrueString == words[3];
				}

				line = iStreamReader.ReadLine();
				if (line == null)
				{
					return false;
				}
				if (line != "Tracks")
				{
					return false;
				}

				int[][] trackBeats;
				trackBeats = new int[numTracks][];
				if (trackBeats == null)
				{
					return false;
				}
			
				// [tracks][beats * ticks]

				for (int track = 0; track < numTracks; track++)
				{
					trackBeats[track] = new int[beats * ticks];
					if (trackBeats[track] == null)
					{
						return false;
					}
				}
			
				for (int track = 0; track < numTracks; track++)
				{
					line = iStreamReader.ReadLine();
					if (line == null)
					{
						return false;
					}
					words = line.Split(delimiterChars);

					// A beat row is "Track", its index, then beats * ticks cells. For example, 8
					// beats of 2 ticks need 18 words.
					if (words.Length != beats * ticks + 2)
					{
						return false;
					}
					if (words[0] != "Track")
					{
						return false;
					}
					if (int.Parse(words[1]) != track)
					{
						return false;
					}

					for (int beat = 0; beat < beats * ticks; beat++)
					{
						trackBeats[track][beat] = int.Parse(words[2 + beat]);
					}
				}

				// Every false return above leaves the current composition untouched. These values
				// go straight into the fields, bypassing the setters' clamping.
				_NumTracks = numTracks;
				_Tempo = tempo;
				_Beats = beats;
				_Ticks = ticks;

				// Initialize resets everything to the loaded sizes, so the parsed data is copied
				// in afterwards.
				Initialize();

				for (int track = 0; track < _NumTracks; track++)
				{
					_TrackInstrumentSound[track] = trackInstrumentSound[track];
					_TrackMuteFlag[track] = trackMuteFlag[track];
					for (int beat = 0; beat < _Beats * _Ticks; beat++)
					{
						_Track[track][beat] = trackBeats[track][beat];
					}
					// Needs this track's instrument, mute flag and beats already in place.
					UpdateTrackPulseList(track);
				}
				UpdateMetronomePulseList();
				UpdateCountInTrack();

				_DirtyFlag = true;
			}
			catch
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Writes a composition file.
		/// 
		/// Format is:
		/// 
		/// #Tracks n			? n is the number of tracks (1..5)
		/// Tempo t				? t is the tempo in bpm (30..240)
		/// Beats b				? b is the number of beats per measure (1..20)
		/// Ticks s				? s is the number of ticks per beat (1..4)
		/// Track# InstrumentSound MuteFlag
		/// Track i iInstSnd mf	? i is the track number, iInstSnd is the integer value of the given instrument sound,
		/// Track i iInstSnd mf	?      mf is "True" or "False" to indicate whether track is muted or not.
		/// Tracks
		/// Track i j j j j j	? j is the 1s and 0 indicating whether a sound pulse occurs on that beat for that track
		/// </summary>
		public bool Save(StreamWriter ioStreamWriter)
		{
			if (ioStreamWriter == null)
			{
				return false;
			}
			
			if (_TrackInstrumentSound == null)
			{
				return false;
			}

			if (_TrackMuteFlag == null)
			{
				return false;
			}
			
			if (_Track == null)
			{
				return false;
			}
			
			try
			{
				ioStreamWriter.WriteLine("#Tracks {0}", _NumTracks);
				ioStreamWriter.WriteLine("Tempo {0}", _Tempo);
				ioStreamWriter.WriteLine("Beats {0}", _Beats);
				ioStreamWriter.WriteLine("Ticks {0}", _Ticks);
				ioStreamWriter.WriteLine("Track# InstrumentSound MuteFlag");
				for (int track = 0; track < _NumTracks; track++)
				{
					// ToString gives the text Load compares against Boolean.TrueString.
					ioStreamWriter.WriteLine("Track {0} {1} {2}", track, (int)_TrackInstrumentSound[track], _TrackMuteFlag[track].ToString());
				}
				ioStreamWriter.WriteLine("Tracks");
				for (int track = 0; track < _NumTracks; track++)
				{
					// One space-prefixed cell per tick follows the index, in the layout Load
					// counts.
					ioStreamWriter.Write("Track {0}", track);
					for (int beat = 0; beat < _Ticks * _Beats; beat++)
					{
						ioStreamWriter.Write(" {0}", _Track[track][beat]);
					}
					ioStreamWriter.WriteLine("");
				}
			}
			catch
			{
				return false;
			}

			return true;
		}


		/// <summary>
		/// Resets every track to eNone and unmuted, then reallocates the grid. All earlier beats
		/// are lost.
		/// </summary>
		private bool Initialize()
		{
			// Initialize Track InstrumentSound and MuteFlags to reasonable defaults.
			_TrackInstrumentSound = new InstrumentSound[_NumTracks];
			if (_TrackInstrumentSound == null)
			{
				return false;
			}
			_TrackMuteFlag = new bool[_NumTracks];
			if (_TrackMuteFlag == null)
			{
				return false;
			}
			for (int track = 0; track < _NumTracks; track++)
			{
				_TrackInstrumentSound[track] = InstrumentSound.eNone;
				_TrackMuteFlag[track] = false;
			}

			// Goes back and initializes TrackBeat and rebuilds the derived PulseLists if needed.
			return InitializeTracks();
		}


		/// <summary>
		/// Rebuilds the metronome and count-in from the current tempo and beats, then allocates
		/// zeroed cells and empty pulse lists. Empty lists match an all-zero grid.
		/// </summary>
		private bool InitializeTracks()
		{
			_MetronomePulseList = new List<TimedSoundPulse>();
			if (_MetronomePulseList == null)
			{
				return false;
			}
			// The list must exist first, since UpdateMetronomePulseList returns false on null.
			UpdateMetronomePulseList();

			UpdateCountInTrack();
		
			_Track = new int[_NumTracks][];
			if (_Track == null)
			{
				return false;
			}

			_TrackPulseList = new List<TimedSoundPulse>[_NumTracks];
			if (_TrackPulseList == null)
			{
				return false;
			}

			bool returnCode = true;
			for (int track = 0;
				track < _NumTracks && returnCode != false;
				track++)
			{
				_Track[track] = new int[_Beats * _Ticks];
				if (_Track[track] == null)
				{
					returnCode = false;
				}

				_TrackPulseList[track] = new List<TimedSoundPulse>();
				if (_TrackPulseList[track] == null)
				{
					returnCode = false;
				}
			}

			return returnCode;
		}


		private bool UpdateTrackPulseList(int iTrackIndex)
		{
			if (iTrackIndex < 0 || iTrackIndex >= _NumTracks)
			{
				return false;
			}
			
			List<TimedSoundPulse> trackPulseList;
			trackPulseList = _TrackPulseList[iTrackIndex];
			if (trackPulseList == null)
			{
				return false;
			}

			// Cleared first so a muted or eNone track ends with an empty list.
			trackPulseList.Clear();

			if (_TrackMuteFlag[iTrackIndex] || _TrackInstrumentSound[iTrackIndex] == InstrumentSound.eNone)
			{
				return true;
			}

			// Set up a template sound pulse.
			double time = 0;
			SoundPulse nullSoundPulse = new SoundPulse((byte) InstrumentSound.eNone, 2, 10);
			TimedSoundPulse timedNullSoundPulse = new TimedSoundPulse(time, nullSoundPulse);

			// Get backing track measure duration.
			double tickInterval = 60 * 1000 / _Tempo;
			// Floating division here. At 120 bpm with 2 ticks, cells fall 250 ms apart and cell 3
			// plays at 750 ms.
			double subTickInterval = tickInterval / _Ticks;

			// Add any played and unmuted sound pulses.
			for (int tickIndex = 0; tickIndex < _Beats * _Ticks; tickIndex++)
			{
				// Any nonzero cell value counts as a hit.
				if (_Track[iTrackIndex][tickIndex] != 0)
				{
					// Generate a new SoundPulse.
					time = tickIndex * subTickInterval;
					timedNullSoundPulse._Time = time;
					timedNullSoundPulse._SoundPulse._Instrument = (byte) _TrackInstrumentSound[iTrackIndex];
					// Add it to the pulse list.
					trackPulseList.Add(timedNullSoundPulse);
				}
			}
			
			return true;
		}


		/// <summary>
		/// UpdateMetronomePulseList
		/// </summary>
		private bool UpdateMetronomePulseList()
		{
			if (_MetronomePulseList == null)
			{
				return false;
			}

			// Clear the PulseList.
			_MetronomePulseList.Clear();

			// Setup a new SoundPulse.
			double time = 0;
			SoundPulse soundPulse = new SoundPulse((byte) InstrumentSound.eTing, 1, 10);
			TimedSoundPulse timedSoundPulse = new TimedSoundPulse(time, soundPulse);
			// Put it on the beginning of the list.
			_MetronomePulseList.Add(timedSoundPulse);
			// Now switch the SoundPulse to the cowbell.
			timedSoundPulse._SoundPulse._Instrument = (byte) InstrumentSound.eCowbell;

			// Generate the rest of the pulse list entries.
			for (int beat = 1; beat < _Beats; beat++)
			{
				// The multiply comes before the divide. At tempo 70, beat 1 falls at 857 ms and
				// beat 7 at 6000 ms.
				time = beat * (60 * 1000) / _Tempo;
				timedSoundPulse._Time = time;
				_MetronomePulseList.Add(timedSoundPulse);
			}
			// The eNone pulse at the end of the last beat fixes the loop length. At tempo 70 with
			// 8 beats it lands at 6857 ms.
			timedSoundPulse._Time = _Beats * (60 * 1000) / _Tempo;
			timedSoundPulse._SoundPulse._Instrument = (byte) InstrumentSound.eNone;
			_MetronomePulseList.Add(timedSoundPulse);
			
			return true;
		}


		/// <summary>
		/// Mixes a four-beat count-in straight to its file. The list is not kept, so every call
		/// rewrites the file.
		/// </summary>
		private bool UpdateCountInTrack()
		{
			if (_Mixer == null)
			{
				return false;
			}

			// Allocate the countIn pulse list.
			List<TimedSoundPulse> countInPulseList;
			countInPulseList = new List<TimedSoundPulse>();
			if (countInPulseList == null)
			{
				return false;
			}

			// Setup a new SoundPulse.
			double time = 0;
			SoundPulse soundPulse = new SoundPulse((int) InstrumentSound.eCowbell, 1, 10);
			TimedSoundPulse timedSoundPulse = new TimedSoundPulse(time, soundPulse);
			
			// Put it on the beginning of the list.
			countInPulseList.Add(timedSoundPulse);

			// Now switch the SoundPulse to the cowbell.
			timedSoundPulse._SoundPulse._Instrument = (byte) InstrumentSound.eCowbell;

			int countInBeats = 4;

			// Generate the rest of the pulse list entries.
			for (int beat = 1; beat < countInBeats; beat++)
			{
				time = beat * (60 * 1000) / _Tempo;
				timedSoundPulse._Time = time;
				countInPulseList.Add(timedSoundPulse);
			}

			// Add the half way to the last beat timed sound pulse.
			double halfway = (countInBeats / 2) * (60 * 1000) / _Tempo;
			// At 120 bpm the first loop plays 0, 500, 1000 and 1500 ms. This loop adds 1000, 1250,
			// 1500 and 1750 ms, doubling the last two beats into halves.
			for (int beat = 0; beat < countInBeats; beat++)
			{
				time = halfway + beat * (60 * 1000) / (2 * _Tempo);
				timedSoundPulse._Time = time;
				countInPulseList.Add(timedSoundPulse);
			}

			// End with a null timed sound pulse at the right time for the loop duration.
			timedSoundPulse._Time = (countInBeats) * (60 * 1000) / _Tempo;
			// At 120 bpm this end marker sits at 2000 ms and sets the count-in file's length.
			timedSoundPulse._SoundPulse._Instrument = (byte) InstrumentSound.eNone;
			countInPulseList.Add(timedSoundPulse);

			// Generate the null filled count in measure
			string tempCountInTrackFilename = Caxixi.Utility.Path.CountInTrackFilename();
			_Mixer.Mix(countInPulseList, tempCountInTrackFilename);

			return true;
		}


		/// <summary>
		/// Mixes one measure of the enabled backing parts as a loop. Any early false return leaves
		/// the dirty flag set.
		/// </summary>
		private bool MixDown()
		{
			if (_Track == null)
			{
				return false;
			}

			if (_TrackInstrumentSound == null)
			{
				return false;
			}
			
			if (_TrackMuteFlag == null)
			{
				return false;
			}
			
			if (_Mixer == null)
			{
				return false;
			}

			if (_Looper == null)
			{
				return false;
			}

			// Allocate a pulse list.
			List<TimedSoundPulse> pulseList;
			pulseList = new List<TimedSoundPulse>();
			if (pulseList == null)
			{
				return false;
			}

			// Copy in the backing track pusle lists.
			if (_LoopFlag)
			{
				for (int track = 0; track < _NumTracks; track++)
				{
					List<TimedSoundPulse> trackPulseList = _TrackPulseList[track];
					for (int i = 0; i < trackPulseList.Count; i++)
					{
						pulseList.Add(trackPulseList[i]);
					}
				}
			}
			if (_MetronomeFlag)
			{
				for (int i = 0; i < _MetronomePulseList.Count; i++)
				{
					pulseList.Add(_MetronomePulseList[i]);
				}
			}
		
			// Get backing track measure duration.
			double tickInterval = 60 * 1000 / _Tempo;
			// Uses the same truncated beat length as MeasureDuration.
			double measureDuration = tickInterval * _Beats;
			
			// Generate the looped mix in a temp file.
			string tempBackingTrackFilename = Caxixi.Utility.Path.BackingTrackFilename();
			// Mixed before Looper.Load, which reads the same file.
			_Mixer.MixLoop(pulseList, measureDuration, tempBackingTrackFilename);

			// Load the new temp file into the looper.
			_Looper.Load(tempBackingTrackFilename);

			// Mark the Composer as clean.
			_DirtyFlag = false;

			return true;
		}
	}

}
