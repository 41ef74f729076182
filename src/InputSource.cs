/*
 * Abstract base for frame sources. Subclasses open and close the source, grab frames, and report
 * the texture, size, rotation and mirroring. This class owns an unmanaged pixel buffer, exposed
 * through pixelsData and sized by AllocateDataPtrIfNeeded.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Veldanix.Arcolib
{
	public abstract class InputSource
	{
		internal System.IntPtr _nativeInputSourcePtr = System.IntPtr.Zero;
		protected int _allocatedBytesCount;
		protected System.IntPtr _dataPtr = System.IntPtr.Zero;
		
		public InputSource( )
		{
			_allocatedBytesCount = 0;
			_dataPtr = System.IntPtr.Zero;
		}

		// Queries
		
		public abstract void GrabFrame();
		
		public abstract Texture texture{ get; }

		public abstract int rotation{ get; }
		
		public abstract bool verticallyMirrored{ get; }

		public abstract bool isReady{ get; }

		public abstract int width{ get; }

		public abstract int height{ get; }

		public abstract int bytesPerPixel{ get; }
		
		public System.IntPtr pixelsData{ get{ return _dataPtr; } }
		
		// Member methods
		
		public abstract void Open();
		public abstract void Close();

		protected void AllocateDataPtrIfNeeded( int bytesCount )
		{
			// Reallocates only when there is no buffer or the size changes, freeing the old block
			// first. For example, 1280 × 720 × 4 = 3,686,400 bytes every frame keeps the same
			// block.
			if( _dataPtr == System.IntPtr.Zero || _allocatedBytesCount != bytesCount )
			{
				if( _dataPtr != System.IntPtr.Zero ){ Marshal.FreeHGlobal( _dataPtr ); }
				_dataPtr = Marshal.AllocHGlobal( bytesCount );
				_allocatedBytesCount = bytesCount;
			}
		}
		
	}
}
