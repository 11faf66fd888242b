/*
 * Declares shared callback signatures and state enums: on/off and recorder-state notifications,
 * sound and motion pulse callbacks carrying amplitude, sample count and timestamp, the six pulse
 * directions, and the recorder and sequencer modes.
 */
using System;

namespace Caxixi
{
    public delegate void ToggleEventHandler(bool isOn);
    public delegate void RecorderEventHandler(Caxixi.Studio.RecorderState state);
}

namespace Caxixi.Sound
{
    public delegate void SoundPulseHandler(InstrumentSound iInstrument, float pulseAmplitude, ushort numSamples, DateTime time);
}

namespace Caxixi.Motion
{
    public delegate void MotionPulseHandler(PulseType pulseType, float pulseAmplitude, ushort numSamples, DateTime time);

    public enum PulseType
    {
        ePulseBottom,
        ePulseTop,
        ePulseLeft,
        ePulseRight,
        ePulseDown,
        ePulseUp,
        /// <summary>
        /// Not a direction: its value, 6, is the count of the pulse types declared above it.
        /// </summary>
        eNumPulseTypes
    };
}

namespace Caxixi.Studio
{
    public enum RecorderState
    {
        eRecording,
        ePlaying,
        eRecordingPaused,
        ePlayingPaused,
        eStopped
    };

    public enum SequencerState
    {
        eRecording,
        ePlaying,
        eCallResponse,
        eStopped
    };
}
