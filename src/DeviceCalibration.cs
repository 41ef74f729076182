/*
 * Wraps a native camera calibration object held by pointer. The constructor creates it from an
 * image size and optional aperture dimensions, and Calibrate reconfigures that same object. The
 * field of view, focal length and aspect ratio properties query it on every read, and the
 * finalizer releases it. The pointer field is internal, so other classes in the assembly can pass
 * the object to native calls.
 */
using System.Runtime.InteropServices;
namespace Veldanix.Arcolib
{
	public class DeviceCalibration
	{

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern System.IntPtr DeviceCalibrationCreateReference( int width, int height, float apertureWidth, float apertureHeight );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void DeviceCalibrationDisposeReference( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void DeviceCalibrationCalibrate( System.IntPtr ptr, int width, int height, float apertureWidth, float apertureHeight );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern float DeviceCalibrationGetHorizontalFieldOfView( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern float DeviceCalibrationGetVerticalFieldOfView( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern float DeviceCalibrationGetFocalLength( System.IntPtr ptr );

		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern float DeviceCalibrationGetAspectRatio( System.IntPtr ptr );

		internal System.IntPtr _nativeDeviceCalibrationPtr = System.IntPtr.Zero;

		/// <summary>
		/// The aperture sizes default to 0 when omitted; the native object is created here and
		/// lives until finalization.
		/// </summary>
		public DeviceCalibration( int width, int height, float apertureWidth = 0.0f, float apertureHeight = 0.0f )
		{
			_nativeDeviceCalibrationPtr = DeviceCalibrationCreateReference( width, height, apertureWidth, apertureHeight );
		}

		~DeviceCalibration()
		{
			DeviceCalibrationDisposeReference( _nativeDeviceCalibrationPtr );
		}

		public void Calibrate( int width, int height, float apertureWidth, float apertureHeight )
		{
			// Updates the existing native object instead of creating a new one, so later property
			// reads query this same object.
			DeviceCalibrationCalibrate( _nativeDeviceCalibrationPtr, width, height, apertureWidth, apertureHeight );
		}

		// Properties
		public float horizontalFieldOfView { get{ return DeviceCalibrationGetHorizontalFieldOfView( _nativeDeviceCalibrationPtr ); } }

		/// <summary>
		/// Like every property here, the value is not cached on the managed side; each read is a
		/// fresh native call on the same pointer.
		/// </summary>
		public float verticalFieldOfView { get{ return DeviceCalibrationGetVerticalFieldOfView( _nativeDeviceCalibrationPtr ); } }

		public float focalLength { get{ return DeviceCalibrationGetFocalLength( _nativeDeviceCalibrationPtr ); } }

		public float aspectRatio { get{ return DeviceCalibrationGetAspectRatio( _nativeDeviceCalibrationPtr ); } }

	}
}
