using System;
using System.Windows.Forms;

namespace Caxixi.Studio
{
  using System;
  using System.Collections.Generic;
  using System.Windows.Forms;
  using Caxixi.Sound;

  /// <summary>
  /// A sequencer to record and replay sound pules
  /// </summary>
  public class Sequencer
  {
    #region Public Delegates

    public delegate void SequencerPulseHandler(int iInstrument, float pulseAmplitude, ushort numSamples);
    public delegate void SequencerMeasureHandler(ulong iMeasure, ushort iMeasureCount, List<Caxixi.Sound.SoundPulse> iPulseList);

    #endregion

    #region Public Events

    public event SequencerPulseHandler FireSequencerPulse;
    public event SequencerMeasureHandler FireSequencerMeasure;

    #endregion

    #region Private Variables

    /// <summary>
    /// This is the length of the circular measure buffer. Recording and playback both wrap to
    /// measure 0 after measure 49.
    /// </summary>
    private int _MaxMeasureCount = 50; // max number of measures in the sequencer
    /// <summary>
    /// This is in milliseconds. 64 ticks at 10 ms give a nominal measure of about 640 ms, although
    /// the real timer rate can vary.
    /// </summary>
    private int _TimerInterval = 10; // base interval to speed-up or slow down playing
    /// <summary>
    /// This must not exceed 64, because each tick is one bit of a 64-bit measure mask.
    /// </summary>
    private const int _MaxTickCount = 64; // maximum number of timer hits per measure 
    /// <summary>
    /// Bit n is set when tick n of the measure has a pulse. For example, tick 3 corresponds to 0x8.
    /// </summary>
    private ulong _MeasureMask = 0x1; // The mask used to record a tick as a bit

    private Timer _Timer; // the timer used to throttle playback
    private int _Elapsed; // The number of ticks elapsed since the beginning of the measure
    private UInt64 _CurrentMeasure; // The measure being recorded or played
    private ulong[] _LocalMeasures; // Local measures
    private System.Collections.Generic.List<SoundPulse>[] _LocalPulses; // The corresponding pulses
    /// <summary>
    /// Pulses are stored in the order they occur, so the nth set bit in a measure plays the nth
    /// pulse in its list.
    /// </summary>
    private int _LocalPulseCounter; // During playback, the current position in the measure
    private int _LocalMeasureCount; // During playback, the current position in the sequence

    // For collaboration across the network
    private PulseSequence _NetworkMeasureOut; // transmitted measure
    private int _NetworkMeasureOutIndex; // index in measure
    private PulseSequence _NetworkMeasureIn;
    private int _NetworkPulseCounter;
    private Queue<PulseSequence> _NetworkMeasureStream; // received measures

    private SequencerState _State; // state of the sequencer

    // Definitions for the various timer event handlers
    private EventHandler _RecordEventHandler;
    private EventHandler _PlayEventHandler;
    private EventHandler _CallResponseEventHandler;

    #endregion

    #region Public Methods

    /// <summary>
    /// Constructor
    /// </summary>
    public Sequencer()
    {
      this.InitializeTimer();

      // Both arrays are allocated once and reused. Clear only empties them.
      _LocalMeasures = new UInt64[this._MaxMeasureCount];
      _LocalPulses = new System.Collections.Generic.List<SoundPulse>[this._MaxMeasureCount];
      for (int measureIndex = 0; measureIndex < this._MaxMeasureCount; measureIndex++)
      {
        _LocalPulses[measureIndex] = new System.Collections.Generic.List<SoundPulse>();
      }

      _NetworkMeasureOut = new PulseSequence();
      _NetworkMeasureIn = new PulseSequence();
      _NetworkMeasureStream = new System.Collections.Generic.Queue<PulseSequence>();

      _State = SequencerState.eStopped;
    }

    /// <summary>
    /// Register the sequencer with a sound map
    /// </summary>
    /// <param name="iSoundMap">A reference to the sound map</param>
    /// <returns>True if the SoundMap was successfully registered</returns>
    public bool RegisterSoundMap(SoundMap iSoundMap)
    {
      iSoundMap.FireSoundPulse += new SoundPulseHandler(OnSoundPulse);
      return true;
    }

    /// <summary>
    /// Register the sequencer with a network connection
    /// </summary>
    /// <param name="iNetwork">A reference to the network</param>
    /// <returns>False</returns>
    public bool RegisterNetwork(Caxixi.Network iNetwork)
    {
      iNetwork.FireNetworkMeasure += new Network.NetworkMeasureHandler(OnNetworkMeasure);
      // The return value is always false, even though the handler has been attached.
      return false;
    }

