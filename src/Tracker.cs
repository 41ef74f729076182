/*
 * Abstract tracker base that holds the native pointer, input source, calibration and options for
 * subclasses, and declares start, stop, reset and input members.
 */
using System;

namespace Veldanix.Arcolib
{
	public abstract class Tracker
	{

		internal IntPtr _nativeTrackerPtr;

		protected InputSource _inputSource;

		protected DeviceCalibration _calibration;

		protected TrackerOptions _options;

		// Base tracker class
		public Tracker()
		{ _nativeTrackerPtr = IntPtr.Zero; }

		/// <summary>
		/// Lets callers write if (tracker) as a null test.
		/// </summary>
		public static implicit operator bool( Tracker tracker ){ return tracker != null; }

		public abstract InputSource input { get; set; }

		public abstract bool Start();

		public abstract bool Stop();

		public abstract void Reset();

		public abstract bool isRunning { get; }

	}
}
