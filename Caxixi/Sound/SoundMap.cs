/*
 * Turns motion pulses into sounds: pulses from a registered Engine or CaxixiFacade reach OnPulse,
 * which looks up the direction's InstrumentSound in _Instrument, plays it through the shared
 * SoundBank ring for that direction and raises FireSoundPulse. The six direction properties change
 * one mapping in place and reload only that direction, while CurrentInstrument and UpdateSoundBank
 * reload every direction. A Windows Forms timer also reloads one direction every 20 seconds.
 */
using System;
using Caxixi.Motion;

namespace Caxixi.Sound
{
	/// <summary>
	/// One played note: instrument number, level and length.
	/// </summary>
	public struct SoundPulse
	{
		public byte _Instrument;
		public float _Amplitude;
		public ushort _Period;

		public SoundPulse(byte iInstrument, float iAmplitude, ushort iPeriod)
		{
			_Instrument = iInstrument;
			_Amplitude = iAmplitude;
			_Period = iPeriod;
		}
	}

	public class SoundMap
	{
		/// <summary>
		/// Raised by OnPulse with the mapped InstrumentSound, not the PulseType, so listeners learn
		/// which sound was chosen.
		/// </summary>
		public event SoundPulseHandler FireSoundPulse;

		/// <summary>
		/// Holds the direction-to-sound mapping that OnPulse, the timer and the properties all
		/// read; CurrentInstrument replaces it and the direction properties change it in place.
		/// </summary>
		Instrument _Instrument;
		SoundBank _SoundBank;

		/// <summary>
		/// Chooses the direction the next timer tick reloads; it stays within 0 to 4.
		/// </summary>
		int _Counter = 0;
		/// <summary>
		/// Timer from Windows Forms, so ticks arrive on the UI thread.
		/// </summary>
		System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer();

		public SoundMap(SoundBank iSoundBank)
		{   _SoundBank = iSoundBank;
            
            // Nothing is loaded into the bank here, so a pulse can play an empty player until a
            // setter, UpdateSoundBank or the first tick 20 seconds later loads its direction.
            _Instrument = new Instrument();

			// Every 20 seconds one direction is reloaded in turn, so a full cycle takes 100
			// seconds. The top direction is not part of the cycle.
			_Timer.Interval = 20000;
			_Timer.Enabled = true;
			_Timer.Tick += new EventHandler(_Timer_Tick);
        }

        private void _Timer_Tick(Object sender, EventArgs e)
        {
            // Returning here also skips the counter step, so the cycle does not advance while
            // there is no bank.
            if(_SoundBank == null) return;
            switch(_Counter)
            {
                // Example: ticks one to five reload bottom, left, right, up and down; the sixth
                // tick returns to bottom.
                case 0: _SoundBank.LoadInstrument(Caxixi.Motion.PulseType.ePulseBottom, _Instrument.InstrumentBottomSound); break;
                case 1: _SoundBank.LoadInstrument(Caxixi.Motion.PulseType.ePulseLeft, _Instrument.InstrumentLeftSound); break;
                case 2: _SoundBank.LoadInstrument(Caxixi.Motion.PulseType.ePulseRight, _Instrument.InstrumentRightSound); break;
                case 3: _SoundBank.LoadInstrument(Caxixi.Motion.PulseType.ePulseUp, _Instrument.InstrumentUpSound);  break;
                case 4: _SoundBank.LoadInstrument(Caxixi.Motion.PulseType.ePulseDown, _Instrument.InstrumentDownSound); break;
            }

            // Cycles through 0 to 4.
            _Counter = (_Counter + 1) % 5;
		}

        public bool RegisterMotionEngine(Caxixi.Motion.Engine motionEngine)
        {
            // Each call adds another handler, so registering the same source twice makes every
            // pulse play and fire twice.
            motionEngine.FirePulse += new Caxixi.Motion.MotionPulseHandler(OnPulse);
            return true;
        }

        public bool RegisterFacade(CaxixiFacade iFacade)
        {
            iFacade.FireUIPulse += new Caxixi.Motion.MotionPulseHandler(OnPulse);
            return true;
        }

