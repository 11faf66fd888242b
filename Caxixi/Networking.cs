/*
 * Declares the managed side of calls into the native CaxixiComm.dll: sequential structs mirroring
 * its pulse, measure and member-broadcast records, the delegates it calls back with raw pointers
 * and counts, and its static entry points. Outgoing data goes through FirePulse and FireMeasure.
 * Incoming data reaches the registered delegates as IntPtr buffers that each handler reads itself,
 * for example with Marshal.PtrToStructure stepped by Marshal.SizeOf of the record type.
 */
using System;
using System.Runtime.InteropServices;


namespace Caxixi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MemberBroadcast
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte _NumIDs;
        /// <summary>
        /// ByValTStr embeds a fixed 32-character buffer inside the struct, so longer group names
        /// are cut short when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public String _GroupName;

        public int[] _MemberIDs;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NetworkPulse
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte _PlayerID;

        [MarshalAs(UnmanagedType.U1)]
        public byte _Instrument;

        [MarshalAs(UnmanagedType.R4)]
        public float _Amplitude;

        [MarshalAs(UnmanagedType.U2)]
        public UInt16 _Period;
    };

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct NetworkMeasure
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte playerID;

        [MarshalAs(UnmanagedType.U8)]
        public UInt64 measure;

        [MarshalAs(UnmanagedType.U2)]
        public UInt16 measureCount;

        [MarshalAs(UnmanagedType.U1)]
        public byte numPulses;

        /// <summary>
        /// All 15 slots are marshaled inline, whatever numPulses holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=15)]
        public NetworkPulse[] pulses;
    };

    // The following four callbacks are the ones that can be passed
    // to RegisterOnReceiveXXX() methods.

    public delegate void OnReceivePulses( IntPtr pPulses, UInt32 count );

    /// <summary>
    /// Pulses come in one flat buffer apart from the measures, not nested inside each measure
    /// record.
    /// </summary>
    public delegate void OnReceiveMeasures( IntPtr pMeasures, UInt32 numMeasures, IntPtr pPulses, UInt32 numPulses );

    public delegate void OnReceiveGroupBroadcasts(IntPtr pGroupBroadcasts, UInt32 count);

    public delegate void OnReceiveMemberBroadcasts(IntPtr pMemberBroadcasts, UInt32 iNumBroadcasts, IntPtr pIDs, UInt32 iNumIDs);

    public static class Networking
    {
        [DllImport("CaxixiComm.dll")]
        public static extern bool Initialize(UInt16 port, string szIpAddress, ConnectionType connexion, bool enableLogging);

        [DllImport("CaxixiComm.dll")]
        public static extern int OpenSession(byte version, string szGroup, string szPlayer, UInt16 beatPerMinute, byte timeSig);

        [DllImport("CaxixiComm.dll")]
        public static extern int CloseSession();

        [DllImport("CaxixiComm.dll")]
        public static extern int FirePulse( byte version, byte circleID, byte instrumentID, float iAmplitude, UInt16 iPeriod);

        /// <summary>
        /// The pulse array is passed as a pointer to its first element; i_chNumPulses tells the
        /// native side how many to read, so it must not exceed the array length.
        /// </summary>
        [DllImport("CaxixiComm.dll")]
        public static extern int FireMeasure(
            byte i_chVer, 
            byte i_chCircleID, 
            UInt64 i_uMeasure, 
            UInt16 i_uMeasureCount, 
            byte i_chNumPulses,
            NetworkPulse[] iBarePulses); 


        // sets up callbacks
        [DllImport("CaxixiComm.dll")]
        public static extern int RegisterOnReceivePulses( OnReceivePulses i_handler );

        /// <summary>
        /// The native side keeps only a function pointer to each registered delegate, so the caller
        /// must hold a managed reference to it until it is unregistered, or the garbage collector
        /// can free it while native code still calls it.
        /// </summary>
        [DllImport("CaxixiComm.dll")]
        public static extern int RegisterOnReceiveMeasures( OnReceiveMeasures i_handler );

        [DllImport("CaxixiComm.dll")]
        public static extern int RegisterOnReceiveGroupBroadcasts(OnReceiveGroupBroadcasts i_handler);

        [DllImport("CaxixiComm.dll")]
        public static extern int RegisterOnReceiveMemberBroadcasts(OnReceiveMemberBroadcasts i_handler);

        // de-registers callbacks

        [DllImport("CaxixiComm.dll")]
        public static extern int UnRegisterOnReceivePulses();

        [DllImport("CaxixiComm.dll")]
        public static extern int UnRegisterOnReceiveMeasures();

        [DllImport("CaxixiComm.dll")]
        public static extern int UnRegisterOnReceiveGroupBroadcasts();

        [DllImport("CaxixiComm.dll")]
        public static extern int UnRegisterOnReceiveMemberBroadcasts();
    }
}
