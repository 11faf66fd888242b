using System;
using System.Windows;
using Microsoft.WindowsCE.Forms;

namespace Caxixi.Vibe
{
  using System;
  using System.Windows;
  using Microsoft.WindowsCE.Forms;
  using Caxixi.Sound;
  using QuavilorMobileSdk.NET;
  
  /// <summary>
  /// The core vibration handling class
  /// </summary>
  /// <remarks>For now it is just experimental and limited in what it can do. 
  /// It is rather difficult to experiment with effects on the Jet because the things are different for each device</remarks>
	public class Engine
	{
    #region Private Variables

    /// <summary>
    /// Vibration is on by default. The flag affects only vibrations driven by the sound map.
    /// Vibrate ignores it.
    /// </summary>
    private bool _Vibe = true;

    private QuavilorMobileSdk.NET.Haptics.Note[] _hapticsNotes;
    private int _hapticsHandle;
    private QuavilorMobileSdk.NET.Haptics.Notification _defaultHapticsNotification;
    #endregion

    #region Constructor/Initialization

    /// <summary>
    /// Custom constructor
    /// </summary>
    public Engine()
    {
      InitHaptics();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Registers a soundmap
    /// </summary>
    /// <param name="iSoundMap">The soundmap to register</param>
    /// <returns>True if the soundmap is succesfully registered</returns>
    public bool RegisterSoundMap(SoundMap iSoundMap)
    {
      iSoundMap.FireSoundPulse += new SoundPulseHandler(OnSoundPulse);
      return true;
    }

    /// <summary>
    /// Empty method to start actolmter sampling
    /// </summary>
    /// <returns>True – Success</returns>
    public bool Start()
    {
      return true;
    }

    /// <summary>
    /// Stops and closes the haptics device
    /// </summary>
    public void Stop()
    {
      // The handle is stopped and then closed, and it is not reset, so calling Stop a second time
      // passes a closed handle.
      Haptics.Stop(_hapticsHandle);
      Haptics.Close(_hapticsHandle);
    }

    /// <summary>
    /// Turns on/off vibration
    /// </summary>
    /// <remarks>Useful feature to prevent vibration in collaboration mode</remarks>
    public bool Vibe
    {
      get
      {
        return this._Vibe;
      }
      set
      {
        _Vibe = value;
      }
    }

    /// <summary>
    /// Event handler to process vibrations generated from local soundmap pulses
    /// </summary>
    private void OnSoundPulse(InstrumentSound iInstrument, float amplitude, ushort numSamples, DateTime time)
    {
      if (true == this._Vibe && this._hapticsNotes != null)
      {
        // Magnitude is set to full strength before each play, whatever the pulse amplitude.
        this._hapticsNotes[0].magnitude = 255;
        QuavilorMobileSdk.NET.Haptics.PlayNotes(_hapticsHandle, 1, this._hapticsNotes, false, this._defaultHapticsNotification);
      }
    }

    /// <summary>
    /// Plays a single vibration
    /// </summary>
    public void Vibrate()
    {
      if (this._hapticsNotes == null) return;
      this._hapticsNotes[0].magnitude = 255;
      QuavilorMobileSdk.NET.Haptics.PlayNotes(_hapticsHandle, 1, this._hapticsNotes, false, this._defaultHapticsNotification);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Initialize the haptics API
    /// </summary>
    private bool InitHaptics()
    {
      QuavilorMobileSdk.NET.Haptics.SetKey("YOUR_HAPTICS_LICENSE_KEY");
      // If Open fails, the notes and notification are left null, and later play calls do
      // nothing.
      if (QuavilorMobileSdk.NET.Haptics.Open(ref _hapticsHandle) != 0)
      {
        return false;
      }
      this._hapticsNotes = new QuavilorMobileSdk.NET.Haptics.Note[1];
      this._hapticsNotes[0].magnitude = 255;
      this._hapticsNotes[0].startingMagnitude = 0;
      this._hapticsNotes[0].endingMagnitude = 0;
      // Each vibration is a single smooth note at magnitude 255 lasting 100, in the haptics
      // library's duration units, with no ramp in or out.
      this._hapticsNotes[0].duration = 100;
      this._hapticsNotes[0].endTimeDuration = 0;
      this._hapticsNotes[0].startTimeDuration = 0;
      this._hapticsNotes[0].style = QuavilorMobileSdk.NET.Haptics.NoteStyle.NOTE_STYLE_SMOOTH;
      this._hapticsNotes[0].period = 0;
      // The notification delegate is kept in a field so it stays reachable while the native
      // library may call it.
      this._defaultHapticsNotification = new QuavilorMobileSdk.NET.Haptics.Notification(DefaultNotification);
      
      return true;
    }

    /// <summary>
    /// The default notification callback 
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="note"></param>
    private void DefaultNotification(int handle, QuavilorMobileSdk.NET.Haptics.Note[] note)
    {
    }
    #endregion

  }
}