        /// <summary>
        /// Plays locally and raises FireSoundPulse only when the direction is mapped to a sound
        /// other than eNone.
        /// </summary>
        private void OnPulse(PulseType pulseType, float amplitude, ushort numSamples, DateTime time)
        {
			// A direction mapped to eNone is muted: nothing plays and no event is raised.
			InstrumentSound inst = GetInstrumentSound(pulseType);
            if(inst != InstrumentSound.eNone)
            {
				// Play sound locally if SoundBank isn't initialized to something equivalent.
				if(_SoundBank != null)
				{
					// Play's false result for a pulse type outside the six rows is not checked
					// here.
					_SoundBank.Play(pulseType, amplitude, numSamples);
				}

				//Send a note message
				if(FireSoundPulse != null)
				{
					FireSoundPulse(inst, amplitude, numSamples, time);
				}
            }
        }

		private InstrumentSound GetInstrumentSound(PulseType iPulseType)
		{
			// A pulse type with no case here falls back to eCaxixi.
			InstrumentSound soundInst = InstrumentSound.eCaxixi;

			switch(iPulseType)
			{
				case PulseType.ePulseTop:
					soundInst = _Instrument.InstrumentTopSound;
					break;
				case PulseType.ePulseBottom:
					soundInst = _Instrument.InstrumentBottomSound;
					break;
				case PulseType.ePulseLeft:
					soundInst = _Instrument.InstrumentLeftSound;
					break;
				case PulseType.ePulseRight:
					soundInst = _Instrument.InstrumentRightSound;
					break;
				case PulseType.ePulseUp:
					soundInst = _Instrument.InstrumentUpSound;
					break;
				case PulseType.ePulseDown:
					soundInst = _Instrument.InstrumentDownSound;
					break;
			}

			return soundInst;
		}
  
		public Instrument CurrentInstrument
		{
			get{ return _Instrument; }
			// Loads every direction of the new instrument into the bank.
			set{ _Instrument = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(_Instrument);
				 }
			}
		}
  
        public void UpdateSoundBank()
        {
            if(_SoundBank != null)
            {
                // This also reloads the top direction, which the timer never does; directions
                // mapped to eNone keep whatever patch they already had.
                _SoundBank.LoadInstrument(_Instrument);
            }
        }

        public InstrumentSound InstrumentTop
		{
			get{ return _Instrument.InstrumentTopSound; }
			// Setting eNone mutes the direction in OnPulse, but the bank keeps the previous patch
			// loaded, since LoadInstrument skips eNone.
			set{ _Instrument.InstrumentTopSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseTop, _Instrument.InstrumentTopSound);
				 }
			}
		}

		public InstrumentSound InstrumentBottom
		{
			get{ return _Instrument.InstrumentBottomSound; }
			set{ _Instrument.InstrumentBottomSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseBottom, _Instrument.InstrumentBottomSound);
				 }
			}
		}

		public InstrumentSound InstrumentLeft
		{
			get{ return _Instrument.InstrumentLeftSound; }
			set{ _Instrument.InstrumentLeftSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseLeft, _Instrument.InstrumentLeftSound);
				 }
			}
		}

		public InstrumentSound InstrumentRight
		{
			get{ return _Instrument.InstrumentRightSound; }
			set{ _Instrument.InstrumentRightSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseRight, _Instrument.InstrumentRightSound);
				 }
			}
		}

		public InstrumentSound InstrumentUp
		{
			get{ return _Instrument.InstrumentUpSound; }
			set{ _Instrument.InstrumentUpSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseUp, _Instrument.InstrumentUpSound);
				 }
			}
		}

		public InstrumentSound InstrumentDown
		{
			get{ return _Instrument.InstrumentDownSound; }
			set{ _Instrument.InstrumentDownSound = value;
				 if(_SoundBank != null)
				 {
					 _SoundBank.LoadInstrument(PulseType.ePulseDown, _Instrument.InstrumentDownSound);
				 }
			}
		}
   }
}
