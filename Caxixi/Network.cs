using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Caxixi.Studio;
using Caxixi.Motion;
using Caxixi.Sound;
using Caxixi;

namespace Caxixi
{
    /// <summary>
    /// A wrapper class for the networking library.
    /// </summary>
    public class Network
    {
        #region Public Delegates

        /// <summary>
        /// Raised once for each measure received from another player, or from this player when
        /// EchoFlag is set. The pulse array holds iNumPulses entries and is null when a measure was
        /// sent with no pulses.
        /// </summary>
        public delegate void NetworkMeasureHandler(UInt64 iMeasure, byte iNumPulses, NetworkPulse[] iNetworkPulses);
        public delegate void NetworkPulseHandler(int iInstrument, float pulseAmplitude, ushort numSamples);

        #endregion

        #region Public Events

        /// <summary>
        /// Raised once for each received pulse that passes the player and echo filter. Handlers
        /// must be attached before listening starts, because the event is invoked without a null
        /// check.
        /// </summary>
        public event NetworkPulseHandler FireNetworkPulse;
        public event NetworkMeasureHandler FireNetworkMeasure;

        #endregion

        #region Public Members

        /// <summary>
        /// These delegates are kept in fields so they stay reachable while the networking library
        /// holds them as callbacks.
        /// </summary>
        public OnReceivePulses _ReceivePulsesHandler; // callback when pulses have been received
        public OnReceiveMeasures _ReceiveMeasuresHandler; // callback when measures have been received
        public OnReceiveGroupBroadcasts _ReceiveGroupBroadcastsHandler; // callback when group broadcasts have been received
        public OnReceiveMemberBroadcasts _ReceiveMemberBroadcastsHandler; // callback when group member broadcasts have been received
        
        #endregion

        #region Private Members

        /// <summary>
        /// Updated only after a session opens successfully, so until then it reports the default
        /// value.
        /// </summary>
        private ConnectionType _Connexion = ConnectionType.NetworkConnection;
        /// <summary>
        /// Stays 0 until OpenSession returns a positive ID. It is cast to a byte on the wire, so
        /// only the low 8 bits reach other players.
        /// </summary>
        private int _PlayerID = 0;
        private bool _Connected = false;
        private bool _Listening = false;
        /// <summary>
        /// Defaults to true, so Connect registers the receive callbacks unless listening was turned
        /// off first.
        /// </summary>
        private bool _ListenFlag = true;
        private bool _EchoFlag = false;
        /// <summary>
        /// While this is true, measures are sent and single pulses are not. While it is false, the
        /// reverse holds.
        /// </summary>
        private bool _TransmitMeasureFlag = true;
        
        #endregion

