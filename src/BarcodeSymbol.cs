/*
 * Holds one barcode detection that native code fills: id, tracking state, center, four corners,
 * transform and the decoded text. Clone has the native library copy it into a fresh struct.
 */
using System.Runtime.InteropServices;
using UnityEngine;
namespace Veldanix.Arcolib
{
	/// <summary>
	/// Field order sets the marshaled layout, so inserting or reordering fields changes what the
	/// native side reads and writes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct BarcodeSymbol : ISymbol
	{

		// Imported methods
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void BarcodeSymbolCopyTo( ref BarcodeSymbol src, ref BarcodeSymbol dst );
		
		// Public methods
		
		public BarcodeSymbol Clone()
		{
			BarcodeSymbol result = new BarcodeSymbol();
			BarcodeSymbolCopyTo( ref this, ref result );
			return result;
		}
		
		public uint id{ get{ return this._id; } }

		private uint _id;

		private TrackingState _trackingState;

		public Vector2 center;

		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 4, ArraySubType = UnmanagedType.Struct )]
		public Vector2[] corners;

		private Matrix4x4 _transformMatrix;

		/// <summary>
		/// data is marshaled as a fixed inline string of up to 1024 characters.
		/// </summary>
		[MarshalAs( UnmanagedType.ByValTStr, SizeConst = 1024 )]
		public string data;

		public TrackingState trackingState{ get{ return this._trackingState; } }

		public Matrix4x4 transformMatrix{ get{ return this._transformMatrix; } }

	}
}
