using System;
using System.Windows.Forms;

using QuavilorMobileSdk.NET;
using Caxixi.Studio;

namespace Caxixi.Motion
{
    /// <summary>
    /// Detects top and bottom strikes from the magnitude of the sensor's y component.
    /// </summary>
    public class EngineY : Engine
    {
        public EngineY()
        {
            _PulseThreshold = 0.2;
            _PulseFireThreshold = 0.75;
        }

        public override bool Start()
        {
            bool ok;

            SmiResultCode result = Accelerometer.GetVector(ref _CurrGVector);
            if (result != SmiResultCode.Success) ok = false;

            else
            {
                // Used when checking threshold.
                float y = _CurrGVector.y;
                _CurrMod2 = Math.Abs(y);

                _Timer.Enabled = true;
                _Started = true; ok = true;
            }
            return ok;
        }

        protected override void Tick(object sender, EventArgs e)
        {
            Accelerometer.GetVector(ref _CurrGVector);
            
            // Used when checking threshold.
            float y = _CurrGVector.y;
            _CurrMod2 = Math.Abs(y);

            if (!_PulseStart)   // Start a new pulse.
            {
                if (_CurrMod2 > _PulseThreshold)
                {
                    _PulseStart = true;
                    _PulseAmplitude = _CurrMod2;
                    
                    _NumSamplesInPulse = 1;
                }
            }

            else   // Still in an ongoing pulse.
            {
                if (_CurrMod2 > _PulseThreshold)
                {
                    _NumSamplesInPulse++;
                    
                    // The peak and its vector are tracked while the value keeps rising; firing can
                    // only happen on a sample that does not exceed the peak.
                    if (_CurrMod2 > _PulseAmplitude)    // Sample value is larger than largest so far in this pulse.
                    {
                        _PulseVector = _CurrGVector;
                        _PulseAmplitude = _CurrMod2;
                    }
                    else // Pulse still developing.
                    {
                        // Fires at most once per pulse; _PulseFired is cleared only when the value
                        // drops back under _PulseThreshold.
                        if (_PulseAmplitude > _PulseFireThreshold && _NumSamplesInPulse > _SamplingThreshold && !_PulseFired)
                        {
                            _PulseFired = true;

                            DateTime timeNow = Time.Now;

                            // The sign of the current sample picks the direction: negative fires
                            // Top, otherwise Bottom.
                            if (y < 0) InvokeFirePulse(PulseType.ePulseTop, _PulseAmplitude, _NumSamplesInPulse, timeNow);
                            else InvokeFirePulse(PulseType.ePulseBottom, _PulseAmplitude, _NumSamplesInPulse, timeNow);
                        }
                    }
                }
               
                else // Pulse ended without confirmed shock detected.
                {
                    _PulseStart = false;
                    _PulseFired = false;
                }
            }
          }
    }
}
