/*
 * Saves and later restores the motion sensor AutoOrientation registry value and, when that value
 * is zero, the screen orientation too; Cache must run before Restore.
 */
using System;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;

namespace Caxixi.Utility
{
    public class RegistryManager
    {
        private int _MotionSensorAutoOrientation;
        private ScreenOrientation _ScreenOrientation;

        public RegistryManager()
        {
        }

        public bool Cache()
        {
            using(RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\MotionSensor", true))
            {
                // A device without the motion sensor key or value has nothing to cache.
                if (key == null || key.GetValue("AutoOrientation") == null) return false;
                string value = key.GetValue("AutoOrientation").ToString();
                // int.Parse throws on a non-numeric value, and Cache does not catch it.
                _MotionSensorAutoOrientation = int.Parse(value);

                if(_MotionSensorAutoOrientation == 0)
                {
                    _ScreenOrientation = SystemSettings.ScreenOrientation;
                }
            }
            return true;
        }

        public bool Restore()
        {
            using(RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("ControlPanel\\MotionSensor", true))
            {
                try
                {
                    // Without an earlier Cache the field is still zero, so Restore writes 0 and
                    // applies the field's default orientation. A missing key raises an exception
                    // here, which becomes false.
                    key.SetValue("AutoOrientation", _MotionSensorAutoOrientation);

                    if(_MotionSensorAutoOrientation == 0)
                    {
                        SystemSettings.ScreenOrientation = _ScreenOrientation;
                    }
                }
                catch(Exception)
                {
                    return false;
                }

            }
            return true;
        }
    }
}
