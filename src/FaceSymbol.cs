/*
 * Holds one tracked face that native code fills: id, tracking state, center and transform. Clone
 * copies it through the native library into a new struct.
 */
using System.Runtime.InteropServices;
using UnityEngine;
namespace Veldanix.Arcolib
{
	/// <summary>
	/// Field order defines the marshaled layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FaceSymbol : ISymbol
	{
	
		// Imported methods
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FaceSymbolCopyTo( ref FaceSymbol src, ref FaceSymbol dst );
		
		// Public methods
		
		public FaceSymbol Clone()
		{
			FaceSymbol result = new FaceSymbol();
			FaceSymbolCopyTo( ref this, ref result );
			return result;
		}
		
		public uint id{ get{ return this._id; } }

		private uint _id;

		private TrackingState _trackingState;

		public Vector2 center;

		private Matrix4x4 _transformMatrix;

		public TrackingState trackingState{ get{ return this._trackingState; } }

		public Matrix4x4 transformMatrix{ get{ return this._transformMatrix; } }

	}
}