    /// <summary>
    /// Start to record a pulse sequence.
    /// </summary>
    /// <remarks>The sequencer will allow recording one single pulse sequence of MaxTickCount * MaxMeasureCount, 
    /// and bounce back to the first sequence once full</remarks>
    public bool Record()
    {
      // Stop runs first so the previous handler is detached before another is attached. Otherwise
      // both would run on each tick.
      this.Stop();
      this.Clear();

      this._Elapsed = 0;
      this._MeasureMask = 0x01;
      this._CurrentMeasure = 0;
      this._LocalMeasureCount = 0;

      this._State = SequencerState.eRecording;

      _Timer.Tick += this._RecordEventHandler;
      this._Timer.Enabled = true;

      return true;
    }

    /// <summary>
    /// Start playing a previously recorded pulse sequence
    /// </summary>
    public bool Play()
    {
      this.Stop();

      this._Elapsed = 0;
      this._MeasureMask = 0x01;
      this._LocalMeasureCount = 0;
      this._LocalPulseCounter = 0;
      // Playback starts from measure 0, whatever was recorded last.
      this._CurrentMeasure = this._LocalMeasures[this._LocalMeasureCount];

      this._State = SequencerState.ePlaying;

      _Timer.Tick += this._PlayEventHandler;
      this._Timer.Enabled = true;

      return true;
    }

    /// <summary>
    /// Respond to the pulse sequence received
    /// </summary>
    public bool CallResponse()
    {
      this.Stop();

      this._Elapsed = 0;
      this._MeasureMask = 0x01;
      this._NetworkMeasureOut.Clear();
      this._NetworkMeasureOutIndex = 0;

      this._State = SequencerState.eCallResponse;

      _Timer.Tick += this._CallResponseEventHandler;
      this._Timer.Enabled = true;

      return true;
    }

    /// <summary>
    /// Stop recording or playback
    /// </summary>
    public bool Stop()
    {
      this._Timer.Enabled = false;

      // Only recording saves the measure in progress, so a partially filled measure is kept.
      if (this._State == SequencerState.eRecording)
      {
        this._LocalMeasures[this._LocalMeasureCount] = this._CurrentMeasure;
        _Timer.Tick -= this._RecordEventHandler;
      }
      else if (this._State == SequencerState.ePlaying)
      {
        _Timer.Tick -= this._PlayEventHandler;
      }
      else if (this._State == SequencerState.eCallResponse)
      {
        _Timer.Tick -= this._CallResponseEventHandler;
      }
      this._State = SequencerState.eStopped;
      return true;
    }

    /// <summary>
    /// Clears the recorded pulse sequence
    /// </summary>
    /// <returns>True if the task succeeds</returns>
    public bool Clear()
    {
      Stop();

      // Every slot is cleared, not just the used ones, because wrapping may have filled slots
      // beyond the current count.
      for (int measureIndex = 0; measureIndex < this._MaxMeasureCount; measureIndex++)
      {
        this._LocalMeasures[measureIndex] = 0x00;
        this._LocalPulses[measureIndex].Clear();
      }

      this._LocalMeasureCount = 0;

      return true;
    }

    /// <summary>
    /// Transmits the current stored measures
    /// </summary>
    public void TransmitMeasures()
    {
      // Only measures before the current index are sent. The measure in progress, at
      // _LocalMeasureCount, is not included.
      for (int measureIndex = 0; measureIndex < this._LocalMeasureCount; measureIndex++)
      {
        FireSequencerMeasure(
          this._LocalMeasures[measureIndex],
          (ushort)measureIndex,
          this._LocalPulses[measureIndex]
          );
      }
    }

    public SequencerState State
    {
      get { return _State; }
    }

    #endregion

    #region Internal Operations

    /// <summary>
    /// Event handler for the SoundMap event. 
    /// </summary>
    /// <param name="iPulse">The pulse to record and/or transmit and play</param>
    private void OnSoundPulse(InstrumentSound iInstrument, float iAmplitude, ushort iPeriod, System.DateTime iTime)
    {
      // A pulse is recorded at the current tick's bit. A measure holds one pulse per tick, so a
      // second pulse in the same tick is dropped.
      if (_State == SequencerState.eRecording && (_CurrentMeasure & _MeasureMask) == 0)
      {
        // Recording code block.
        _CurrentMeasure |= _MeasureMask;
        SoundPulse pulse = new Caxixi.Sound.SoundPulse((byte)iInstrument, iAmplitude, iPeriod);
        this._LocalPulses[this._LocalMeasureCount].Add(pulse);
      }

      if (_State == SequencerState.eCallResponse && (this._NetworkMeasureOut._Measure & _MeasureMask) == 0)
      {
        // Switch to GarageBand call response mode
        this._NetworkMeasureOut._Measure |= _MeasureMask;
        SoundPulse pulse = new Caxixi.Sound.SoundPulse((byte)iInstrument, iAmplitude, iPeriod);
        this._NetworkMeasureOut._Pulses.Add(pulse);
      }
    }

