/*
 * Applies a pose matrix to a Unity Transform, converting the orientation to a quaternion in native
 * code and taking the position from the fourth column.
 */
using System.Runtime.InteropServices;
using UnityEngine;
namespace Veldanix.Arcolib
{
	public static class Matrix4x4Extensions
	{
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void MatrixOrientationToQuaternion( ref Matrix4x4 src, ref Quaternion dst );
		
		// Additional methods for Matrix4x4
		
		public static void CopyTo( this Matrix4x4 m, Transform transform, bool applyOrientation = true )
		{
			if( applyOrientation )
			{
				Quaternion rotation = Quaternion.identity;
				MatrixOrientationToQuaternion( ref m, ref rotation );
				transform.rotation = rotation;
			}
			// Column 3 holds the translation; the Vector4 drops w when it becomes the Vector3
			// position.
			transform.position = m.GetColumn(3);
		}			
		
	}
}
