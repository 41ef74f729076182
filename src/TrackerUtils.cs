/*
 * Computes a string's hash in the native library and returns it as a uint.
 */
using System.Runtime.InteropServices;
namespace Veldanix.Arcolib
{
	public static class TrackerUtils
	{
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern uint TrackerUtilsGetHashCode( string data );
		
		public static uint GetHashCode( string data )
		{ return TrackerUtilsGetHashCode( data ); }
		
	}
}
