/*
 * Declares the SDK's result codes, where unnumbered members follow their predecessor
 * (DeviceNotFound is 2, HapticsOutOfHandles is 0x10020001), and a plain major, minor and patch
 * version triple.
 */
using System;

namespace QuavilorMobileSdk.NET
{
    public enum SmiResultCode : int
    {
        Success = 0x00000000,
        Unknown = 0x00000001,
        DeviceNotFound,
        DeviceDisabled,
        PermissionDenied,
        InvalidParameter,
        CannotActivateServer,
        HapticsInvalidHandle = 0x10020000,
        HapticsOutOfHandles,
        HapticsInvalidKey,
        LedColorNotSupported = 0x10030000,
    }

    public struct SdkVersion
    {
        public UInt32 major;
        public UInt32 minor;
        public UInt32 patch;
    };
}
