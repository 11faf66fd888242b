/*
 * Turns accelerometer samples, polled on a Windows Forms timer, into strike events. The abstract
 * Engine owns the timer, the shared pulse state and the FirePulse event. Each subclass supplies
 * Start, which takes a first reading and enables the timer, and Tick, which reduces each sample to
 * one magnitude and runs the pulse state machine. EngineZ measures how far z is from 1 and starts
 * a pulse when that exceeds _PulseThreshold. It then tracks the peak and raises at most one
 * ePulseDown per pulse.
 */
using System;
using System.Windows.Forms;

using QuavilorMobileSdk.NET;
using Caxixi.Studio;

namespace Caxixi.Motion
{
    public abstract class Engine
    {
        /// <summary>
        /// Backing delegate for FirePulse; it is invoked only through InvokeFirePulse.
        /// </summary>
        MotionPulseHandler _FirePulse;

        protected bool _Started;

        protected int _TimerInterval;
        protected Timer _Timer;

        protected Accelerometer.Vector _CurrGVector;
        /// <summary>
        /// Per-sample magnitude that is compared against both thresholds; each subclass decides how
        /// it is computed from _CurrGVector.
        /// </summary>
        protected float _CurrMod2;

        /// <summary>
        /// True while consecutive samples stay above _PulseThreshold.
        /// </summary>
        protected bool _PulseStart;
        /// <summary>
        /// Keeps a pulse from firing more than once before it ends.
        /// </summary>
        protected bool _PulseFired;
        protected Accelerometer.Vector _PulseVector;
        /// <summary>
        /// Largest magnitude seen in the current pulse; this is the amplitude reported when the
        /// pulse fires.
        /// </summary>
        protected float _PulseAmplitude;
        /// <summary>
        /// Number of samples above _PulseThreshold in the current pulse, including the one that
        /// started it.
        /// </summary>
        protected ushort _NumSamplesInPulse;


        /// <summary>
        /// Start is called inside the base constructor, so the subclass Start runs, and takes its
        /// first reading, before the subclass constructor body. The base field initializers holding
        /// the thresholds have already run by then.
        /// </summary>
        public Engine()
        {
            // In milliseconds, the Timer.Interval unit. It must be set before InitializeTimer
            // copies it into the timer.
            _TimerInterval = 5;   // Default.

            InitializeTimer();
            _CurrGVector = new Accelerometer.Vector();

            Start();
        }

        public double _PulseThreshold = 0.2;
        public double _PulseFireThreshold = 0.75;
        public abstract bool Start();
        /// <summary>
        /// Only disables polling. Pulse state is kept, so a pulse in progress carries on once
        /// polling resumes.
        /// </summary>
        public void Stop()
        {
            _Timer.Enabled = false;
            _Started = false;
        }

        /// <summary>
        /// A pulse must have more than this many samples before it can fire, so with the default of
        /// 5 it needs at least six.
        /// </summary>
        protected ushort _SamplingThreshold = 5;

        void InitializeTimer()
        {
            _Timer = new Timer();
            _Timer.Interval = _TimerInterval;
            _Timer.Tick += new EventHandler(Tick);
        }

        protected abstract void Tick(object sender, EventArgs e);

        #region Events
        public event MotionPulseHandler FirePulse
        {
            add
            {
                lock (this)
                {
                    _FirePulse += value;
                }
            }
            remove
            {
                lock (this)
                {
                    _FirePulse -= value;
                }
            }
        }

        /// <summary>
        /// A pulse with no handler attached is dropped.
        /// </summary>
        protected void InvokeFirePulse(PulseType pulseType, float pulseAmplitude, ushort numSamples, DateTime time)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot leave a null to invoke.
            MotionPulseHandler handler = _FirePulse;
            if (handler != null) handler(pulseType, pulseAmplitude, numSamples, time);
        }
        #endregion


        #region Properties
        public bool Started
        {
            get { return _Started; }
            // Setting Started only changes the flag and does not touch the timer. It does decide
            // whether a later TimerInterval change re-enables the timer.
            set { _Started = value; }
        }

        public int TimerInterval
        {
            get { return _TimerInterval; }
            // The timer is disabled before Interval is changed and then re-enabled only while the
            // engine is started, so a stopped engine stays stopped.
            set
            {
                _TimerInterval = value;
                _Timer.Enabled = false;
                _Timer.Interval = value;
                _Timer.Enabled = _Started;
            }
        }
        #endregion
    }

    public class EngineZ : Engine
    {
        public EngineZ()
        {
            _PulseThreshold = 0.2;
            _PulseFireThreshold = 0.75;
        }

        public override bool Start()
        {
            bool ok;

            // If this first read fails, the timer is never enabled and Start returns false.
            SmiResultCode result = Accelerometer.GetVector(ref _CurrGVector);
            if (result != SmiResultCode.Success) ok = false;

            else
           {
                // Used when checking threshold.
                float z = _CurrGVector.z;
                // The magnitude is the distance of z from 1; for example, a z of 1.9 gives 0.9.
                _CurrMod2 = Math.Abs(z - 1);

                _Timer.Enabled = true;
                _Started = true; ok = true;
            }
            return ok;
        }

        protected override void Tick(object sender, EventArgs e)
        {
            // The result code is not checked here; the magnitude is taken from whatever
            // _CurrGVector holds after the call.
            Accelerometer.GetVector(ref _CurrGVector);

            // Used when checking threshold.
            float z = _CurrGVector.z;
            _CurrMod2 = (float)Math.Abs(z - 1.0);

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

                    // _PulseVector is only set when a later sample beats the current peak, so the
                    // sample that started the pulse never sets it.
                    if (_CurrMod2 > _PulseAmplitude)    // Sample value is larger than largest so far in this pulse.
                    {
                        _PulseVector = _CurrGVector;
                        _PulseAmplitude = _CurrMod2;
                    }
                    else // Pulse still developing.
                    {
                        // Example with the default thresholds: magnitudes 0.5, 1.0, 0.9, 0.9, 0.9,
                        // 0.9 give counts 1 to 6 with a peak of 1.0. The sixth sample is not a new
                        // peak, its count of 6 exceeds 5 and 1.0 exceeds 0.75, so it fires. A
                        // sample that sets a new peak never fires on that tick.
                        if (_PulseAmplitude > _PulseFireThreshold && _NumSamplesInPulse > _SamplingThreshold && !_PulseFired)
                        {
                            // Marked as fired before the direction check, so a pulse rejected
                            // below is also spent and cannot fire later.
                            _PulseFired = true;

                            DateTime timeNow = Time.Now;

                            // Only a z of 1 or more raises ePulseDown; a z below 1 returns without
                            // an event.
                            if (z < 1) return; // Outside ignore zone.
                            else InvokeFirePulse(PulseType.ePulseDown, _PulseAmplitude, _NumSamplesInPulse, timeNow);
                        }
                    }
                }

                else // Pulse ended without confirmed shock detected.
                {
                    // Falling back below _PulseThreshold ends the pulse, whether or not it fired.
                    // Both flags are cleared so the next rise starts a new pulse.
                    _PulseStart = false;
                    _PulseFired = false;
                }
            }
        }
    }

}
