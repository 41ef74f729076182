using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Veldanix.Arcolib
{
    /// <summary>
    /// A class to manage the camera capture. Use this class to try and read pixels from a camera.
    /// </summary>
    public class CameraCapture : Capture
    {
        #region functions
        /// <summary>
        /// Every entry point below takes the handle from CameraCaptureCreateReference as its first
        /// argument, except the camera and capture format list calls, which need no instance.
        /// </summary>
        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr CameraCaptureCreateReference();

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureDisposeReference(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureOpen(System.IntPtr ptr, UInt32 deviceIndex, UInt32 width, UInt32 height);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureClose(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureGrab(System.IntPtr ptr, ref UInt32 width, ref UInt32 height, ref UInt32 bytesPerPixel);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsOpened(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureReadFrame(System.IntPtr ptr, IntPtr pixels, ref UInt32 bytesCount, ref UInt32 width, ref UInt32 height, ref UInt32 bytesPerPixel, ref UInt64 timestamp);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureReadFrameToTexture2D(System.IntPtr ptr, IntPtr pixels);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetPixelsFormat(System.IntPtr ptr, PixelsFormat format);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern PixelsFormat CameraCaptureGetPixelsFormat(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetZoom(System.IntPtr ptr, Single value);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern Single CameraCaptureGetZoom(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetHorizontalFlip(System.IntPtr ptr, bool value);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureHorizontalFlip(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsZoomSupported(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern Single CameraCaptureMinZoom(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern Single CameraCaptureMaxZoom(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetTorchMode(System.IntPtr ptr, TorchMode torchMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsTorchModeSupported(System.IntPtr ptr, TorchMode torchMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern TorchMode CameraCaptureGetTorchMode(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetTorchLevel(System.IntPtr ptr, Single torchLevel);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsTorchLevelSupported(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsTorchAvailable(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern int CameraCaptureRotation(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsFocusModeSupported(System.IntPtr ptr, FocusMode focusMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetFocusMode(System.IntPtr ptr, FocusMode focusMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern FocusMode CameraCaptureGetFocusMode(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsFocusPointOfInterestSupported(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureFocusPointOfInterest(System.IntPtr ptr, ref Vector2 point);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsAdjustingFocus(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsWhiteBalanceModeSupported(System.IntPtr ptr, WhiteBalanceMode whiteBalanceMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetWhiteBalanceMode(System.IntPtr ptr, WhiteBalanceMode whiteBalanceMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern WhiteBalanceMode CameraCaptureGetWhiteBalanceMode(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool CameraCaptureIsExposureModeSupported(System.IntPtr ptr, ExposureMode exposureMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureSetExposureMode(System.IntPtr ptr, ExposureMode exposureMode);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern ExposureMode CameraCaptureGetExposureMode(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern int CameraCaptureCamerasCount();

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr CameraCaptureAvailableCameras(ref int size);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureGetCameraInfoAt(System.IntPtr list, ref CameraInfo item, int index);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureDisposeCameraInfoArray(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr CameraCaptureFindSupportedFormats(UInt32 deviceIndex, ref int size);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureGetCaptureFormatAt(System.IntPtr list, ref CaptureFormat item, int index);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void CameraCaptureDisposeCaptureFormatArray(System.IntPtr ptr);
        #endregion
        /// <summary>
        /// CameraCapture constructor.
        /// </summary>
        public CameraCapture()
        {
            // On Android the Java helper receives the activity and the application context here,
            // before the native reference is created at the end of the constructor. Other
            // platforms go straight to that step.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");

                AndroidJavaClass helper = new AndroidJavaClass("arcolib.CameraCapture");
                helper.CallStatic("setContext", context);
                helper.CallStatic("setCurrentActivity", currentActivity);
            }

            // Replaces the zero handle that the Capture base constructor set, since that
            // constructor runs first.
            _nativePtr = CameraCaptureCreateReference();
        }

        /// <summary>
        /// CameraCapture destructor. Releases all native resources.
        /// </summary>
        ~CameraCapture()
        {
            // Runs on the finalizer thread when the object is collected. The native handle is
            // released without a zero check, while the pixel buffer is freed only if a frame was
            // ever allocated.
            CameraCaptureDisposeReference(_nativePtr);
            if (_framePixelsPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_framePixelsPtr);
            }
        }

        /// <summary>
        /// Tries to open the camera with the specified width and height.
        /// </summary>
        /// <param name="deviceIndex">An index of the camera to open.</param>
        /// <param name="width">Preferred width.</param>
        /// <param name="height">Preferred height.</param>
        /// <returns>True if success.</returns>
        public bool Open(System.UInt32 deviceIndex, System.UInt32 width, System.UInt32 height)
        {
            bool success = true;
            try
            {
                // Any exception from the native call, such as a missing arco library or entry
                // point, is reported as false instead of being thrown.
                success = CameraCaptureOpen(_nativePtr, deviceIndex, width, height);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Tries to open the camera with the specified capture format.
        /// </summary>
        /// <param name="deviceIndex">An index of the camera to open.</param>
        /// <param name="format">The preferred capture format.</param>
        /// <returns>True if success.</returns>
        public bool Open(UInt32 deviceIndex, CaptureFormat format)
        {
            // Only the width and height of the format are passed on.
            return Open(deviceIndex, format.width, format.height);
        }

        /// <summary>
        /// Closes the camera.
        /// </summary>
        public void Close()
        {
            try
            {
                CameraCaptureClose(_nativePtr);
            }
            catch
            {
                // The original exception is replaced here, so its details are lost.
                throw new InvalidOperationException("Cannot close this camera.");
            }
        }

        /// <summary>
        /// True if the camera is opened for frame capture.
        /// </summary>
        public bool isOpened
        {
            get { return CameraCaptureIsOpened(_nativePtr); }
        }

        /// <summary>
        /// Try to read a frame from the camera.
        /// </summary>
        /// <param name="pixels">Frame pixels to read to.</param>
        /// <param name="bytesCount">Frame pixels count.</param>
        /// <param name="width">Frame width.</param>
        /// <param name="height">Frame height.</param>
        /// <param name="bpp">Frame bytes per pixel rate. Tells about the format.</param>
        /// <param name="timestamp">The time in which the frame was grabbed.</param>
        /// <returns>True if succeded.</returns>
        public bool ReadFrame(out byte[] pixels, out UInt32 bytesCount, out System.UInt32 width, out System.UInt32 height, out UInt32 bpp, out ulong timestamp)
        {
            // Outputs are cleared first, so a failed grab leaves zeros and a null array.
            timestamp = 0;
            width = height = bytesCount = bpp = 0;
            pixels = null;
            // Grab reports the frame size before any pixels are read, so the buffer can be sized
            // to match. For example, 640 x 480 at 3 bytes per pixel needs 921,600 bytes. The
            // product is unsigned 32-bit and is later cast to int, so a frame must stay under 2^31
            // bytes.
            if (CameraCaptureGrab(_nativePtr, ref width, ref height, ref bpp))
            {
                //When needed
                AllocateFramePixelsWhenNeeded(width * height * bpp);
                //Have the data read to the allocated memory
                CameraCaptureReadFrame(_nativePtr, _framePixelsPtr, ref bytesCount, ref width, ref height, ref bpp, ref timestamp);
                //Copy this memory to the dedicated array _framePixels
                Marshal.Copy(_framePixelsPtr, _framePixels, 0, _allocatedBytesCount);
                //Setup _framePixels as a result
                pixels = _framePixels;
                // The returned array is the capture's own buffer. The next read of the same size
                // overwrites it, so callers that keep a frame must copy it.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to read a frame from the camera.
        /// </summary>
        /// <param name="frame">A frame image to be updated.</param>
        /// <returns>True if succeded.</returns>
        public bool ReadFrame(ref ImageFrame frame)
        {
            // Unlike the out overload, the frame fields are not cleared first. On false,
            // frame.data keeps whatever it held before.
            if (CameraCaptureGrab(_nativePtr, ref frame.width, ref frame.height, ref frame.bpp))
            {
                //When needed
                AllocateFramePixelsWhenNeeded(frame.width * frame.height * frame.bpp);
                //Have the data read to the allocated memory
                CameraCaptureReadFrame(_nativePtr, _framePixelsPtr, ref frame.bytesCount, ref frame.width, ref frame.height, ref frame.bpp, ref frame.timestamp);
                //Copy this memory to the dedicated array _framePixels
                Marshal.Copy(_framePixelsPtr, _framePixels, 0, _allocatedBytesCount);
                // frame.data shares the internal buffer, which the next read of the same size
                // overwrites.
                frame.data = _framePixels;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Try to read a frame from the camera.
        /// </summary>
        /// <param name="frame">A texture for the frame.</param>
        /// <returns>True if succeded.</returns>
        public bool ReadFrame(Texture2D frame)
        {
            // Only the size from Grab is used here. The pixels go straight from the unmanaged
            // buffer into the texture, with no managed copy.
            UInt32 width = 0, height = 0, bpp = 0;
            if (CameraCaptureGrab(_nativePtr, ref width, ref height, ref bpp))
            {
                AllocateFramePixelsWhenNeeded(width * height * bpp);
                CameraCaptureReadFrameToTexture2D(_nativePtr, _framePixelsPtr);
                // Resize keeps the texture's current format, so that format must use bpp bytes per
                // pixel. LoadRawTextureData throws when given less data than the texture needs.
                if (frame.width != width || frame.height != height)
                {
                    frame.Resize((int)width, (int)height);
                }
                frame.LoadRawTextureData(_framePixelsPtr, _allocatedBytesCount);
                // Uploads to the GPU without regenerating mipmaps.
                frame.Apply(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The frame pixels format.
        /// On Windows you'd better to use BGR_* format.
        /// </summary>
        public PixelsFormat pixelsFormat
        {
            get { return CameraCaptureGetPixelsFormat(_nativePtr); }
            set { CameraCaptureSetPixelsFormat(_nativePtr, value); }
        }

        /// <summary>
        /// Current camera zoom.
        /// </summary>
        public Single zoom
        {
            get { return CameraCaptureGetZoom(_nativePtr); }
            set { CameraCaptureSetZoom(_nativePtr, value); }
        }

        /// <summary>
        /// Returns true if this camera supports zooming.
        /// </summary>
        public bool isZoomSupported
        {
            get { return CameraCaptureIsZoomSupported(_nativePtr); }
        }

        /// <summary>
        /// The minimal zoom for this camera.
        /// </summary>
        public Single minZoom
        {
            get { return CameraCaptureMinZoom(_nativePtr); }
        }

        /// <summary>
        /// The maximum zoom for this camera.
        /// </summary>
        public Single maxZoom
        {
            get { return CameraCaptureMaxZoom(_nativePtr); }
        }

        /// <summary>
        /// Sets the torch intensity level between 0 (off) to 1 (max).
        /// </summary>
        public Single torchLevel
        {
            // Write-only, because no native getter is bound for the torch level.
            set { CameraCaptureSetTorchLevel(_nativePtr, value); }
        }

        /// <summary>
        /// Sets or gets the torch mode.
        /// </summary>
        public TorchMode torchMode
        {
            get { return CameraCaptureGetTorchMode(_nativePtr); }
            set { CameraCaptureSetTorchMode(_nativePtr, value); }
        }

        /// <summary>
        /// True if a torch is available.
        /// </summary>
        public bool isTorchAvailable
        {
            get { return CameraCaptureIsTorchAvailable(_nativePtr); }
        }

        public bool isTorchLevelSupported
        {
            get { return CameraCaptureIsTorchLevelSupported(_nativePtr); }
        }

        public bool IsTorchModeSupported(TorchMode torchMode)
        {
            return CameraCaptureIsTorchModeSupported(_nativePtr, torchMode);
        }

        public int rotation
        {
            get { return CameraCaptureRotation(_nativePtr); }
        }

        public bool IsFocusModeSupported(FocusMode focusMode)
        {
            return CameraCaptureIsFocusModeSupported(_nativePtr, focusMode);
        }

        /// <summary>
        /// Gets or sets current camera focus mode.
        /// </summary>
        public FocusMode focusMode
        {
            get { return CameraCaptureGetFocusMode(_nativePtr); }
            set { CameraCaptureSetFocusMode(_nativePtr, value); }
        }

        /// <summary>
        /// Gets if the focus point of interest is supported by this camera.
        /// </summary>
        public bool isFocusPointOfInterestSupported
        {
            get { return CameraCaptureIsFocusPointOfInterestSupported(_nativePtr); }
        }

        /// <summary>
        /// Focuses on a point of interest.
        /// </summary>
        /// <param name="point">The point of interest coordinates. Relative to the center. [-1, -1] is the left bottom corner, [1, 1] is the right top.</param>
        /// <returns>true if success.</returns>
        public bool FocusPointOfInterest(Vector2 point)
        {
            // point is a local copy of the argument, so anything the native side writes through
            // the reference never reaches the caller.
            return CameraCaptureFocusPointOfInterest(_nativePtr, ref point);
        }

        /// <summary>
        /// Gets if the camera is adjusting its parameters.
        /// </summary>
        public bool isAdjustingFocus
        {
            get { return CameraCaptureIsAdjustingFocus(_nativePtr); }
        }

        public bool IsWhiteBalanceModeSupported(WhiteBalanceMode whiteBalanceMode)
        {
            return CameraCaptureIsWhiteBalanceModeSupported(_nativePtr, whiteBalanceMode);
        }

        /// <summary>
        /// Gets or sets current camera white balance mode.
        /// </summary>
        public WhiteBalanceMode whiteBalanceMode
        {
            get { return CameraCaptureGetWhiteBalanceMode(_nativePtr); }
            set { CameraCaptureSetWhiteBalanceMode(_nativePtr, value); }
        }

        public bool IsExposureModeSupported(ExposureMode exposureMode)
        {
            return CameraCaptureIsExposureModeSupported(_nativePtr, exposureMode);
        }

        /// <summary>
        /// Gets or sets current camera exposure mode.
        /// </summary>
        public ExposureMode exposureMode
        {
            get { return CameraCaptureGetExposureMode(_nativePtr); }
            set { CameraCaptureSetExposureMode(_nativePtr, value); }
        }

        /// <summary>
        /// Gets or sets if horizontal flip of captured images is supported.
        /// Note that flipping is not provided to textures being fed (ReadFrame(Texture2D frame))
        /// as this functionality comes from Unity itself.
        /// </summary>
        public bool horizontalFlip
        {
            get { return CameraCaptureHorizontalFlip(_nativePtr); }
            set { CameraCaptureSetHorizontalFlip(_nativePtr, value); }
        }

        /// <summary>
        /// Gets camera devices count.
        /// </summary>
        public static int camerasCount
        {
            // Static, so it can be queried before any camera is opened.
            get { return CameraCaptureCamerasCount(); }
        }

        /// <summary>
        /// Gets an array of available camera devices.
        /// </summary>
        public static CameraInfo[] availableCameras
        {
            get
            {
                int size = 0;
                // The list belongs to the native side. Each entry is copied by index and then the
                // list is released. A size of zero gives an empty array.
                IntPtr list = CameraCaptureAvailableCameras(ref size);
                CameraInfo[] result = new CameraInfo[size];
                for (int i = 0; i < size; ++i)
                {
                    CameraCaptureGetCameraInfoAt(list, ref result[i], i);
                }
                CameraCaptureDisposeCameraInfoArray(list);
                return result;
            }
        }

        public static CaptureFormat[] FindSupportedFormats(System.UInt32 deviceIndex)
        {
            int size = 0;
            // Same pattern as availableCameras: each format is copied, then the native list is
            // released. No instance or open camera is needed.
            IntPtr list = CameraCaptureFindSupportedFormats(deviceIndex, ref size);
            CaptureFormat[] result = new CaptureFormat[size];
            for (int i = 0; i < size; ++i)
            {
                CameraCaptureGetCaptureFormatAt(list, ref result[i], i);
            }
            CameraCaptureDisposeCaptureFormatArray(list);
            return result;
        }

    }
}
