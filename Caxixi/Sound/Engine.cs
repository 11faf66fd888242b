using System;


namespace Caxixi.Sound
{
	/**
	* This class encapsulates an engine, responsible for playing sounds.
	*/
	public class Engine
	{
		private SoundBank _SoundBank;
		private bool _Mute;


		/**
		* Creates a new instance of Engine
		* @param iSoundBank
		* @see SoundBank
		*/
		public Engine(SoundBank iSoundBank)
		{
			_SoundBank = iSoundBank;
		}


		/**
		* 
		* @return mute flag
		*/
		public bool Mute
		{
			get
			{
				return _Mute;
			}
			
			set
			{
				_Mute = value;
			}
		}
	
		/**
		* Register a SoundMap.
		* @param soundMap
		* @see SoundMap
		*/
		public bool RegisterSoundMap(SoundMap soundMap)
		{
			// Each call adds another subscription, so registering the same source twice runs the
			// handler twice. The result is always true, as in the other Register methods.
			soundMap.FireSoundPulse += new SoundPulseHandler(OnSoundPulse);
			return true;
		}

		public bool RegisterNetwork(Network network)
		{
			network.FireNetworkPulse += new Network.NetworkPulseHandler(OnNetworkPulse);
			return true;
		}

		public bool RegisterSequencer(Caxixi.Studio.Sequencer sequencer)
		{
			sequencer.FireSequencerPulse += new Caxixi.Studio.Sequencer.SequencerPulseHandler(OnSequencerPulse);
			return true;
		}

		private void OnSoundPulse(InstrumentSound iInstrument, float amplitude, ushort numSamples, DateTime time)
		{
			if (_Mute)
			{
				return;
			}
		}

		private void OnNetworkPulse(int iInstrument, float amplitude, ushort numSamples)
		{
			if (_Mute)
			{
				return;
			}
			_SoundBank.Play((InstrumentSound)iInstrument);
		}

		private void OnSequencerPulse(int iInstrument, float amplitude, ushort numSamples)
		{
			if (_Mute)
			{
				return;
			}
			_SoundBank.Play((InstrumentSound)iInstrument);
		}


	}

}
