/*
 * Builds the program's motion, sound, vibration, network and studio engines, wires them together,
 * and gives the user interface one object through which to drive them. The constructor runs Start,
 * which creates the engines in dependency order. It then fills twenty preset and ten custom
 * instrument slots, applies preset 0, and finally reads the saved configuration over those
 * defaults. Stop writes the configuration back before shutting the engines down. Motion pulses
 * from the three axis engines reach OnPulse, which forwards them to FireMotionPulse subscribers
 * and resets the power manager. Instrument choices are applied by copying per-side sounds into the
 * shared sound map, and studio and config state are saved as line-based text files that begin with
 * a CAX line and a version line.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Caxixi.Utility;
using System.Windows.Forms;

namespace Caxixi
{
    public class CaxixiFacade
    {

	    /// <summary>
	    /// Written into the header of both the studio file and the config file. StudioLoad and
	    /// ConfigLoad reject any file whose version line holds a different number.
	    /// </summary>
	    private const int  _Version             = 0;
	    /// <summary>
	    /// Size of the preset table. ChoosePreset accepts indices 0..19, and
	    /// GetDefaultPresetInstrument has a named case for each of those twenty indices.
	    /// </summary>
	    private const int  _NumPresetInstruments = 20;
	    /// <summary>
	    /// Size of the custom table. ConfigSave writes exactly this many instruments after the
	    /// CUSTOM token, and ConfigLoad reads back the same count.
	    /// </summary>
	    private const int  _NumCustomInstruments = 10;

	    /// <summary>
	    /// Raised from OnPulse for each pulse that a registered motion engine fires. The
	    /// Synchronized attribute makes each accessor lock on this instance, so two threads
	    /// subscribing at the same moment cannot lose a handler.
	    /// </summary>
	    public event Motion.MotionPulseHandler FireMotionPulse
	    {
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    add
		    {
			    _FireMotionPulse += value;
		    }
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    remove
		    {
			    _FireMotionPulse -= value;
		    }
	    }
	    /// <summary>
	    /// Backing delegate that OnPulse reads directly. It is null while nobody is subscribed,
	    /// which is why OnPulse tests it before invoking.
	    /// </summary>
	    private Motion.MotionPulseHandler _FireMotionPulse;

	    /// <summary>
	    /// Raised only by UIPulse. It is kept apart from FireMotionPulse, so subscribers can tell
	    /// pulses injected from outside from those the motion engines fire.
	    /// </summary>
	    public event Motion.MotionPulseHandler FireUIPulse
	    {
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    add
		    {
			    _FireUIPulse += value;
		    }
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    remove
		    {
			    _FireUIPulse -= value;
		    }
	    }
	    /// <summary>
	    /// Backing delegate that UIPulse invokes directly.
	    /// </summary>
	    private Motion.MotionPulseHandler _FireUIPulse;

	    /// <summary>
	    /// Raised by the Vibration setter with the state read back from the vibe engine after the
	    /// assignment.
	    /// </summary>
	    public event ToggleEventHandler VibrationChanged
	    {
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    add
		    {
			    _VibrationChanged += value;
		    }
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    remove
		    {
			    _VibrationChanged -= value;
		    }
	    }
	    private ToggleEventHandler _VibrationChanged;

	    /// <summary>
	    /// Raised after ComposerPlay and after ComposerStop, carrying the value of
	    /// ComposerPlaying() at that moment.
	    /// </summary>
	    public event ToggleEventHandler ComposerPlayChanged
	    {
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    add
		    {
			    _ComposerPlayChanged += value;
		    }
		    [MethodImpl( MethodImplOptions.Synchronized )]
		    remove
		    {
			    _ComposerPlayChanged -= value;
		    }
	    }

	    private ToggleEventHandler _ComposerPlayChanged;

        /// <summary>
        /// A public delegate field rather than an event, so outside code may assign or invoke it
        /// directly. FireRecorderStateChange calls it with the recorder's current state.
        /// </summary>
        public RecorderEventHandler RecorderStateChanged;

	    /// <summary>
	    /// One motion engine per axis. Start registers each with this facade and with the sound
	    /// map. Each has its own pulse threshold, exposed through ThresholdX, ThresholdY and
	    /// ThresholdZ.
	    /// </summary>
	    private Motion.EngineX                _CaxixiEngineX;
	    private Motion.EngineY                _CaxixiEngineY;
	    private Motion.EngineZ                _CaxixiEngineZ;
	    /// <summary>
	    /// Shared by the sound map, the sound engine and the mixer. PlayInstrumentSound also plays
	    /// from it directly.
	    /// </summary>
	    private Sound.SoundBank                    _SoundBank;
        /// <summary>
        /// Holds the live per-side sound assignment that the instrument methods read and write,
        /// plus the CurrentInstrument object that ConfigLoad and ConfigSave persist.
        /// </summary>
        private Sound.SoundMap					    _SoundMap;
	    private Sound.Engine                        _CaxixiSound;
	    private Vibe.Engine                       _CaxixiVibe;
	    private Network                     _CaxixiNetwork;
	    /// <summary>
	    /// Connection type that ConnectToDrumCircle uses when nothing is connected yet. It defaults
	    /// to the network connection type.
	    /// </summary>
	    private ConnectionType              _PreferredConnection = ConnectionType.NetworkConnection;
        /// <summary>
        /// Twenty preset slots. InitializePresetInstruments fills them, and the HandPreference
        /// setter mirrors their left and right sounds when handedness changes.
        /// </summary>
        private Instrument[]                _PresetInstruments;
        /// <summary>
        /// Ten custom slots, owned by this class. Their contents are only copied in and out, never
        /// handed out by reference.
        /// </summary>
        private Instrument[]                _CustomInstruments;
	    private String                      _PlayerName;
	    private Handedness                  _Handedness;
        private Studio.Sequencer                  _CaxixiSequencer;
        private Studio.Mixer                      _Mixer;
        private Studio.Composer                   _Composer;
        private Studio.Recorder                   _Recorder;
        private Studio.Looper                     _Looper;
	    /// <summary>
	    /// Step size exposed through TempoIncrement. The default of 2 holds until a CFG section in
	    /// the config file supplies another value.
	    /// </summary>
	    private int                   _TempoIncrement = 2;

	    /// <summary>
	    /// Reset by OnPulse on every motion pulse.
	    /// </summary>
	    private PowerManager            _PowerManager;
	    /// <summary>
	    /// Exposed read-only through RecorderPauseEnabledFlag. ConfigLoad sets it from the CFG
	    /// section and ConfigSave writes it back.
	    /// </summary>
	    private bool                    _PauseEnabled;

        public CaxixiFacade()
        {

            // Start must run first, because InitializePresetInstruments, ChoosePreset and
            // ConfigLoad all use the sound map, composer and recorder that it creates.
            Start();

            // Every slot gets an Instrument before InitializePresetInstruments runs. That method
            // then replaces all twenty with freshly built defaults, because
            // GetDefaultPresetInstrument returns true for every index 0..19.
            _PresetInstruments = new Instrument[_NumPresetInstruments];
            for ( int i = 0; i < _NumPresetInstruments; i++ )
            {
                _PresetInstruments[i] = new Instrument();
            }
            InitializePresetInstruments();

            // Custom slots get the placeholder names Custom1 to Custom10, built from i + 1. Their
            // sounds stay as a new Instrument holds them until ConfigLoad's CUSTOM section or
            // SetCustomInstrument overwrites them.
            _CustomInstruments = new Instrument[_NumCustomInstruments];
            for ( int i = 0; i < _NumCustomInstruments; i++ )
            {
                _CustomInstruments[i] = new Instrument();
                _CustomInstruments[i].Name = "Custom" + ( i + 1 ).ToString();
            }

            // Assigned through the fields rather than the PlayerName and HandPreference
            // properties, so setting the default handedness causes no left/right swap.
            _PlayerName = "Omnia Drummer";
            _Handedness = Handedness.eRightHanded;
            
            // Preset 0 is applied before the saved configuration, so a missing or unreadable
            // config file still leaves a playable instrument.
            ChoosePreset( 0 );

            // Loading runs last so that saved values overwrite the defaults set above.
            ConfigLoad();

        }

	    /// <summary>
	    /// Creates every engine and links them, then returns true. It runs from the constructor,
	    /// and every other method relies on the objects built here.
	    /// </summary>
	    public bool Start()
        {

		    _PowerManager = new PowerManager();

		    _CaxixiEngineX  = new Motion.EngineX();
		    _CaxixiEngineY  = new Motion.EngineY();
		    _CaxixiEngineZ  = new Motion.EngineZ();

            // Each axis engine's FirePulse now reaches OnPulse, which passes the pulse on to
            // FireMotionPulse subscribers and resets the power manager.
            RegisterMotionEngine( _CaxixiEngineX );
            RegisterMotionEngine( _CaxixiEngineY );
            RegisterMotionEngine( _CaxixiEngineZ );

            // The order of construction follows the dependencies: the sound map needs the bank,
            // the sound engine and the vibe engine need the map, and the network needs engine Y
            // and the sound engine. The sequencer and the network are then registered with each
            // other.
            _SoundBank = new Sound.SoundBank();
            _SoundMap = new Sound.SoundMap( _SoundBank );
            // The same three engines are also handed to the sound map, and the map gets a
            // reference back to this facade.
            _SoundMap.RegisterMotionEngine( _CaxixiEngineX );
            _SoundMap.RegisterMotionEngine( _CaxixiEngineY );
		    _SoundMap.RegisterMotionEngine( _CaxixiEngineZ );
		    _SoundMap.RegisterFacade( this );

            _CaxixiSound = new Sound.Engine( _SoundBank );
            _CaxixiSound.RegisterSoundMap( _SoundMap );

            _CaxixiVibe  = new Vibe.Engine();
            _CaxixiVibe.RegisterSoundMap( _SoundMap );
            // The vibe engine is the only object in this method that receives a Start call.
            _CaxixiVibe.Start();

            // Engine Y is the only motion engine handed to the network.
            _CaxixiNetwork = new Network( _CaxixiEngineY, _CaxixiSound );
            _CaxixiNetwork.RegisterSoundMap( _SoundMap );
            _CaxixiSound.RegisterNetwork( _CaxixiNetwork );
            // The studio objects are built bottom-up: mixer and looper first, then the composer on
            // top of both, then the recorder on top of all three. The recorder is the only one of
            // them linked to the sound map.
            _Mixer = new Studio.Mixer( _SoundBank );
            _CaxixiSequencer = new Studio.Sequencer();
            _CaxixiSequencer.RegisterSoundMap( _SoundMap );
            _CaxixiSound.RegisterSequencer( _CaxixiSequencer );
            _CaxixiSequencer.RegisterNetwork( _CaxixiNetwork );
            _CaxixiNetwork.RegisterSequencer( _CaxixiSequencer );
            _Looper = new Studio.Looper();
            _Composer = new Studio.Composer( _Mixer, _Looper );
            _Recorder = new Studio.Recorder( _Composer, _Mixer, _Looper );
            _Recorder.RegisterSoundMap( _SoundMap );

	        return true;
        }
	
	    /// <summary>
	    /// Returns true whenever it completes. If ConfigSave throws, the finally block still shuts
	    /// every engine down, and the exception then reaches the caller, because ConfigSave
	    /// rethrows after removing the partial file.
	    /// </summary>
	    public bool Stop()
        {
	
        // The configuration is saved before the engines stop, while the thresholds, timer interval
        // and composer state can still be read. The engines stop even when saving throws.
        try { ConfigSave(); }
        finally {
		    // Order here is: the motion engines first, then vibration, then the network link is
		    // dropped, and the sequencer and composer stop last.
		    _CaxixiEngineX.Stop();
		    _CaxixiEngineY.Stop();
		    _CaxixiEngineZ.Stop();
		    _CaxixiVibe.Stop();
		    _CaxixiNetwork.Disconnect();
		    _CaxixiSequencer.Stop();
		    _Composer.Stop();
        }
	
		    return true;

        }
	
	    /// <summary>
	    /// Only the three motion engines are stopped and restarted here. Sound, vibration, network
	    /// and studio keep running. The null checks let these calls come before Start.
	    /// </summary>
	    public void Suspend()
        {
		    if ( _CaxixiEngineX != null ) { _CaxixiEngineX.Stop(); }
		    if ( _CaxixiEngineY != null ) { _CaxixiEngineY.Stop(); }
		    if ( _CaxixiEngineZ != null ) { _CaxixiEngineZ.Stop(); }
        }

	    /// <summary>
	    /// Mirror of Suspend. It restarts the three motion engines and leaves the other engines as
	    /// they were.
	    /// </summary>
	    public void Resume()
        {
		    if ( _CaxixiEngineX != null ) { _CaxixiEngineX.Start(); }
		    if ( _CaxixiEngineY != null ) { _CaxixiEngineY.Start(); }
		    if ( _CaxixiEngineZ != null ) { _CaxixiEngineZ.Start(); }
	    }
        
	    /// <summary>
	    /// Writes through the sound map's CurrentInstrument, not through the per-side properties
	    /// that SetInstrumentTop and its siblings assign.
	    /// </summary>
	    public bool SetInstrumentSound( Motion.PulseType iPulseType, int iInstrumentSound )
        {
		    // The int is cast to InstrumentSound with no range check, unlike the SetInstrument
		    // methods below.
		    return _SoundMap.CurrentInstrument.SetInstrumentSound( iPulseType, (InstrumentSound) iInstrumentSound );
	    }

	    /// <summary>
	    /// Returns the sound assigned to the side named by the pulse type, read from the same sound
	    /// map properties that ChoosePreset and the SetInstrument methods write. For example, if
	    /// InstrumentTop holds the enum value 5, ePulseTop returns 5.
	    /// </summary>
	    public int GetInstrument( Motion.PulseType iPulseType )
        {

		    switch ( iPulseType )
			    {
		    case Motion.PulseType.ePulseTop:
			    return (int) _SoundMap.InstrumentTop;
		    case Motion.PulseType.ePulseBottom:
			    return (int) _SoundMap.InstrumentBottom;
		    case Motion.PulseType.ePulseLeft:
			    return (int) _SoundMap.InstrumentLeft;
		    case Motion.PulseType.ePulseRight:
			    return (int) _SoundMap.InstrumentRight;
		    case Motion.PulseType.ePulseDown:
			    return (int) _SoundMap.InstrumentDown;
		    case Motion.PulseType.ePulseUp:
			    return (int) _SoundMap.InstrumentUp;
		    default:
			    // Any other pulse type reads as sound 0.
			    return 0;
		    }
	    }

	    /// <summary>
	    /// Accepts only values from 0 to eNumSounds - 1. Both -1 and eNumSounds itself return false
	    /// and leave the map unchanged.
	    /// </summary>
	    public bool SetInstrumentTop( int iInstrument )
	    {
		    // eNumSounds bounds the accepted InstrumentSound values.
		    if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return false;
		    _SoundMap.InstrumentTop = (InstrumentSound) iInstrument;
		    return true;
	    }

	    /// <summary>
	    /// Same range rule as SetInstrumentTop, applied to the bottom side.
	    /// </summary>
	    public bool SetInstrumentBottom( int iInstrument )
	    {
		    if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return false;
		    _SoundMap.InstrumentBottom = (InstrumentSound) iInstrument;
		    return true;
	    }

	    /// <summary>
	    /// Same range rule, applied to the left side. A later handedness change swaps this value
	    /// with the right side.
	    /// </summary>
	    public bool SetInstrumentLeft( int iInstrument )
	    {
		    if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return false;
		    _SoundMap.InstrumentLeft = (InstrumentSound) iInstrument;
		    return true;
	    }

	    /// <summary>
	    /// Same range rule, applied to the right side.
	    /// </summary>
	    public bool SetInstrumentRight( int iInstrument )
	    {
		    if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return false;
		    _SoundMap.InstrumentRight = (InstrumentSound) iInstrument;
		    return true;
	    }

	    /// <summary>
	    /// Same range rule, applied to the down side.
	    /// </summary>
	    public bool SetInstrumentDown( int iInstrument )
	    {
		    if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return false;
		    _SoundMap.InstrumentDown = (InstrumentSound) iInstrument;
		    return true;
	    }

	    /// <summary>
	    /// Always 20. Callers can loop from 0 to NumPresetInstruments - 1 through ChoosePreset and
	    /// GetPresetName.
	    /// </summary>
	    public int NumPresetInstruments
	    {
		    get { return _NumPresetInstruments; }
	    }

	    /// <summary>
	    /// Copies the five side sounds of the chosen preset into the live map as enum values. Later
	    /// changes to the map therefore never alter the stored preset. The up side is not written,
	    /// so it keeps its earlier sound. Out-of-range indices return false with no change.
	    /// </summary>
	    public bool ChoosePreset( int iPresetIndex )
        {
		    if ( iPresetIndex < 0 || iPresetIndex >= _NumPresetInstruments ) return false;

		    _SoundMap.InstrumentBottom = _PresetInstruments[iPresetIndex].InstrumentBottomSound;
		    _SoundMap.InstrumentTop = _PresetInstruments[iPresetIndex].InstrumentTopSound;
		    _SoundMap.InstrumentLeft = _PresetInstruments[iPresetIndex].InstrumentLeftSound;
		    _SoundMap.InstrumentRight = _PresetInstruments[iPresetIndex].InstrumentRightSound;
		    _SoundMap.InstrumentDown = _PresetInstruments[iPresetIndex].InstrumentDownSound;

		    return true;
	    }

	    public String GetPresetName( int iPresetIndex )
        {
    	    // There is no range check here, so an index outside 0..19 throws
    	    // IndexOutOfRangeException.
    	    return _PresetInstruments[iPresetIndex].Name;
	    }

	    /// <summary>
	    /// Fills the caller's object with the five live side sounds. Its Name is left untouched,
	    /// and a null argument throws NullReferenceException.
	    /// </summary>
	    public void GetInstrumentConfiguration( Instrument oInstrument )
        {
		    oInstrument.InstrumentBottomSound = _SoundMap.InstrumentBottom;
		    oInstrument.InstrumentTopSound = _SoundMap.InstrumentTop;
		    oInstrument.InstrumentLeftSound = _SoundMap.InstrumentLeft;
		    oInstrument.InstrumentRightSound = _SoundMap.InstrumentRight;
		    oInstrument.InstrumentDownSound = _SoundMap.InstrumentDown;
	    }

	    /// <summary>
	    /// Always 10.
	    /// </summary>
	    public int NumCustom
        {
		    get { return _NumCustomInstruments; }
	    }

	    /// <summary>
	    /// Same copy as ChoosePreset, but taken from the custom table. Valid indices are 0..9.
	    /// </summary>
	    public bool ChooseCustom( int iCustomIndex )
        {
		    if ( iCustomIndex < 0 || iCustomIndex >= _NumCustomInstruments ) return false;

		    _SoundMap.InstrumentBottom = _CustomInstruments[iCustomIndex].InstrumentBottomSound;
		    _SoundMap.InstrumentTop = _CustomInstruments[iCustomIndex].InstrumentTopSound;
		    _SoundMap.InstrumentLeft = _CustomInstruments[iCustomIndex].InstrumentLeftSound;
		    _SoundMap.InstrumentRight = _CustomInstruments[iCustomIndex].InstrumentRightSound;
		    _SoundMap.InstrumentDown = _CustomInstruments[iCustomIndex].InstrumentDownSound;

    	    return true;
	    }

	    /// <summary>
	    /// Copies field by field into the existing slot and does not keep the caller's object, so
	    /// later edits to the argument do not reach the stored custom instrument.
	    /// </summary>
	    public bool SetCustomInstrument( int iIndex, Instrument iInstrument )
        {

    	    // Indices outside 0..9 return false before iInstrument is touched. A null iInstrument
    	    // with a valid index throws at the first field copy.
    	    if ( iIndex < 0 || iIndex >= _NumCustomInstruments ) return false;
		    _CustomInstruments[iIndex].Name = iInstrument.Name;
		    _CustomInstruments[iIndex].InstrumentBottomSound = iInstrument.InstrumentBottomSound;
		    _CustomInstruments[iIndex].InstrumentTopSound = iInstrument.InstrumentTopSound;
		    _CustomInstruments[iIndex].InstrumentLeftSound = iInstrument.InstrumentLeftSound;
		    _CustomInstruments[iIndex].InstrumentRightSound = iInstrument.InstrumentRightSound;
		    _CustomInstruments[iIndex].InstrumentDownSound = iInstrument.InstrumentDownSound;
    	    return true;

	    }

	    /// <summary>
	    /// Returns null for an index outside 0..9, where GetPresetName would throw instead.
	    /// </summary>
	    public String GetCustomInstrumentName( int iIndex )
        {
    	    if ( iIndex < 0 || iIndex >= _NumCustomInstruments ) return null;
    	    return _CustomInstruments[iIndex].Name;
	    }

	    /// <summary>
	    /// Copies the name and the five side sounds of slot iIndex into the caller's object. The
	    /// caller gets a snapshot it can edit and pass back through SetCustomInstrument.
	    /// </summary>
	    public bool GetCustomInstrument( int iIndex, Instrument oInstrument )
        {
    	    if ( iIndex < 0 || iIndex >= _NumCustomInstruments ) return false;
    	    oInstrument.Name = _CustomInstruments[iIndex].Name;
    	    oInstrument.InstrumentBottomSound = _CustomInstruments[iIndex].InstrumentBottomSound;
    	    oInstrument.InstrumentTopSound = _CustomInstruments[iIndex].InstrumentTopSound;
    	    oInstrument.InstrumentLeftSound = _CustomInstruments[iIndex].InstrumentLeftSound;
    	    oInstrument.InstrumentRightSound = _CustomInstruments[iIndex].InstrumentRightSound;
    	    oInstrument.InstrumentDownSound = _CustomInstruments[iIndex].InstrumentDownSound;
    	    return true;
	    }

	    /// <summary>
	    /// Called once from the constructor, before preset 0 is chosen. It discards the Instrument
	    /// objects the constructor first placed in the slots.
	    /// </summary>
	    private void InitializePresetInstruments()
        {
		    for ( int i = 0; i < _NumPresetInstruments; i++ )
		    {
			    Instrument tInstrument = new Instrument();
			    if ( GetDefaultPresetInstrument( i, tInstrument ) )
			    {
				    // The default is built on a fresh Instrument, so sides that a preset leaves
				    // unset keep Instrument's own defaults. The slot is replaced rather than
				    // filled in.
				    _PresetInstruments[i] = tInstrument;
			    }
		    }
	    }

	    /// <summary>
	    /// Fills an existing slot in place, unlike InitializePresetInstruments. Sides that the
	    /// default leaves unset therefore keep the slot's previous sounds.
	    /// </summary>
	    private bool InitializePresetInstrument( int iIndex )
        {
		    // The upper bound uses > rather than >=, so an index of 20 passes this check and only
		    // fails on the array access.
		    if ( iIndex < 0 || iIndex > _NumPresetInstruments ) return false;
		    if ( GetDefaultPresetInstrument( iIndex, _PresetInstruments[iIndex]  ) )
		    {
			    return true;
		    }
		    return false;
	    }

        /// <summary>
        /// Writes a name and only the sides a preset uses into oInstrument; every other side keeps
        /// the sound oInstrument already held. For example, preset 0 sets only the bottom and top
        /// sides, both to eCaxixi.
        /// </summary>
        private bool GetDefaultPresetInstrument( int iIndex, Instrument oInstrument )
        {

		    // Accepts 0..20. An index of 20 falls to default, leaves oInstrument as it was, and
		    // still returns true.
		    if ( iIndex < 0 || iIndex > _NumPresetInstruments ) return false;
		    // Presets differ in how many sides they fill. Index 13 (Trap 1) sets all five sides,
		    // while index 19 (Large Gong) sets only the bottom.
		    switch ( iIndex )
		    {
		    case 0:		// Caxixi
			    oInstrument.Name = "Caxixi";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eCaxixi;
			    oInstrument.InstrumentTopSound = InstrumentSound.eCaxixi;
			    break;
		    case 1:		// Shaker
			    oInstrument.Name = "Shaker";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eTambourine;
			    oInstrument.InstrumentTopSound = InstrumentSound.eSleighBell;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eCabasa;
			    oInstrument.InstrumentRightSound = InstrumentSound.eCabasa;
			    oInstrument.InstrumentDownSound = InstrumentSound.eShaker;
			    break;
		    case 2:		// Wood
			    oInstrument.Name = "Wood";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eWoodblock;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eCastanet;
			    oInstrument.InstrumentTopSound = InstrumentSound.eClaves;
			    break;
		    case 3:		// Guiro
			    oInstrument.Name = "Guiro";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eGuiroShort;
			    oInstrument.InstrumentTopSound = InstrumentSound.eGuiroLong;
			    break;
		    case 4:		// Agogo
			    oInstrument.Name = "Agogo";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eAgogoLo;
			    oInstrument.InstrumentTopSound = InstrumentSound.eAgogoHi;
			    break;
		    case 5:		// Samba Whistle
			    oInstrument.Name = "Samba Whistle";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eSambaWhistleShort;
			    oInstrument.InstrumentTopSound = InstrumentSound.eSambaWhistleLong;
			    break;
		    case 6:		// Cuica
			    oInstrument.Name = "Cuica";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eCuicaLo;
			    oInstrument.InstrumentTopSound = InstrumentSound.eCuicaHi;
			    break;
		    case 7:		// Bongo
			    oInstrument.Name = "Bongo";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eBongoLo;
			    oInstrument.InstrumentTopSound = InstrumentSound.eBongoHi;
			    break;
		    case 8:		// Timbale
			    oInstrument.Name = "Timbale";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eTimbaleLo;
			    oInstrument.InstrumentTopSound = InstrumentSound.eTimbaleHi;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eTimbaleSd;
			    break;
		    case 9:		// Conga
			    oInstrument.Name = "Conga";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eCongaLoOp;
			    oInstrument.InstrumentTopSound = InstrumentSound.eCongaHiOp;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eCongaHiSlap;
			    oInstrument.InstrumentRightSound = InstrumentSound.eCongaHiMt;
			    break;
		    case 10:		// Surdo 
			    oInstrument.Name = "Surdo";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eSurdoOp;
			    oInstrument.InstrumentTopSound = InstrumentSound.eSurdoMt;
			    break;
		    case 11:		// Tabla
			    oInstrument.Name = "Tabla";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eTablaBaayanSlide;
			    oInstrument.InstrumentTopSound = InstrumentSound.eTablaDaayanCenter;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eTablaDaayanOpen;
			    oInstrument.InstrumentRightSound = InstrumentSound.eTablaDaayanMute;
			    break;
		    case 12:		// Tom
			    oInstrument.Name = "Tom";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eTom1;
			    oInstrument.InstrumentTopSound = InstrumentSound.eTom2;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eTom3;
			    oInstrument.InstrumentRightSound = InstrumentSound.eTom4;
			    break;
		    case 13:		// Trap 1
			    oInstrument.Name = "Trap 1";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eBass;
			    oInstrument.InstrumentTopSound = InstrumentSound.eRim;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eHiHatClosed2;
			    oInstrument.InstrumentRightSound = InstrumentSound.eHiHatOpen2;
			    oInstrument.InstrumentDownSound = InstrumentSound.eClap;
			    break;
		    case 14:		// Trap 2
			    oInstrument.Name = "Trap 2";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eBass;
			    oInstrument.InstrumentTopSound = InstrumentSound.eSnare;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eCowbell;
			    oInstrument.InstrumentRightSound = InstrumentSound.eCrossStick;
			    oInstrument.InstrumentDownSound = InstrumentSound.eCrashCymbal1;
			    break;
		    case 15:		// Trap 3
			    oInstrument.Name = "Trap 3";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eRideCymbal1;
			    oInstrument.InstrumentTopSound = InstrumentSound.eRim;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eTom2;
			    oInstrument.InstrumentRightSound = InstrumentSound.eTom4;
			    oInstrument.InstrumentDownSound = InstrumentSound.eCrashCymbal1;
			    break;
		    case 16:		// Africa
			    oInstrument.Name = "Africa";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eCongaLoOp;
			    oInstrument.InstrumentTopSound = InstrumentSound.eCongaHiOp;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eBongoHi;
			    oInstrument.InstrumentRightSound = InstrumentSound.eBongoLo;
			    break;
		    case 17:		// Brazil
			    oInstrument.Name = "Brazil";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eSurdoOp;
			    oInstrument.InstrumentTopSound = InstrumentSound.eSurdoMt;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eSambaWhistleLong;
			    oInstrument.InstrumentRightSound = InstrumentSound.eSambaWhistleShort;
			    oInstrument.InstrumentDownSound = InstrumentSound.eCuicaHi;
			    break;
		    case 18:		// India
			    oInstrument.Name = "India";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eTablaBaayanSlide;
			    oInstrument.InstrumentTopSound = InstrumentSound.eTablaDaayanCenter;
			    oInstrument.InstrumentLeftSound = InstrumentSound.eTambourine;
			    oInstrument.InstrumentRightSound = InstrumentSound.eClaves;
			    break;
		    case 19:		// Large Gong
			    oInstrument.Name = "Large Gong";
			    oInstrument.InstrumentBottomSound = InstrumentSound.eLargeGong;
			    break;
		    default:
			    break;
		    }
		    return true;
	    }

	    /// <summary>
	    /// The composer wrappers return false when no composer exists and otherwise pass values
	    /// through unchanged. This class does no range checking on beats, ticks or tempo.
	    /// </summary>
	    public bool ComposerGetBeats( ref int oBeats )
        {
		    if ( _Composer == null ) return false;
		    oBeats = _Composer.Beats;
		    return true;
	    }

	    /// <summary>
	    /// ConfigLoad writes Beats and Tempo to the composer directly instead of going through
	    /// these wrappers.
	    /// </summary>
	    public bool ComposerSetBeats( int iBeats )
        {
		    if ( _Composer == null ) return false;
		    _Composer.Beats = iBeats;
		    return true;
	    }

	    public bool ComposerGetTicks( ref int oTicks )
        {
		    if ( _Composer == null ) return false;
		    oTicks = _Composer.Ticks;
		    return true;
	    }

	    public bool ComposerSetTicks( int iTicks )
        {
		    if ( _Composer == null ) return false;
		    _Composer.Ticks = iTicks;
		    return true;
	    }

	    public bool ComposerGetTempo( ref int oTempo )
        {
		    if ( _Composer == null ) return false;
		    oTempo = _Composer.Tempo;
		    return true;
	    }

	    public bool ComposerSetTempo( int iTempo )
        {
    	    if ( _Composer == null ) return false;
    	    _Composer.Tempo = iTempo;
    	    return true;
	    }

	    /// <summary>
	    /// Track calls pass the track index straight to the composer. The composer decides whether
	    /// the index is valid and reports that through the returned bool.
	    /// </summary>
	    public bool ComposerGetTrackInstrumentSound( int iTrackIndex, ref InstrumentSound oSound )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.GetInstrumentSound( iTrackIndex, ref oSound );
	    }

	    public bool ComposerSetTrackInstrumentSound( int iTrackIndex, InstrumentSound iSound )
        {
    	    if ( _Composer == null ) return false;
    	

    	    return _Composer.SetInstrumentSound( iTrackIndex, iSound );
	    }

	    public bool ComposerGetTrackMuteFlag( int iTrackIndex, ref bool oMute )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.GetTrackMuteFlag( iTrackIndex, ref oMute );
	    }

	    public bool ComposerToggleTrackMuteFlag( int iTrackIndex )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.ToggleTrackMuteFlag( iTrackIndex );
	    }

	    /// <summary>
	    /// The caller supplies the oTrack array and the composer fills it.
	    /// </summary>
	    public bool ComposerGetTrack( int iTrackIndex, int[] oTrack )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.GetTrack( iTrackIndex, oTrack );
	    }

	    /// <summary>
	    /// The composer receives iTrack as given and decides whether its length fits.
	    /// </summary>
	    public bool ComposerSetTrack( int iTrackIndex, int[] iTrack )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.SetTrack( iTrackIndex, iTrack );
	    }

	    public bool ComposerClearTrack( int iTrackIndex )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.ClearTrack( iTrackIndex );
	    }

	    /// <summary>
	    /// Beat access takes a track index and a beat index. Both are checked, if at all, by the
	    /// composer.
	    /// </summary>
	    public bool ComposerGetBeatValue( int iTrackIndex, int iBeatIndex, ref int oBeat )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.GetBeat( iTrackIndex, iBeatIndex, ref oBeat );
	    }

	    public bool ComposerSetBeatValue( int iTrackIndex, int iBeatIndex, int iBeat )
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.SetBeat( iTrackIndex, iBeatIndex, iBeat );
	    }

	    public bool ComposerPlay()
        {
    	    if ( _Composer == null ) return false;
    	    bool tStarted = _Composer.Start();
    	    // The event reports the Playing state read back from the composer after the call, not
    	    // the value Start returned.
    	    if ( _ComposerPlayChanged != null )
    	    {
            _ComposerPlayChanged( ComposerPlaying() );
    	    }
    	    return tStarted;
	    }

	    /// <summary>
	    /// Like ComposerPlay, it returns the composer's own result and sends subscribers the
	    /// Playing state read after the call.
	    /// </summary>
	    public bool ComposerStop()
        {
    	    if ( _Composer == null ) return false;
    	    bool tStopped = _Composer.Stop();
    	    if ( _ComposerPlayChanged != null )
    	    {
            _ComposerPlayChanged( ComposerPlaying() );
    	    }
    	    return tStopped;
	    }

	    /// <summary>
	    /// Returns false both when the composer is stopped and when no composer exists.
	    /// </summary>
	    public bool ComposerPlaying()
        {
    	    if ( _Composer == null ) return false;
    	    return _Composer.Playing;
	    }

	    /// <summary>
	    /// Unlike the composer methods above, these two properties have no null check. They rely on
	    /// Start having built the composer.
	    /// </summary>
	    public bool ComposerMetronomeFlag
        {
		    get { return _Composer.MetronomeFlag; }
		    set { _Composer.MetronomeFlag = value; }
	    }

	    public bool ComposerBackingLoopFlag
        {
		    get { return _Composer.LoopFlag; }
		    set { _Composer.LoopFlag = value; }
	    }

        /// <summary>
        /// Does nothing when no handler is assigned. Otherwise it passes the recorder's state as it
        /// stands after the command that called it.
        /// </summary>
        private void FireRecorderStateChange()
        {
            if ( RecorderStateChanged != null )
            {
                RecorderStateChanged( _Recorder.State );
            }
        }
    
    /// <summary>
    /// Each recorder command returns the recorder's own result and then reports the state. A failed
    /// command therefore still raises RecorderStateChanged, usually with the same state as before.
    /// </summary>
    public bool RecorderRecord()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.Record();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    public bool RecorderPauseRecord()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.PauseRecord();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    public bool RecorderResumeRecord()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.ResumeRecord();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    public bool RecorderPlay()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.Play();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    /// <summary>
	    /// Unlike the other recorder commands, this one raises no RecorderStateChanged event.
	    /// </summary>
	    public bool RecorderPausePlay()
        {
    	    if ( _Recorder == null ) return false;
    	    return _Recorder.PausePlay();
	    }

	    public bool RecorderResumePlay()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.ResumePlay();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    public bool RecorderStop()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.Stop();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    public bool RecorderClear()
        {
    	    if ( _Recorder == null ) return false;
    	    bool tResult = _Recorder.Clear();
        FireRecorderStateChange();
    	    return tResult;
	    }

	    /// <summary>
	    /// Returns false when no recorder exists.
	    /// </summary>
	    public  bool RecorderRecordingEmpty()
        {
    	    if ( _Recorder == null ) return false;
    	    return _Recorder.RecordingEmpty;
	    }

	    /// <summary>
	    /// Returns 0 when no recorder exists.
	    /// </summary>
	    public double RecorderRecordingDuration()
        {
    	    if ( _Recorder == null ) return 0d;
    	    // The recorder reports milliseconds, so 2500 becomes 2.5 seconds.
    	    return _Recorder.RecordingDuration / 1000d;
	    }

	    public bool StudioSave( String ioFilename )
        {

		    // Any old file is removed first, so if a save fails the file is left deleted rather
		    // than holding the previous session.
		    if ( File.Exists( ioFilename ) ) { File.Delete( ioFilename ); }

		    // Layout written: a CAX line, a 'Version N' line, then LOOP followed by the composer's
		    // lines, then REC followed by the recorder's lines. StudioLoad reads the same layout
		    // back.
		    try {

			    using (StreamWriter tStream = new StreamWriter( ioFilename ) )
			    {

				    if ( tStream == null ) return false;

				    tStream.WriteLine( "CAX" );
				    tStream.WriteLine( "Version {0}", _Version );

    				// Composer and Recorder
    				
				    if ( _Composer == null ) return false;

				    // Each section starts with its token line, which StudioLoad uses to hand the
				    // following lines to the matching Load.
				    tStream.WriteLine( "LOOP" );
				    if ( !_Composer.Save( tStream ) )
				    {
					    if ( File.Exists( ioFilename ) ) { File.Delete( ioFilename ); }
					    return false;
				    }

				    tStream.WriteLine( "REC" );
				    if ( !_Recorder.Save( tStream) )
				    {
					    if ( File.Exists( ioFilename ) ) { File.Delete( ioFilename ); }
					    return false;
				    }
			    
			    }

    	    } catch { RemoveFile( ioFilename ); return false; }

    	    // Reached only when both sections were written and the writer closed without an
    	    // exception.
    	    return true;
	    }
	
	    public bool StudioLoad( String iFilename )
        {
		    // Both studio objects must exist before the file is opened, because either section may
		    // appear in the file.
		    if ( _Composer == null || _Recorder == null ) return false;
    	
		    try {

        	    if ( !File.Exists( iFilename ) ) return false;

    		    using ( StreamReader tStream = new StreamReader( iFilename ) )
    		    {

				    char[] tSep = new char[1] { ' ' };

				    // The first line must be exactly CAX; an empty file gives null here and
				    // returns false.
				    String  tToken = tStream.ReadLine();
				    if ( tToken == null || tToken != "CAX" ) return false;

				    tToken = tStream.ReadLine();
				    if ( tToken == null ) return false;
				    // The line is split on single spaces and must give exactly 'Version' and a
				    // number. 'Version 0' passes, while 'Version  0' with two spaces splits into
				    // three parts and fails.
				    String[] tVersion = tToken.Split( tSep );
				    if ( tVersion.Length != 2 )	return false;
				    if ( tVersion[0] != "Version" )	return false;
				    // A non-numeric version throws FormatException here, and the catch below turns
				    // that into a false result.
				    int tFileVersion = System.Int32.Parse( tVersion[1] );

				    // Only files of the version that _Version writes are accepted.
				    if ( tFileVersion != _Version )
					    return false;
    	
				    // Sections may come in any order, and unknown tokens are skipped. Each Load is
				    // expected to consume exactly its own lines from the shared reader.
				    while ( (tToken = tStream.ReadLine()) != null )
				    {
					    // A section already applied stays applied if a later one fails. A false
					    // result can therefore leave the composer loaded and the recorder not.
					    if ( tToken == "LOOP" )
					    {
						    if ( !_Composer.Load( tStream ) ) return false;
					    }
					    else if ( tToken == "REC" )
					    {
						    if ( !_Recorder.Load( tStream ) ) return false;
					    }
				    }
			    }

    	    } catch { return false; }

    	    return true;
	    }

	    /// <summary>
	    /// Delegates directly to the recorder, which decides how the WAV file is written and what
	    /// counts as failure.
	    /// </summary>
	    public bool ExportRecordingToWav( String iFilename )
        {
    	    if ( _Recorder == null ) return false;
    	    return _Recorder.ExportToWav( iFilename );
	    }

	    /// <summary>
	    /// No null check: the recorder must already exist. ConfigLoad and ConfigSave both go
	    /// through this property.
	    /// </summary>
	    public bool RecorderAutoTrimFlag
        {
		    set { _Recorder.AutoTrimFlag = value; }
		    get { return _Recorder.AutoTrimFlag; }
	    }

	    /// <summary>
	    /// Read-only here. Only ConfigLoad changes the underlying field.
	    /// </summary>
	    public bool RecorderPauseEnabledFlag
        {
    	    get { return _PauseEnabled;  }
	    }

	    /// <summary>
	    /// Read-only. The value changes only when a config file is loaded.
	    /// </summary>
	    public int TempoIncrement
        {
		    get { return _TempoIncrement; }
	    }

	    /// <summary>
	    /// These state tests compare against the recorder's current state and need the recorder to
	    /// exist.
	    /// </summary>
	    public bool  RecorderStateRecording()
        {
		    return _Recorder.State == Studio.RecorderState.eRecording;
	    }

	    public bool  RecorderStateRecordingPaused()
        {
		    return _Recorder.State == Studio.RecorderState.eRecordingPaused;
	    }

	    public bool  RecorderStatePlaying()
        {
		    return _Recorder.State == Studio.RecorderState.ePlaying;
	    }

	    public bool  RecorderStatePlayingPaused()
        {
		    return _Recorder.State == Studio.RecorderState.ePlayingPaused;
	    }

	    public bool  RecorderStateStopped()
        {
		    return _Recorder.State == Studio.RecorderState.eStopped;
	    }

	    /// <summary>
	    /// True only while the sequencer is in the eCallResponse state, which StartCallResponse and
	    /// StopCallResponse drive.
	    /// </summary>
	    public bool SequencerStateCallResponse()
        {
		    return _CaxixiSequencer.State == Studio.SequencerState.eCallResponse;
	    }

	    /// <summary>
	    /// Read straight from the network on every access, so it reflects the link's state at that
	    /// moment.
	    /// </summary>
	    public bool ConnectedToDrumCircle
        {
		    get { return _CaxixiNetwork.Connected; }
	    }

	    public bool ConnectToDrumCircle()
        {
		    // An existing connection of any type counts as success. The preferred type is only
		    // used when no connection exists yet.
		    if ( ConnectedToDrumCircle ) return true;
		    return _CaxixiNetwork.Connect( _PreferredConnection );
	    }

	    /// <summary>
	    /// Returns true in both cases, so callers cannot tell whether a link was dropped.
	    /// DisconnectBlueTooth reports that distinction.
	    /// </summary>
	    public bool DisconnectFromDrumCircle()
        {
		    if ( !ConnectedToDrumCircle ) return true;
		    _CaxixiNetwork.Disconnect();
		    return true;
	    }

	    /// <summary>
	    /// Both call-and-response commands require a live connection and return false without
	    /// touching the sequencer otherwise. StopCallResponse stops the sequencer as a whole.
	    /// </summary>
	    public bool StartCallResponse()
        {
		    if ( !ConnectedToDrumCircle ) return false;
		    return _CaxixiSequencer.CallResponse();
	    }

	    public bool StopCallResponse()
        {
		    if ( !ConnectedToDrumCircle ) return false;
		    return _CaxixiSequencer.Stop();
	    }

	    /// <summary>
	    /// The network stores the opposite flag: pulse transmission is on when measure transmission
	    /// is off.
	    /// </summary>
	    public bool TransmitPulse
        {
		    get { return !_CaxixiNetwork.TransmitMeasureFlag; }
		    set { _CaxixiNetwork.TransmitMeasureFlag = !value; }
	    }

	    /// <summary>
	    /// Passes straight through to the network's echo flag.
	    /// </summary>
	    public bool Echo
        {
		    get { return _CaxixiNetwork.EchoFlag;  }
		    set { _CaxixiNetwork.EchoFlag = value;  }
	    }

	    public bool  ConnectBlueTooth()
        {
		    // Refuses rather than switching when any connection already exists. Disconnect first
		    // to move onto Bluetooth.
		    if ( ConnectedToDrumCircle ) return false;
		    return  _CaxixiNetwork.Connect( ConnectionType.BlueToothConnection );
	    }

	    public bool  DisconnectBlueTooth()
        {
		    bool tTurnedOffBlueTooth = false;
		    // Returns true only when a Bluetooth link was actually dropped. Other connection types
		    // are left alone.
		    if ( ConnectedToDrumCircle && _CaxixiNetwork.Connection == ConnectionType.BlueToothConnection )
		    {
			    _CaxixiNetwork.Disconnect();
			    tTurnedOffBlueTooth = true;
		    }
		    return tTurnedOffBlueTooth;
	    }
        
	    /// <summary>
	    /// Not validated. Any string, including null or empty, is stored as given and copied into
	    /// the config by ConfigSave.
	    /// </summary>
	    public String PlayerName
        {
		    get { return _PlayerName; }
		    set { _PlayerName = value; }
	    }

	    /// <summary>
	    /// Reading returns the stored value. Each real change swaps the sides once, so changing to
	    /// left and then back to right restores the original layout.
	    /// </summary>
	    public Handedness HandPreference
        {
		    get { return _Handedness; }
		    
		    set 
		    {

				    // Assigning the same handedness again is a no-op, which keeps left and right
				    // from being swapped back by a repeated set.
				    if ( _Handedness != value )
			    {
				    _Handedness = value;

				    // Changing hands mirrors the live left and right sounds and those of every
				    // preset, so a later ChoosePreset call also picks the mirrored layout. Custom
				    // instruments are not swapped.
				    InstrumentSound tTmp = _SoundMap.InstrumentLeft;
				    _SoundMap.InstrumentLeft = _SoundMap.InstrumentRight;
				    _SoundMap.InstrumentRight = tTmp;

				    // For example, preset 13 (Trap 1) goes from left eHiHatClosed2 and right
				    // eHiHatOpen2 to the reverse.
				    for ( int i = 0; i < _NumPresetInstruments; i++ )
				    {
					    InstrumentSound tSound = _PresetInstruments[i].InstrumentLeftSound;
					    _PresetInstruments[i].InstrumentLeftSound = _PresetInstruments[i].InstrumentRightSound;
					    _PresetInstruments[i].InstrumentRightSound = tSound;
				    }
			    }
		    }
	    }

	    /// <summary>
	    /// Reads the state from the vibe engine on every access rather than caching it.
	    /// </summary>
	    public bool Vibration
        {
		    get { return _CaxixiVibe.Vibe; }

		    set
            {
			    _CaxixiVibe.Vibe = value;
			    // Reports the value read back from the vibe engine, which may differ from the one
			    // that was set.
			    if ( _VibrationChanged != null )
			    {
				    _VibrationChanged( _CaxixiVibe.Vibe );
			    }
		    }
	    }

	    public double ThresholdX
        {
    	    // Writes straight to the engine field with no range check.
    	    get { return _CaxixiEngineX._PulseFireThreshold; }
    	    set { _CaxixiEngineX._PulseFireThreshold = value; }
	    }

	    public double ThresholdY
        {
    	    // Same unchecked pass-through as ThresholdX, for the Y engine.
    	    get { return _CaxixiEngineY._PulseFireThreshold; }
    	    set { _CaxixiEngineY._PulseFireThreshold = value; }
	    }

	    public double ThresholdZ
        {
    	    // Same unchecked pass-through, for the Z engine.
    	    get { return _CaxixiEngineZ._PulseFireThreshold; }
    	    set { _CaxixiEngineZ._PulseFireThreshold = value; }
	    }

	    /// <summary>
	    /// Changing this value does not affect a connection that is already open. It only applies
	    /// at the next ConnectToDrumCircle call made while disconnected.
	    /// </summary>
	    public ConnectionType PreferredConnection 
        {
		    get { return _PreferredConnection; }
		    set { _PreferredConnection = value; }
	    }

	    /// <summary>
	    /// Reads the file ConfigSave writes: CAX, a version line, then sections in any order. CFG,
	    /// INSTR, CUSTOM, LOOP and REC are recognised, and the values they carry replace the
	    /// constructor's defaults.
	    /// </summary>
	    private bool ConfigLoad()
        {
		    String tConfigFilename = Utility.Path.ConfigFilename();
		    // A missing config file counts as success, so a first run keeps the constructor's
		    // defaults.
		    if ( !File.Exists( tConfigFilename ) ) return true;
    	
		    // Checked only after the existence test, so a missing file returns true even if these
		    // objects are absent.
		    if ( _Composer == null || _Recorder == null || _SoundMap == null ) return false;

		    try {
    	
			    using ( StreamReader tStream = new StreamReader( tConfigFilename ) )
			    {			    char[] tSep = new char[1] { ' ' };

				    // The header and version are checked the same way as in StudioLoad. Any
				    // mismatch returns false before any setting is applied.
				    String  tToken = tStream.ReadLine();
				    if ( tToken == null || tToken != "CAX" ) return false;

				    tToken = tStream.ReadLine();
				    if ( tToken == null ) return false;
				    String[] tVersion = tToken.Split( tSep );
				    if ( tVersion.Length != 2 ) return false;
				    if ( tVersion[0] != "Version" ) return false;
				    int tFileVersion = Int32.Parse( tVersion[1] );

				    if ( tFileVersion != _Version ) return false;

				    while ( (tToken = tStream.ReadLine()) != null )
				    {
					    if ( tToken == "CFG" )
					    {
						    // The config object reads its own fields from the shared reader. The
						    // values are then applied mostly through properties, so their side
						    // effects run; for example, the Vibration setter raises
						    // VibrationChanged.
						    CaxixiConfig tCaxixiConfig = new CaxixiConfig();
						    if ( tCaxixiConfig == null ) return false;
						    tCaxixiConfig.Load( tStream );
						    _PlayerName = tCaxixiConfig._PlayerName;
						    // Goes through the property rather than the field, so a saved
						    // left-handed setting swaps the live map and the presets at load time.
						    // The INSTR section read later overwrites the live map with the saved
						    // current instrument.
						    HandPreference = tCaxixiConfig._Handedness;
						    ThresholdX = tCaxixiConfig._ThresholdX;
						    ThresholdY = tCaxixiConfig._ThresholdY;
						    ThresholdZ = tCaxixiConfig._ThresholdZ;
						    Vibration = tCaxixiConfig._VibrationOn;
						    // Tempo and Beats go straight to the composer rather than through the
						    // facade wrappers.
						    _Composer.Tempo = tCaxixiConfig._Tempo;
						    _Composer.Beats = tCaxixiConfig._Beats;
						    ComposerMetronomeFlag = tCaxixiConfig._StudioMetronomeOn;
						    ComposerBackingLoopFlag = tCaxixiConfig._StudioLoopOn;
						    RecorderAutoTrimFlag = tCaxixiConfig._StudioAutoTrimFlag;
						    _PauseEnabled = tCaxixiConfig._PauseFlag;
						    _TempoIncrement = tCaxixiConfig._TempoIncrement;
						    _Recorder.CountInFlag = tCaxixiConfig._CountInFlag;
						    // One saved interval is applied to all three axes, because only engine
						    // X's value is written by ConfigSave.
						    _CaxixiEngineX.TimerInterval = tCaxixiConfig._TimerInterval;
						    _CaxixiEngineY.TimerInterval = tCaxixiConfig._TimerInterval;
						    _CaxixiEngineZ.TimerInterval = tCaxixiConfig._TimerInterval;
					    }
					    else if ( tToken == "INSTR" )
					    {
						    // The saved instrument is read into the sound map's own
						    // CurrentInstrument object. UpdateSoundBank then runs after every
						    // INSTR section, even when CurrentInstrument was null and nothing was
						    // read.
						    Instrument tInstrument = _SoundMap.CurrentInstrument;
						    if ( tInstrument != null ) tInstrument.Load( tStream );
						    _SoundMap.UpdateSoundBank();
					    }
					    else if ( tToken == "CUSTOM" )
					    {
						    // Reads one entry per slot, in order 0..9, into the existing
						    // Instrument objects.
						    for ( int i = 0; i < _NumCustomInstruments; i++ )
						    {
							    Instrument tInstrument = _CustomInstruments[i];
							    if ( tInstrument != null ) tInstrument.Load( tStream );
						    }
					    }
					    else if ( tToken == "LOOP" )
					    {
						    // Here the results of the composer and recorder Load calls are
						    // ignored, whereas StudioLoad stops on a false from either.
						    _Composer.Load( tStream );
					    }
					    else if ( tToken == "REC" )
					    {
						    _Recorder.Load( tStream );
					    }
					    else
					    {
						    // An unknown section stops the load, but the settings read before it
						    // stay applied and false is returned.
						    return false;
					    }
				    }

			    }

    	    } catch { return false; }

    	    return true;
        }

	    /// <summary>
	    /// Writes CAX, the version line, then the CFG, INSTR, CUSTOM, LOOP and REC sections in that
	    /// order. A failing section removes the partial file and returns false. An exception also
	    /// removes the file and is rethrown, which is why Stop wraps this call in try/finally.
	    /// </summary>
	    private bool  ConfigSave()
	    {
		    // When any of the three objects is missing, returns false before the old config file
		    // is touched.
		    if ( _Composer == null || _Recorder == null || _SoundMap == null ) return false;

		    String tConfigFilename = Utility.Path.ConfigFilename();
		    // The old config is deleted before writing, so a failed save leaves no config at all
		    // and the next start uses defaults.
		    RemoveFile( tConfigFilename );

		    try {

			    using ( StreamWriter tStream = new StreamWriter( tConfigFilename ) )
			    {

				    if ( tStream == null ) return false;

				    tStream.WriteLine( "CAX" );
				    tStream.WriteLine( "Version {0}", _Version);
    	
				    tStream.WriteLine( "CFG" );
				    // The config object is filled from the live properties, mirroring the
				    // assignments ConfigLoad makes, so each value saved here is read back into the
				    // same place.
				    CaxixiConfig tCaxixiConfig = new CaxixiConfig();
				    if ( tCaxixiConfig == null )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }
				    tCaxixiConfig._PlayerName = _PlayerName;
				    tCaxixiConfig._Handedness = _Handedness;
				    tCaxixiConfig._ThresholdX = ThresholdX;
				    tCaxixiConfig._ThresholdY = ThresholdY;
				    tCaxixiConfig._ThresholdZ = ThresholdZ;
				    tCaxixiConfig._VibrationOn = Vibration;
				    tCaxixiConfig._Tempo = _Composer.Tempo;
				    tCaxixiConfig._Beats = _Composer.Beats;
				    tCaxixiConfig._StudioMetronomeOn = ComposerMetronomeFlag;
				    tCaxixiConfig._StudioLoopOn = ComposerBackingLoopFlag;
				    tCaxixiConfig._StudioAutoTrimFlag = RecorderAutoTrimFlag;
				    tCaxixiConfig._PauseFlag = _PauseEnabled;
				    tCaxixiConfig._TempoIncrement = _TempoIncrement;
				    tCaxixiConfig._CountInFlag = _Recorder.CountInFlag;
				    tCaxixiConfig._TimerInterval = _CaxixiEngineX.TimerInterval;
				    if ( !tCaxixiConfig.Save( tStream ) )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }

				    tStream.WriteLine( "INSTR" );
				    // The current instrument is saved from the sound map, which holds the live
				    // sounds rather than any one preset or custom slot.
				    Instrument tInstrument = _SoundMap.CurrentInstrument;
				    if ( tInstrument == null )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }
				    if ( !tInstrument.Save( tStream ) )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }

				    tStream.WriteLine( "CUSTOM" );
				    // Writes exactly _NumCustomInstruments entries, which ConfigLoad reads back by
				    // count. Changing that constant makes older files misread.
				    for ( int i = 0; i < _NumCustomInstruments; i++ )
				    {
					    tInstrument = _CustomInstruments[i];
					    if ( tInstrument == null )
					    {
						    RemoveFile( tConfigFilename );
						    return false;
					    }
					    if ( !tInstrument.Save( tStream ) )
					    {
						    RemoveFile( tConfigFilename );
						    return false;
					    }
				    }

				    tStream.WriteLine( "LOOP" );
				    if ( !_Composer.Save( tStream ) )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }

				    tStream.WriteLine( "REC" );
				    if ( !_Recorder.Save( tStream ) )
				    {
					    RemoveFile( tConfigFilename );
					    return false;
				    }
			    
			    }

    	    } catch (Exception e ) { RemoveFile( tConfigFilename ); throw e; }

    	    return true;
	    }
      
        /// <summary>
        /// Subscribes OnPulse to the engine's FirePulse and always returns true. Registering the
        /// same engine twice makes each of its pulses arrive twice.
        /// </summary>
        public bool RegisterMotionEngine( Motion.Engine motionEngine )
        {
            motionEngine.FirePulse += new Motion.MotionPulseHandler( OnPulse );
            return true;
        }

        /// <summary>
        /// Forwards a pulse supplied from outside to FireUIPulse subscribers only. Unlike OnPulse,
        /// it does not reset the power manager.
        /// </summary>
        public void UIPulse( Motion.PulseType iPulseType, float iAmplitude, ushort iNumSamples, DateTime time )
        {
            // Invoke throws NullReferenceException when no FireUIPulse handler is attached, so a
            // UI subscriber must be added before any UIPulse call arrives.
            _FireUIPulse.Invoke( iPulseType, iAmplitude, iNumSamples, time );
        }

        /// <summary>
        /// Plays a sound by number straight from the bank, bypassing the sound map. Values outside
        /// 0..eNumSounds - 1 are ignored, and so is any call made while the bank is null.
        /// </summary>
        public void PlayInstrumentSound( int iInstrument )
        {
            if ( iInstrument < 0 || iInstrument >= (int) InstrumentSound.eNumSounds ) return;
            if ( _SoundBank != null )
            {
                _SoundBank.Play( (InstrumentSound) iInstrument );
            }
        }

        private void OnPulse( Motion.PulseType pulseType, float amplitude, ushort numSamples, DateTime time )
        {
            // With no FireMotionPulse handler attached, the pulse still resets the power manager.
            if ( _FireMotionPulse != null ) _FireMotionPulse.Invoke( pulseType, amplitude, numSamples, time );
		    // Each motion pulse resets the power manager, so shaking the handset counts as
		    // activity.
		    _PowerManager.Reset();
        }

	    /// <summary>
	    /// Deletes the file when it exists. The save paths use it to clear old or partial output.
	    /// </summary>
	    private void RemoveFile( String iFilename )
	    {
    	    if ( File.Exists( iFilename ) ) { File.Delete( iFilename ); }
	    }

    }

}
