/*
 * Maps each InstrumentSound to a wav path under the sounds folder and keeps a grid of
 * SoundPlayers, one row per motion direction and four players per row. The constructor builds the
 * path table and the players. The LoadInstrument overloads point a direction's players at a patch
 * and load it, and Play for a direction then starts those players in turn. A separate Play
 * overload creates a throwaway player for one-off previews of a patch. The path table holds one
 * extra slot past the patches, at index _NumPatches, for the metronome tick.
 */
using Caxixi.Motion;
using Caxixi.Utility;

namespace Caxixi.Sound
{
	public class SoundBank
	{
		/// <summary>
		/// Count of patch slots reported by NumPatches; the path table is one longer to hold the
		/// tick sound.
		/// </summary>
		private const int _NumPatches = 51;
		private const int _NumDirections = 6;
		/// <summary>
		/// Players per direction; Play cycles through them so consecutive hits of one direction
		/// start on different players.
		/// </summary>
		private const int _NumBuffers = 4;
		private string[] _PatchLocation;
		/// <summary>
		/// Per direction, the column of the player Play starts next, always kept within 0 to
		/// _NumBuffers - 1.
		/// </summary>
		private int[] _BufferIndex;
		/// <summary>
		/// Indexed [direction, buffer]; each entry is created once in Initialize, and afterward
		/// only its location changes.
		/// </summary>
		private System.Media.SoundPlayer[,] _TonePlayer;

		public SoundBank()
		{
			// The arrays must exist before any load or Play call, because those methods index them
			// without null checks.
			Initialize();
		}

        /// <summary>
        /// Reloads all players of one direction; an eNone sound leaves that direction's current
        /// patch loaded.
        /// </summary>
        public bool LoadInstrument(Caxixi.Motion.PulseType iType, InstrumentSound iSound)
        {
            try
            {
                // No range check here: a value outside 0 to 5 throws IndexOutOfRangeException,
                // which the catch turns into false, as it does when Load fails on a missing file.
                int idx = (int)iType;

                if (iSound != InstrumentSound.eNone)
                {
                    for (int i = 0; i < _NumBuffers; ++i)
                    {
                        // Each player passes through the tick entry before the chosen patch, so
                        // the second assignment changes the location even when the player already
                        // held that patch, unless the patch is the tick itself.
                        _TonePlayer[idx, i].SoundLocation = _PatchLocation[_NumPatches];
                        _TonePlayer[idx, i].SoundLocation = _PatchLocation[(int)iSound];
                        // Load reads the file synchronously, so the call returns only after all
                        // four players of the direction hold the patch.
                        _TonePlayer[idx, i].Load();
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each direction's row is the int value of its PulseType, as in Play.
        /// </summary>
        public bool LoadInstrument(Instrument iInstrument) //Loads all, synchronizes SoundBank & Instrument
		{
            // Unlike the other overload, this one has no try block: a failing Load propagates its
            // exception. Directions whose sound is eNone keep their current players.
            InstrumentSound sound = iInstrument.InstrumentBottomSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseBottom, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseBottom, i].Load();
				}
			}

			sound = iInstrument.InstrumentTopSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseTop, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseTop, i].Load();
				}
			}

