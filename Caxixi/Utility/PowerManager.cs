using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Caxixi.Utility
{
	/// <summary>
	/// Reset only sets a flag. The next timer tick resets the system idle timer once, so the device
	/// stays awake only while activity keeps being reported.
	/// </summary>
	public class PowerManager
	{
		private System.Windows.Forms.Timer _Timer;
		private bool _ResetFlag;

		/// <summary>
		/// SystemIdleTimerReset - resets the power down timeout interval - only works for CE 6.0 and maybe 2005.  Not CE 3.0.
		///                        Also works just fine on Windows PC of same vintage for testing.
		/// </summary>
		[DllImport("CoreDLL")]
		public static extern int SystemIdleTimerReset();
	
		public PowerManager()
		{
			// Create the timer.
			_Timer = new Timer();

			// Computed once here; later registry changes are not picked up.
			_Timer.Interval = ShortestTimeoutInterval();

			// A Windows Forms timer ticks through the thread's message loop, so Tick needs a
			// running UI loop.
			_Timer.Tick += new System.EventHandler(Tick);
			
			// Enable the timer.
			_Timer.Enabled = true;
		}


		/// <summary>
		/// Reset()
		/// </summary>
		public void Reset()
		{
			_ResetFlag = true;
		}


		/// <summary>
		/// Resets the system idle timer if a reset has been requested since the last tick.
		/// </summary>
		private void Tick(object sender, EventArgs e)
		{
			if (_ResetFlag)
			{
				SystemIdleTimerReset();
				_ResetFlag = false;
			}
		}


		/// <summary>
		/// ShortestTimeoutInterval
		/// </summary>
		private int ShortestTimeoutInterval()
		{
			// Starting at 1000 caps the result at 950000 ms. A ScreenPowerOff of 60 gives 57000
			// ms, firing before that limit.
			int shortestInterval = 1000;

			// Open the power registry key.
			Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Power");
			if (registryKey == null)
			{
				return shortestInterval * 950;
			}
			
			// Examine all power down timeout stuff.
			Object obj;
			int timeout;
			obj = registryKey.GetValue("BattPowerOff");
			if (obj is int)
			{
				timeout = (int) obj;
				// Zero or negative timeouts are ignored.
				if (timeout > 0)
				{
					shortestInterval = Math.Min(shortestInterval, timeout);
				}
			}
			obj = registryKey.GetValue("ExtPowerOff");
			if (obj is int)
			{
				timeout = (int) obj;
				if (timeout > 0)
				{
					shortestInterval = Math.Min(shortestInterval, timeout);
				}
			}
			obj = registryKey.GetValue("ScreenPowerOff");
			if (obj is int)
			{
				timeout = (int) obj;
				if (timeout > 0)
				{
					shortestInterval = Math.Min(shortestInterval, timeout);
				}
			}
			registryKey.Close();
			
			// Return the shortest interval in.
			return shortestInterval * 950;		// 1000 - 50 padding interval.
		}
	}
}
