using System;
using QuavilorMobileSdk.NET;
using Caxixi.Studio;


namespace Caxixi.Motion
{
  /// <summary>
  /// Represents the engine that measures the motion, and generates motion pulses based on thresholds
  /// </summary>
  /// <remarks>WARNING: The accelerometer API is broken. It runs at different speeds on different devices. Using a timer does not help. 
  /// It is not a programming issue, but mainstly a device problem, and possibly an environmental
  /// problem as well. Attempts to filter, smooth and average samples, we also reduce the ability to
  /// find motion pulses reliably.
  /// This engine is included to point out that there is a problem</remarks>
  public class EngineX : Engine
  {
    #region Constructor

    public EngineX()
    {
      // A pulse starts when |x| goes above 0.2 and may fire only once its peak has exceeded 1.0.
      _PulseThreshold = 0.2;
      _PulseFireThreshold = 1.0;
    }

    #endregion

    #region Public Methods

    public override bool Start()
    {
      // Start accelerometer sampling
      if (Accelerometer.GetVector(ref _CurrGVector) != SmiResultCode.Success)
      {
        return false;
      }

      float x = _CurrGVector.x;

      // Only the x axis is used.
      _CurrMod2 = Math.Abs(x);
      _Timer.Enabled = true;
      _Started = true;

      return true;
    }

    #endregion

    #region Protected Methods

    protected override void Tick(Object sender, EventArgs e)
    {
      Accelerometer.GetVector(ref _CurrGVector);

      float x = _CurrGVector.x;
      
      // Amplitude is |x| alone. Left or right is chosen later from the sign of x.
      _CurrMod2 = Math.Abs(x);

      if (false == _PulseStart)
      {
        if (_CurrMod2 > _PulseThreshold)
        {
          _PulseStart = true;
          _PulseAmplitude = _CurrMod2;
          _NumSamplesInPulse = 1;
        }
      }
      else if (_CurrMod2 > _PulseThreshold)
      {
        _NumSamplesInPulse++;
        if (_CurrMod2 > _PulseAmplitude)
        {
          _PulseVector = _CurrGVector;
          _PulseAmplitude = _CurrMod2;
        }
        else if ((_PulseAmplitude > _PulseFireThreshold) && (_NumSamplesInPulse > _SamplingThreshold) && !_PulseFired)
        {
          _PulseFired = true;
          DateTime now = Time.Now;

          if (x < 0)
          {
            InvokeFirePulse(PulseType.ePulseLeft, _PulseAmplitude, _NumSamplesInPulse, now);
          }
          else
          {
            InvokeFirePulse(PulseType.ePulseRight, _PulseAmplitude, _NumSamplesInPulse, now);
          }
        }
      }
      else
      {
        // When the reading falls back under the threshold, the detector is rearmed for the next
        // pulse.
        _PulseStart = false;
        _PulseFired = false;
      }
    }

    #endregion
  }
}