			sound = iInstrument.InstrumentLeftSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseLeft, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseLeft, i].Load();
				}
			}

			sound = iInstrument.InstrumentRightSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseRight, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseRight, i].Load();
				}
			}

			sound = iInstrument.InstrumentDownSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseDown, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseDown, i].Load();
				}
			}

			sound = iInstrument.InstrumentUpSound;
			if(sound != InstrumentSound.eNone)
			{
				for(int i = 0; i < _NumBuffers; ++i)
				{
					_TonePlayer[(int)PulseType.ePulseUp, i].SoundLocation = _PatchLocation[(int)sound];
					_TonePlayer[(int)PulseType.ePulseUp, i].Load();
				}
			}
			// True is returned even when every direction was eNone and nothing was loaded.
			return true;
		}

		public bool Play(Caxixi.Motion.PulseType iPulseType, double amplitude, int numSamples)
		{   int idx = (int)iPulseType;

            // Guards the row index, returning false for any value outside 0 to 5 before the grid
            // is touched.
            if (idx < 0 || idx >= _NumDirections)
			{
				return false;
            }

            // Starts the direction's current player, then advances round-robin: with index 3 and
            // four buffers, player 3 plays and the index wraps to (3 + 1) % 4 = 0.
            _TonePlayer[idx, _BufferIndex[idx]].Play();
            _BufferIndex[idx] = (_BufferIndex[idx] + 1) % _NumBuffers;

            return true;
		}

		public bool Play(InstrumentSound iSound)
		{
			if(iSound != InstrumentSound.eNone)
			{
                // A new player is created, loaded synchronously and started on every call, apart
                // from the direction grid, so no loaded instrument is changed.
                System.Media.SoundPlayer tonePlayer = new System.Media.SoundPlayer();
                tonePlayer.SoundLocation = GetPatchLocation(iSound);
                tonePlayer.Load();
                tonePlayer.Play();
			}
			// Returns true in every case, including eNone, where nothing plays.
			return true;
		}

		public string GetPatchLocation(InstrumentSound iInstrumentSound)
		{
			// The empty string is returned only while the table is null. An enum value that
			// Initialize gave no path yields null instead, and one beyond the table throws.
			string location = "";

			if(_PatchLocation != null)
			{
				location = _PatchLocation[(int)iInstrumentSound];
			}

			return location;
		}

		private void Initialize()
		{
			// Paths are formed by plain concatenation, so the folder string must end with a
			// separator for them to resolve.
			string soundFolder = Caxixi.Utility.Path.SoundsFolder();

			_PatchLocation = new string[_NumPatches + 1];
            // Each entry is indexed by its enum value, so the order of these lines does not
            // matter; slots that no line sets stay null.
            _PatchLocation[(int)InstrumentSound.eCaxixi] = soundFolder + "Caxixi\\caxixi.wav";
			_PatchLocation[(int)InstrumentSound.eCabasa] = soundFolder + "Cabasa\\cabasa.wav";
			_PatchLocation[(int)InstrumentSound.eMaracas] = soundFolder + "Maracas\\Maracas.wav";
			_PatchLocation[(int)InstrumentSound.eShaker] = soundFolder + "Shaker\\Shaker.wav";
			_PatchLocation[(int)InstrumentSound.eSleighBell] = soundFolder + "SleighBell\\SleighBell.wav";
			_PatchLocation[(int)InstrumentSound.eTambourine] = soundFolder + "Tambourine\\Tambourine.wav";
			_PatchLocation[(int)InstrumentSound.eCastanet] = soundFolder + "Castanet\\castanet.wav";
			_PatchLocation[(int)InstrumentSound.eClaves] = soundFolder + "Claves\\claves.wav";
			_PatchLocation[(int)InstrumentSound.eGuiroLong] = soundFolder + "Guiro\\GuiroLong.wav";
			_PatchLocation[(int)InstrumentSound.eGuiroShort] = soundFolder + "Guiro\\GuiroShort.wav";
			_PatchLocation[(int)InstrumentSound.eVibraSlap] = soundFolder + "VibraSlap\\VibraSlap.wav";
			_PatchLocation[(int)InstrumentSound.eWoodblock] = soundFolder + "Woodblock\\Woodblock.wav";
			_PatchLocation[(int)InstrumentSound.eAgogoLo] = soundFolder + "Agogo\\agogo1.wav";
			_PatchLocation[(int)InstrumentSound.eAgogoHi] = soundFolder + "Agogo\\agogo5.wav";
			_PatchLocation[(int)InstrumentSound.eTriangle] = soundFolder + "Triangle\\Triangle.wav";
			_PatchLocation[(int)InstrumentSound.eLargeGong] = soundFolder + "Gong\\LargeGong.wav";
			_PatchLocation[(int)InstrumentSound.eCuicaHi] = soundFolder + "Cuica\\CuicaHigh.wav";
			_PatchLocation[(int)InstrumentSound.eCuicaLo] = soundFolder + "Cuica\\CuicaLow.wav";
			_PatchLocation[(int)InstrumentSound.eSambaWhistleLong] = soundFolder + "SambaWhistle\\SambaWhistleLong.wav";
			_PatchLocation[(int)InstrumentSound.eSambaWhistleShort] = soundFolder + "SambaWhistle\\SambaWhistleShort.wav";
			_PatchLocation[(int)InstrumentSound.eBongoHi] = soundFolder + "Bongo\\BongoHigh.wav";
			_PatchLocation[(int)InstrumentSound.eBongoLo] = soundFolder + "Bongo\\BongoLow.wav";
			_PatchLocation[(int)InstrumentSound.eTimbaleHi] = soundFolder + "Timbale\\TimbaleHigh.wav";
			_PatchLocation[(int)InstrumentSound.eTimbaleLo] = soundFolder + "Timbale\\TimbaleLow.wav";
			_PatchLocation[(int)InstrumentSound.eTimbaleSd] = soundFolder + "Timbale\\TimbaleSide.wav";
			_PatchLocation[(int)InstrumentSound.eCongaHiMt] = soundFolder + "Conga\\congaHighMute.wav";
			_PatchLocation[(int)InstrumentSound.eCongaHiOp] = soundFolder + "Conga\\CongaHighOpen.wav";
			_PatchLocation[(int)InstrumentSound.eCongaLoOp] = soundFolder + "Conga\\CongaLowOpen.wav";
			_PatchLocation[(int)InstrumentSound.eCongaHiSlap] = soundFolder + "Conga\\CongaHighSlap.wav";
			_PatchLocation[(int)InstrumentSound.eSurdoMt] = soundFolder + "Surdo\\SurdoMute.wav";
			_PatchLocation[(int)InstrumentSound.eSurdoOp] = soundFolder + "Surdo\\SurdoOpen.wav";
			_PatchLocation[(int)InstrumentSound.eTablaBaayanSlide] = soundFolder + "Tabla\\TablaBaayanSlide.wav";
			_PatchLocation[(int)InstrumentSound.eTablaDaayanOpen] = soundFolder + "Tabla\\TablaDaayanOpen.wav";
			_PatchLocation[(int)InstrumentSound.eTablaDaayanCenter] = soundFolder + "Tabla\\TablaDaayanCenter.wav";
			_PatchLocation[(int)InstrumentSound.eTablaDaayanMute] = soundFolder + "Tabla\\TablaDaayanMute.wav";
			_PatchLocation[(int)InstrumentSound.eBass] = soundFolder + "Trap\\Kick\\Kick.wav";
			_PatchLocation[(int)InstrumentSound.eSnare] = soundFolder + "Trap\\Snare\\Snare.wav";
			_PatchLocation[(int)InstrumentSound.eHiHatClosed2] = soundFolder + "Trap\\HiHat\\xclosed.wav";
			_PatchLocation[(int)InstrumentSound.eHiHatOpen2] = soundFolder + "Trap\\HiHat\\xopen.wav";
			_PatchLocation[(int)InstrumentSound.eCowbell] = soundFolder + "Trap\\Cowbell\\cowbell.wav";
			_PatchLocation[(int)InstrumentSound.eRim] = soundFolder + "Trap\\Rim\\xrim.wav";
			_PatchLocation[(int)InstrumentSound.eCrossStick] = soundFolder + "Trap\\CrossStick\\CrossStick.wav";
			_PatchLocation[(int)InstrumentSound.eClap] = soundFolder + "Clap\\Clap.wav";
			_PatchLocation[(int)InstrumentSound.eTom1] = soundFolder + "Trap\\Tom\\Tom1.wav";
			_PatchLocation[(int)InstrumentSound.eTom2] = soundFolder + "Trap\\Tom\\Tom2.wav";
			_PatchLocation[(int)InstrumentSound.eTom3] = soundFolder + "Trap\\Tom\\Tom3.wav";
			_PatchLocation[(int)InstrumentSound.eTom4] = soundFolder + "Trap\\Tom\\Tom4.wav";
			_PatchLocation[(int)InstrumentSound.eCrashCymbal1] = soundFolder + "Trap\\Cymbal\\CrashCymbal1.wav";
            _PatchLocation[(int)InstrumentSound.eRideCymbal1] = soundFolder + "Trap\\Cymbal\\RideCymbal1.wav";
			_PatchLocation[(int)InstrumentSound.eTing] = soundFolder + "Metronome\\ting.wav";
            // The extra slot at index _NumPatches holds the tick that the per-direction
            // LoadInstrument assigns before each patch.
            _PatchLocation[_NumPatches] = soundFolder + "Metronome\\tick.wav";

			// Every direction starts on buffer 0, and every player has no location until a
			// LoadInstrument call gives it one.
			_BufferIndex = new int[_NumDirections];
			_TonePlayer = new System.Media.SoundPlayer[_NumDirections, _NumBuffers];
			for(int i = 0; i < _NumDirections; ++i)
			{
				_BufferIndex[i] = 0;
				for(int j = 0; j < _NumBuffers; ++j)
				{
					_TonePlayer[i, j] = new System.Media.SoundPlayer();
				}
			}
        }
        
        public int NumPatches
        {
            // Reports 51, which excludes the tick slot.
            get { return _NumPatches; }
        }
    }
}
