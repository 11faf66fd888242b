/*
 * Declares P/Invoke bindings to the native SDK library, for reading the SDK version and for
 * reading or subscribing to accelerometer vectors.
 */
using System;
using System.Runtime.InteropServices;

namespace QuavilorMobileSdk.NET
{
    public class Shared
    {
        public const string QuavilorMobileSDKDllName = "QuavilorMobileSDK_1.dll";

        [DllImport(QuavilorMobileSDKDllName, EntryPoint = "SmiGetSdkVersion")]
        private static extern IntPtr SmiGetSdkVersion(ref SdkVersion version);

        public static string GetVersion(ref SdkVersion version)
        {
            IntPtr strPtr = SmiGetSdkVersion(ref version);
            // The native call fills version and returns a pointer to a UTF-16 string, which
            // PtrToStringUni copies into a managed string.
            return Marshal.PtrToStringUni(strPtr);
        }
    }

    public class Accelerometer
    {
        public struct Capabilities
        {
            public uint callbackPeriod;
        }
        
        public struct Vector
        {
            public float x, y, z;
        }
        
        public delegate void EventHandler(Vector v);

        [DllImport(Shared.QuavilorMobileSDKDllName, EntryPoint = "SmiAccelerometerGetVector")]
        public static extern SmiResultCode GetVector(ref Vector accel);

        [DllImport(Shared.QuavilorMobileSDKDllName, EntryPoint = "SmiAccelerometerGetCapabilities")]
        public static extern SmiResultCode GetCapabilities(ref Capabilities cap);

        /// <summary>
        /// The delegate handed to native code must stay referenced on the managed side until
        /// UnregisterHandler, or the garbage collector may reclaim it while native code still calls
        /// it.
        /// </summary>
        [DllImport(Shared.QuavilorMobileSDKDllName, EntryPoint = "SmiAccelerometerRegisterHandler")]
        public static extern SmiResultCode RegisterHandler(uint period, EventHandler handler);

        [DllImport(Shared.QuavilorMobileSDKDllName, EntryPoint = "SmiAccelerometerUnregisterHandler")]
        public static extern SmiResultCode UnregisterHandler();
    }
}
