/*
 * Pairs a sound pulse with its time; Composer computes these times in milliseconds.
 */
using Caxixi.Sound;

namespace Caxixi.Studio
{
	public struct TimedSoundPulse
	{
		public double _Time;
		public SoundPulse _SoundPulse;
		
		public TimedSoundPulse(double iTime, SoundPulse iSoundPulse)
		{
			_Time = iTime;
			_SoundPulse = iSoundPulse;
		}
	}
}
