/*
 * Wraps a native options object that stores the maximum symbols per frame and a motion tolerance.
 * The constructor creates it and the finalizer disposes it. Both properties read and write the
 * native object directly, with no managed copy. The pointer is internal, so other classes in the
 * assembly can pass it to native code.
 */
using System.Runtime.InteropServices;
namespace Veldanix.Arcolib
{
	public class TrackerOptions
	{

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern System.IntPtr TrackerOptionsCreateReference( int maxSymbolsPerFrame, int motionTolerance );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern void TrackerOptionsDisposeReference( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern void TrackerOptionsSetMaxSymbolsPerFrame( System.IntPtr ptr, int maxSymbolsPerFrame );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern int TrackerOptionsGetMaxSymbolsPerFrame( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern void TrackerOptionsSetMotionTolerance( System.IntPtr ptr, int motionTolerance );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		internal static extern int TrackerOptionsGetMotionTolerance( System.IntPtr ptr );

		internal System.IntPtr _nativeTrackerOptionsPtr = System.IntPtr.Zero;

		/// <summary>
		/// motionTolerance defaults to 200 here, while Default uses 300.
		/// </summary>
		public TrackerOptions( int maxSymbolsPerFrame, int motionTolerance = 200 )
		{
			_nativeTrackerOptionsPtr = TrackerOptionsCreateReference( maxSymbolsPerFrame, motionTolerance );
		}

		~TrackerOptions()
		{
			// A native failure during finalization is rethrown as a plain Exception.
			try{ TrackerOptionsDisposeReference( _nativeTrackerOptionsPtr );  }
			catch{ throw new System.Exception("TrackerOptions destructor has failed."); }
		}

		/// <summary>
		/// Each access builds a new native-backed instance with one symbol per frame and a
		/// tolerance of 300, so changing one Default result does not affect another.
		/// </summary>
		public static TrackerOptions Default{ get{ return new TrackerOptions( 1, 300 ); } }

		// Public methods
		public int maxSymbolsPerFrame{ get{ return TrackerOptionsGetMaxSymbolsPerFrame( _nativeTrackerOptionsPtr ); } set {  TrackerOptionsSetMaxSymbolsPerFrame( _nativeTrackerOptionsPtr, value ); } }

		public int motionTolerance{ get{ return TrackerOptionsGetMotionTolerance( _nativeTrackerOptionsPtr ); } set {  TrackerOptionsSetMotionTolerance( _nativeTrackerOptionsPtr, value ); } }

	}
}
