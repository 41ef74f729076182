using System;
using System.Runtime.InteropServices;

namespace Veldanix.Arcolib
{
    /// <summary>
    /// Base class for frame capture sources. Holds the native reference and the frame pixels buffers.
    /// </summary>
    public class Capture
    {
        /// <summary>
        /// Set by subclass constructors and zero until then.
        /// </summary>
        internal IntPtr _nativePtr;
        protected IntPtr _framePixelsPtr;
        protected byte[] _framePixels;
        protected int _allocatedBytesCount;

        /// <summary>
        /// Capture constructor.
        /// </summary>
        protected Capture()
        {
            _nativePtr = IntPtr.Zero;
            _framePixelsPtr = IntPtr.Zero;
            _allocatedBytesCount = 0;
            _framePixels = null;
        }

        /// <summary>
        /// Allocates the frame pixels buffers if they are missing or their size differs.
        /// </summary>
        /// <param name="bytesCount">Required bytes count.</param>
        protected void AllocateFramePixelsWhenNeeded(UInt32 bytesCount)
        {
            // Both buffers are replaced together, and only when the size changes. Frames of the
            // same size reuse them, and a Marshal.Copy of _allocatedBytesCount bytes always fits
            // the array.
            if (_framePixelsPtr == IntPtr.Zero || _allocatedBytesCount != bytesCount)
            {
                if (_framePixelsPtr != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_framePixelsPtr);
                }
                _allocatedBytesCount = (int)bytesCount;
                _framePixelsPtr = Marshal.AllocHGlobal(_allocatedBytesCount);
                _framePixels = new byte[_allocatedBytesCount];
            }
        }
    }
}
