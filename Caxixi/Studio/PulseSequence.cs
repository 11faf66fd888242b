/*
 * Holds a measure number and its sound pulses; Clear zeroes the number and empties the same list.
 */
using System.Collections.Generic;

using Caxixi.Sound;

namespace Caxixi.Studio
{
	public class PulseSequence
	{
		public ulong _Measure;
		public List<SoundPulse> _Pulses;


		public PulseSequence()
		{
			_Measure = 0;
			_Pulses = new List<SoundPulse>();
		}

		
		public void Clear()
		{
			_Measure = 0;
			_Pulses.Clear();
		}
	}
}
