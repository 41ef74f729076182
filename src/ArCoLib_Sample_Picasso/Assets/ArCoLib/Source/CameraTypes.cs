using System;
using System.Runtime.InteropServices;

namespace Veldanix.Arcolib
{
    /// <summary>
    /// Channel order and bytes per pixel of the camera frames.
    /// </summary>
    public enum PixelsFormat
    {
        RGB_24,
        RGBA_32,
        BGR_24,
        BGRA_32
    }

    public enum TorchMode
    {
        Off,
        On,
        Auto
    }

    public enum FocusMode
    {
        Locked,
        AutoFocus,
        ContinuousAutoFocus
    }

    public enum WhiteBalanceMode
    {
        Locked,
        AutoWhiteBalance,
        ContinuousAutoWhiteBalance
    }

    public enum ExposureMode
    {
        Locked,
        AutoExpose,
        ContinuousAutoExposure
    }

    /// <summary>
    /// A camera device, as the native side describes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CameraInfo
    {
        public UInt32 index;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string name;
    }

    /// <summary>
    /// A frame size that a camera can capture.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CaptureFormat
    {
        public UInt32 width;
        public UInt32 height;
    }

    /// <summary>
    /// A frame read from a camera.
    /// </summary>
    public struct ImageFrame
    {
        public UInt32 width;
        public UInt32 height;
        public UInt32 bpp;
        public UInt32 bytesCount;
        public UInt64 timestamp;
        public byte[] data;
    }
}