        #region Constructor & Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>Register a network networkSoundEngine and optionally the sequencer to the sequencer to allow transmission of sequenced measures.</remarks>
        public Network(Caxixi.Motion.Engine caxixiEngine, Caxixi.Sound.Engine caxSound)
        {
            // The handlers are created once here, so registering and unregistering always pass the
            // same delegate instances.
            _ReceivePulsesHandler = new OnReceivePulses(ReceivePulsesHandler);
            _ReceiveMeasuresHandler = new OnReceiveMeasures(ReceiveMeasuresHandler);
            _ReceiveGroupBroadcastsHandler = new OnReceiveGroupBroadcasts(ReceiveGroupBroadcastsHandler);
            _ReceiveMemberBroadcastsHandler = new OnReceiveMemberBroadcasts(ReceiveMemberBroadcastsHandler);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Register the network with a sound map
        /// </summary>
        /// <param name="iSoundMap">A reference to the sound map</param>
        /// <returns>True if the SoundMap was successfully registered</returns>
        /// <remarks>Network pulses are the pulses played locally after having been transmitted byeach player in a group. 
        /// Network pulses are independent from sequence playing</remarks>
        public bool RegisterSoundMap(SoundMap iSoundMap)
        {
            iSoundMap.FireSoundPulse += new SoundPulseHandler(OnSoundPulse);
            return true;
        }

        /// <summary>
        /// Register the network with a sequencer
        /// </summary>
        /// <param name="iSequencer">A reference to the sequencer</param>
        /// <returns>True if the Sequencer was successfully registered</returns>
        /// <remarks>Network measures are the measures recorded by each individual player to be transmitted. These measures are recorded by the sequencer</remarks>
        public bool RegisterSequencer(Caxixi.Studio.Sequencer iSequencer)
        {
            iSequencer.FireSequencerMeasure += new Sequencer.SequencerMeasureHandler(OnSequencerMeasure);
            return true;
        }

        /// <summary>
        /// Connect to the network server
        /// </summary>
        /// <param name="iConnectionType">The connection type to use</param>
        /// <returns>True if the networking library can be set-up</returns>
        /// <remarks>Only one connection type can be handled at a time</remarks>
        public bool Connect(ConnectionType iConnectionType)
        {
            bool result = false;
            // Calling Connect while already connected does nothing and returns false.
            if (false == _Connected)
            {
                bool enableLogging = false;
                
                switch (iConnectionType)
                {
                    case ConnectionType.USBConnection:
                        {
                            result = Networking.Initialize(8765, "203.0.113.10", ConnectionType.WiFiConnection, enableLogging);
                        }
                        break;
                    case ConnectionType.WiFiConnection:
                        {
                            result = Networking.Initialize(8765, "203.0.113.10", ConnectionType.WiFiConnection, enableLogging);
                        }
                        break;
                    case ConnectionType.BlueToothConnection:
                        {
                            result = Networking.Initialize(1, "00:11:22:33:44:55", ConnectionType.BlueToothConnection, enableLogging);
                        }
                        break;
                    case ConnectionType.NetworkConnection:
                        {
                            result = Networking.Initialize(8765, "203.0.113.10", ConnectionType.NetworkConnection, enableLogging);
                        }
                        break;
                }

                if (result)
                {
                    // A positive return value is the player ID. Zero or a negative value means the
                    // session did not open.
                    _PlayerID = Networking.OpenSession(1, "Umma Gumma", "Drumma", 120, 8);
                    if (_PlayerID > 0)
                    {
                        _Connected = true;
                        _Connexion = iConnectionType;
                        // Callbacks are registered only after _Connected is set, because
                        // RegisterCallbacks does nothing while disconnected.
                        if (_ListenFlag)
                        {
                            this.RegisterCallbacks();
                        }
                        result = true;
                    }
                    else
                    {
                        // _Connected is still false at this point, so this call does not
                        // unregister anything.
                        UnregisterCallbacks();
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Diconnect from the server
        /// </summary>
        /// <remarks>Can only work after a connection has been established</remarks>
        public void Disconnect()
        {
            if (true == _Connected)
            {
                // Callbacks are removed before the session closes, while _Connected is still true.
                // UnregisterCallbacks requires that flag.
                if (true == _Listening)
                {
                    UnregisterCallbacks();
                }
                Networking.CloseSession();
                _Connected = false;
            }
        }

        /// <summary>
        /// Flag to indicate the network connected state
        /// </summary>
        public bool Connected
        {
            get
            {
                return this._Connected;
            }
        }

        /// <summary>
        /// Gets the network connection type
        /// </summary>
        /// <returns>Returns the connection type.</returns>
        public ConnectionType Connection
        {
            get
            {
                return _Connexion;
            }
        }
        
        /// <summary>
        /// Set the listening flag
        /// </summary>
        /// <remarks>When this flag is false, then the sent messages sent from the server are not processed locally. In performance or collaboration mode
        /// it does not make sense for example to listen while on one did not record a measure in a sequencer</remarks>
        public bool ListenFlag
        {
            get
            {
                return _ListenFlag;
            }
            set
            {
                _ListenFlag = value;
                // Setting this while disconnected only records the flag. Connect applies it later.
                if (true == value)
                {
                    RegisterCallbacks();
                }
                else
                {
                    UnregisterCallbacks();
                }
            }   
        }

        /// <summary>
        /// Flag to indicate if events coming from the player should affect the local player
        /// </summary>
        /// <remarks>I you do not want to hear your generated pulse coming - back from the server, </remarks>
        public bool EchoFlag
        {
            get
            {
                return _EchoFlag;
            }
            set
            {
                _EchoFlag = value;
            }
        }

        public bool TransmitMeasureFlag
        {
            get
            {
                return _TransmitMeasureFlag;
            }
            set
            {
                _TransmitMeasureFlag = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Register callbacks to be notified of events received from the network
        /// </summary>
        private void RegisterCallbacks()
        {
            if (true == _Connected)
            {
                // This guard prevents registering the same callbacks twice when ListenFlag is set
                // to true repeatedly.
                if (false == _Listening)
                {
                    Networking.RegisterOnReceivePulses(_ReceivePulsesHandler);
                    Networking.RegisterOnReceiveMeasures(_ReceiveMeasuresHandler);
                    Networking.RegisterOnReceiveGroupBroadcasts(_ReceiveGroupBroadcastsHandler);
                    Networking.RegisterOnReceiveMemberBroadcasts(_ReceiveMemberBroadcastsHandler);
                    _Listening = true;
                }
            }
        }

        /// <summary>
        /// Unregister callbacks if any
        /// </summary>
        private void UnregisterCallbacks()
        {
            if ((true == _Connected) && (true == _Listening))
            {
                // Callbacks are removed in the reverse order of registration.
                Networking.UnRegisterOnReceiveMemberBroadcasts();
                Networking.UnRegisterOnReceiveGroupBroadcasts();
                Networking.UnRegisterOnReceiveMeasures();
                Networking.UnRegisterOnReceivePulses();
                _Listening = false;
            }
        }

        /// <summary>
        /// Event handler for the SoundMap event. 
        /// </summary>
        /// <param name="iPulse">The pulse to transmit</param>
        private void OnSoundPulse(InstrumentSound iInstrument, float amplitude, ushort numSamples, DateTime time)
        {
            // Live pulses are sent only when measure transmission is off, so a pulse is never sent
            // both alone and inside a measure.
            if ((true == _Connected) && (false == _TransmitMeasureFlag))
            {
                Networking.FirePulse(1, (byte)_PlayerID, (byte)iInstrument, amplitude, numSamples);
            }
        }

        /// <summary>
        /// Event handler for the sequencer event
        /// </summary>
        /// <param name="iMeasure">The recorded measure</param>
        /// <param name="iMeasureCount">The index of the measure in th sequencer</param>
        /// <param name="iPulseList">The measure's pulse list</param>
        private void OnSequencerMeasure(UInt64 iMeasure, ushort iMeasureCount, List<Caxixi.Sound.SoundPulse> iPulseList)
        {
            if ((true == _Connected) && (true == _TransmitMeasureFlag))
            {
                // The count is truncated to a byte. With zero pulses, pulses stays null and a
                // measure with a count of 0 is still sent.
                byte pulseCount = (byte)iPulseList.Count;
                NetworkPulse[] pulses = null;
                if (pulseCount > 0)
                {
                    pulses = new NetworkPulse[pulseCount];
                    for (int measurePulseIndex = 0; measurePulseIndex < pulseCount; measurePulseIndex++)
                    {
                        pulses[measurePulseIndex] = new NetworkPulse();
                        pulses[measurePulseIndex]._PlayerID = (byte)_PlayerID;
                        pulses[measurePulseIndex]._Instrument = iPulseList[measurePulseIndex]._Instrument;
                        pulses[measurePulseIndex]._Amplitude = iPulseList[measurePulseIndex]._Amplitude;
                        pulses[measurePulseIndex]._Period = iPulseList[measurePulseIndex]._Period;
                    }

                }
                // Send the recorded measure
                Networking.FireMeasure(1, (byte)_PlayerID, iMeasure, iMeasureCount, pulseCount, pulses);
            }
        }

        /// <summary>
        /// Callback to receive networkSoundEngine pulses from the server
        /// </summary>
        /// <param name="pulses">A pointer to an array of networkSoundEngine pulses</param>
        /// <param name="count">The number of array entities</param>
        private void ReceivePulsesHandler(IntPtr pulses, uint count)
        {
            // Each native pulse record takes 10 bytes: a player byte, an instrument byte, a 4-byte
            // float amplitude, a 2-byte period and 2 bytes that are skipped. For example, with
            // count 3 the reader advances 30 bytes.
            NetworkPulse[] networkPulses = new NetworkPulse[count];

            for (int networkPulseIndex = 0; networkPulseIndex < count; networkPulseIndex++)
            {
                networkPulses[networkPulseIndex] = new NetworkPulse();
                networkPulses[networkPulseIndex]._PlayerID = Marshal.ReadByte(pulses);
                pulses = new IntPtr(pulses.ToInt64() + 1);
                networkPulses[networkPulseIndex]._Instrument = Marshal.ReadByte(pulses);
                pulses = new IntPtr(pulses.ToInt64() + 1);
                networkPulses[networkPulseIndex]._Amplitude = (float)Marshal.PtrToStructure(pulses, (typeof(float)));
                pulses = new IntPtr(pulses.ToInt64() + 4);
                networkPulses[networkPulseIndex]._Period = (UInt16)Marshal.PtrToStructure(pulses, (typeof(UInt16)));
                pulses = new IntPtr(pulses.ToInt64() + 2);
                // These 2 trailing bytes are skipped so the next record starts on its 10-byte
                // boundary.
                pulses = new IntPtr(pulses.ToInt64() + 2);

            }

            for (int networkPulseIndex = 0; networkPulseIndex < count; networkPulseIndex++)
            {
                // Pulses that came from this player are dropped unless echo is enabled.
                if ((networkPulses[networkPulseIndex]._PlayerID != _PlayerID) || (_EchoFlag))
                {
                    FireNetworkPulse(
                        networkPulses[networkPulseIndex]._Instrument, 
                        networkPulses[networkPulseIndex]._Amplitude,
                        networkPulses[networkPulseIndex]._Period
                        );
                }
            }

        }

        /// <summary>
        /// Callback to receive networkSoundEngine or video measures
        /// </summary>
        /// <param name="pMeasures">A pointer to an array of measures</param>
        /// <param name="numMeasures">The number of array entities</param>
        /// <param name="pPulses">A pointer to an array of networkSoundEngine pulses</param>
        /// <param name="numPulses">The number of networkSoundEngine pulses</param>
        private void ReceiveMeasuresHandler(IntPtr pMeasures, uint numMeasures, IntPtr pPulses, uint numPulses)
        {
            // Each native measure record takes 24 bytes: a player byte, 7 skipped bytes, an 8-byte
            // measure bitmask, a 2-byte measure count, a pulse-count byte and 5 trailing bytes
            // that are skipped.
            NetworkMeasure[] networkMeasures = new NetworkMeasure[numMeasures];

            for (int measureIndex = 0; measureIndex < numMeasures; measureIndex++)
            {
                networkMeasures[measureIndex] = new NetworkMeasure();
                networkMeasures[measureIndex].playerID = Marshal.ReadByte(pMeasures);
                pMeasures = new IntPtr(pMeasures.ToInt64() + 1);
                // This skip makes the 64-bit measure field start 8 bytes into the record.
                pMeasures = new IntPtr(pMeasures.ToInt64() + 7);
                networkMeasures[measureIndex].measure = (UInt64)Marshal.ReadInt64(pMeasures);
                pMeasures = new IntPtr(pMeasures.ToInt64() + 8);
                networkMeasures[measureIndex].measureCount = (ushort)Marshal.ReadInt16(pMeasures);
                pMeasures = new IntPtr(pMeasures.ToInt64() + 2);
                networkMeasures[measureIndex].numPulses = Marshal.ReadByte(pMeasures);
                pMeasures = new IntPtr(pMeasures.ToInt64() + 1);
                pMeasures = new IntPtr(pMeasures.ToInt64() + 5);
            }

            // All pulses arrive in one flat array shared by every measure in order. A measure
            // claiming more pulses than remain is cut to the remainder, so reading never runs past
            // numPulses. For example, 5 pulses with claims of 3 and 4 give 3 and 2.
            uint remainingPulses = numPulses;
            for (int measureIndex = 0; measureIndex < numMeasures; measureIndex++)
            {
                if (networkMeasures[measureIndex].numPulses > remainingPulses)
                {
                    networkMeasures[measureIndex].numPulses = (byte)remainingPulses;
                }
                remainingPulses -= networkMeasures[measureIndex].numPulses;

                networkMeasures[measureIndex].pulses = new NetworkPulse[networkMeasures[measureIndex].numPulses];

                // Each pulse record inside a measure takes 12 bytes. It differs from the 10-byte
                // live layout by 2 skipped bytes after the instrument, which put the float on a
                // 4-byte boundary.
                for (int measurePulseIndex = 0; measurePulseIndex < networkMeasures[measureIndex].numPulses; measurePulseIndex++)
                {
                    networkMeasures[measureIndex].pulses[measurePulseIndex] = new NetworkPulse();
                    networkMeasures[measureIndex].pulses[measurePulseIndex]._PlayerID = Marshal.ReadByte(pPulses);
                    pPulses = new IntPtr(pPulses.ToInt64() + 1);
                    networkMeasures[measureIndex].pulses[measurePulseIndex]._Instrument = Marshal.ReadByte(pPulses);
                    pPulses = new IntPtr(pPulses.ToInt64() + 1);
                    pPulses = new IntPtr(pPulses.ToInt64() + 2);
                    networkMeasures[measureIndex].pulses[measurePulseIndex]._Amplitude = (float)Marshal.PtrToStructure(pPulses, (typeof(float)));
                    pPulses = new IntPtr(pPulses.ToInt64() + 4);
                    networkMeasures[measureIndex].pulses[measurePulseIndex]._Period = (UInt16)Marshal.PtrToStructure(pPulses, (typeof(UInt16)));
                    pPulses = new IntPtr(pPulses.ToInt64() + 2);
                    pPulses = new IntPtr(pPulses.ToInt64() + 2);
                }
            }

            for (int measureIndex = 0; measureIndex < numMeasures; measureIndex++)
            {
                // As with live pulses, this player's own measures are ignored unless echo is
                // enabled.
                if ((networkMeasures[measureIndex].playerID != _PlayerID) || (_EchoFlag))
                {
                    FireNetworkMeasure(
                         networkMeasures[measureIndex].measure,
                         networkMeasures[measureIndex].numPulses,
                         networkMeasures[measureIndex].pulses
                         );
                }
            }
        }

        /// <summary>
        /// Callback to receive group broadcasts
        /// </summary>
        /// <param name="pGroupBroadcasts">A pointer to an array of group broadcasts</param>
        /// <param name="count">The number of array entities</param>
        private void ReceiveGroupBroadcastsHandler(IntPtr pGroupBroadcasts, uint count)
        {
            // Each record takes 36 bytes: three bytes, 1 skipped byte and a 32-byte UTF-16 group
            // name field of at most 16 characters. The name is read up to its terminator, and the
            // pointer always advances by the full 32 bytes.
            GroupBroadcast[] groupBroadcasts = new GroupBroadcast[count];

            for (int groupBroadcastsIndex = 0; groupBroadcastsIndex < count; groupBroadcastsIndex++)
            {
                groupBroadcasts[groupBroadcastsIndex] = new GroupBroadcast();
                groupBroadcasts[groupBroadcastsIndex]._NewPlayerID = Marshal.ReadByte(pGroupBroadcasts);
                pGroupBroadcasts = new IntPtr(pGroupBroadcasts.ToInt64() + 1);
                groupBroadcasts[groupBroadcastsIndex]._NumPlayers = Marshal.ReadByte(pGroupBroadcasts);
                pGroupBroadcasts = new IntPtr(pGroupBroadcasts.ToInt64() + 1);
                groupBroadcasts[groupBroadcastsIndex]._Action = Marshal.ReadByte(pGroupBroadcasts);
                pGroupBroadcasts = new IntPtr(pGroupBroadcasts.ToInt64() + 1);
                pGroupBroadcasts = new IntPtr(pGroupBroadcasts.ToInt64() + 1);
                groupBroadcasts[groupBroadcastsIndex]._GroupName = Marshal.PtrToStringUni(pGroupBroadcasts);
                pGroupBroadcasts = new IntPtr(pGroupBroadcasts.ToInt64() + 32);
            }
        }

        /// <summary>
        /// Callback to receive member broadcasts
        /// </summary>
        private void ReceiveMemberBroadcastsHandler(IntPtr pMemberBroadcasts, uint iNumBroadcasts, IntPtr pIDs, uint iNumIDs)
        {
            // Each member record takes 36 bytes: an ID-count byte, 3 skipped bytes and a 32-byte
            // UTF-16 group name.
            MemberBroadcast[] memberBroadcasts = new MemberBroadcast[iNumBroadcasts];
            for (int memberBroadcastsIndex = 0; memberBroadcastsIndex < iNumBroadcasts; memberBroadcastsIndex++)
            {
                memberBroadcasts[memberBroadcastsIndex] = new MemberBroadcast();
                memberBroadcasts[memberBroadcastsIndex]._NumIDs = Marshal.ReadByte(pMemberBroadcasts);
                pMemberBroadcasts = new IntPtr(pMemberBroadcasts.ToInt64() + 1);
                pMemberBroadcasts = new IntPtr(pMemberBroadcasts.ToInt64() + 3);
                memberBroadcasts[memberBroadcastsIndex]._GroupName = Marshal.PtrToStringUni(pMemberBroadcasts);
                pMemberBroadcasts = new IntPtr(pMemberBroadcasts.ToInt64() + 32);
            }

            // Member IDs come from one flat byte array shared across records in order, and each
            // record is clamped to the IDs that remain, as with measure pulses.
            uint remainingIDs = iNumIDs;
            for (int memberBroadcastsIndex = 0; memberBroadcastsIndex < iNumBroadcasts; memberBroadcastsIndex++)
            {
                if (memberBroadcasts[memberBroadcastsIndex]._NumIDs > remainingIDs)
                {
                    memberBroadcasts[memberBroadcastsIndex]._NumIDs = (byte)remainingIDs;
                }
                remainingIDs -= memberBroadcasts[memberBroadcastsIndex]._NumIDs;

                memberBroadcasts[memberBroadcastsIndex]._MemberIDs = new int[memberBroadcasts[memberBroadcastsIndex]._NumIDs];
                for (int IDsIndex = 0; IDsIndex < memberBroadcasts[memberBroadcastsIndex]._NumIDs; IDsIndex++)
                {
                    memberBroadcasts[memberBroadcastsIndex]._MemberIDs[IDsIndex] = Marshal.ReadByte(pIDs);
                    pIDs = new IntPtr(pIDs.ToInt64() + 1);
                }
            }
        }

        #endregion
    }
}