    /// <summary>
    /// Event handler for the Network received event
    /// </summary>
    /// <param name="iPulse">The received pulse to play</param>
    private void OnNetworkMeasure(UInt64 iMeasure, byte iNumPulses, NetworkPulse[] iNetworkPulses)
    {
      PulseSequence incoming = new PulseSequence();
      incoming._Measure = iMeasure;

      for (int pulseIndex = 0; pulseIndex < iNumPulses; pulseIndex++)
      {
        NetworkPulse networkPulse = iNetworkPulses[pulseIndex];
        Caxixi.Sound.SoundPulse soundPulse = new Caxixi.Sound.SoundPulse(networkPulse._Instrument, networkPulse._Amplitude, networkPulse._Period);
        incoming._Pulses.Add(soundPulse);
      }

      // Received measures are queued and played one per measure period in TickCallResponse, in
      // arrival order.
      this._NetworkMeasureStream.Enqueue(incoming);
    }

    /// <summary>
    /// Really simple timer initializer for the demo
    /// </summary>
    /// <remarks>You may have to work at the code to turn it into a good timer</remarks>
    private void InitializeTimer()
    {
      _Timer = new Timer();
      this._Timer.Interval = _TimerInterval;
      _RecordEventHandler = new EventHandler(TickRecord);
      _PlayEventHandler = new EventHandler(TickPlay);
      _CallResponseEventHandler = new EventHandler(TickCallResponse);
    }

    /// <summary>
    /// Timer process for recording
    /// </summary>
    private void TickRecord(object sender, EventArgs e)
    {
      this._Elapsed += 1;
      // After 64 ticks the measure is stored and the next slot starts. At slot 49 the index wraps
      // to 0 and overwrites older measures.
      if (this._Elapsed == _MaxTickCount)
      {
        // Restart recording a new measure sequence
        this._LocalMeasures[this._LocalMeasureCount] = this._CurrentMeasure;
        _LocalMeasureCount = (_LocalMeasureCount + 1) % this._MaxMeasureCount;
        // The new slot's old pulses are discarded before it is reused.
        this._LocalPulses[this._LocalMeasureCount].Clear();
        this._CurrentMeasure = 0x00;
        _MeasureMask = 0x01;
        this._Elapsed = 0;
      }
      else
      {
        _MeasureMask <<= 1;
      }
    }

    /// <summary>
    /// Timer process for playing
    /// </summary>
    private void TickPlay(object sender, System.EventArgs e)
    {
      // Each set bit plays the next stored pulse of the measure, in order.
      if ((this._CurrentMeasure & _MeasureMask) != 0)
      {
        // Play the next available pulse
        SoundPulse pulse = this._LocalPulses[_LocalMeasureCount][_LocalPulseCounter];
        _LocalPulseCounter++;
        FireSequencerPulse(pulse._Instrument, pulse._Amplitude, pulse._Period);
      }

      this._Elapsed += 1;
      if (this._Elapsed == _MaxTickCount)
      {
        // Read back the recorded sequence
        this._Elapsed = 0;
        this._MeasureMask = 0x01;
        // Playback loops over all 50 slots, including empty ones, which play as silence.
        this._LocalMeasureCount = (this._LocalMeasureCount + 1) % this._MaxMeasureCount;
        this._CurrentMeasure = this._LocalMeasures[this._LocalMeasureCount];
        this._LocalPulseCounter = 0;
      }
      else
      {
        this._MeasureMask <<= 1;
      }
    }

    /// <summary>
    /// Timer process for collaborative playing
    /// </summary>
    private void TickCallResponse(object sender, System.EventArgs e)
    {
      // The pulse counter check stops a received measure from having more set bits than pulses.
      if (((this._NetworkMeasureIn._Measure & _MeasureMask) != 0) && (this._NetworkPulseCounter < this._NetworkMeasureIn._Pulses.Count))
      {
        SoundPulse pulse = this._NetworkMeasureIn._Pulses[this._NetworkPulseCounter];
        this._NetworkPulseCounter++;
        this.FireSequencerPulse(pulse._Instrument, pulse._Amplitude, pulse._Period);
      }

      this._Elapsed += 1;
      if (this._Elapsed == _MaxTickCount)
      {
        // Transmit measure
        FireSequencerMeasure(this._NetworkMeasureOut._Measure, (ushort)this._NetworkMeasureOutIndex, this._NetworkMeasureOut._Pulses);
        this._NetworkMeasureOutIndex++;
        this._NetworkMeasureOut.Clear();

        // Read back the recorded sequence
        this._NetworkPulseCounter = 0;
        // When nothing has been received, the next period plays silence.
        if (this._NetworkMeasureStream.Count != 0)
        {
          this._NetworkMeasureIn = this._NetworkMeasureStream.Dequeue();
        }
        else
        {
          this._NetworkMeasureIn._Measure = 0x00;
          this._NetworkMeasureIn._Pulses.Clear();
        }

        // Clear the measure
        this._CurrentMeasure = 0x00;
        _MeasureMask = 0x01;
        this._Elapsed = 0;

      }
      else
      {
        _MeasureMask <<= 1;
      }

    }
    #endregion
  }
}
