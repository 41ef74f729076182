/*
 * Moves pixels between image files, Unity textures and native buffers, and runs native image
 * operations on them. LoadImage decodes a file into a native buffer, copies it into a new
 * Texture2D and frees the buffer. WebCamTextureToData pins the camera's Color32 pixels, flips them
 * in place and copies them into a caller's byte array. The flip helpers have two overloads that
 * bind the same native entry points, one for managed arrays and one for raw pointers. Failures
 * inside each public method come back as InvalidOperationException; only WebCamTextureToData's
 * null check throws something else.
 */
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;
namespace Veldanix.Arcolib
{
	public static class ImageUtils
	{
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern System.IntPtr LoadImageInBuffer(string filename, ref int width, ref int height, ref int bytesPerPixel, int flipMode );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void DisposeImageBuffer(System.IntPtr ptr);

		// Image flips
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipImageV(System.IntPtr ptr, int width, int height, int bytesPerPixel);
		
		/// <summary>
		/// The byte[] declarations reuse the pointer functions' native entry points through
		/// EntryPoint, so the marshaler hands over the array's data where native code expects a
		/// pointer.
		/// </summary>
		[DllImport( "arco", EntryPoint = "FlipImageV", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipPixelsBytesV( byte[] pixels, int width, int height, int bytesPerPixel );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipImageH(System.IntPtr ptr, int width, int height, int bytesPerPixel);
		
		[DllImport( "arco", EntryPoint = "FlipImageH", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipPixelsBytesH( byte[] pixels, int width, int height, int bytesPerPixel );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipImageVandH(System.IntPtr ptr, int width, int height, int bytesPerPixel);
		
		[DllImport( "arco", EntryPoint = "FlipImageVandH", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FlipPixelsBytesVH( byte[] pixels, int width, int height, int bytesPerPixel );
		
		[DllImport( "arco", EntryPoint = "PixelateImage", CallingConvention = CallingConvention.Cdecl )]
		private static extern void PixelateImageInternal( System.IntPtr data, int width, int height, int bytesPerPixel, int pixelationLevel );

		[DllImport( "arco", EntryPoint = "DetectFocusLevel", CallingConvention = CallingConvention.Cdecl )]
		private static extern float DetectFocusLevelInternal( System.IntPtr data, int width, int height, int bytesPerPixel );

		public static Texture2D LoadImage( string imageFile, ImageFlipMode flipMode = ImageFlipMode.None )
		{
			Texture2D resultTex = null; int width = 0; int height = 0; int bytesPerPixel = 0;
			// A missing file returns null instead of throwing.
			if( File.Exists( imageFile ) )
			{
				try
				{
					var imagePointer = LoadImageInBuffer( imageFile, ref width, ref height, ref bytesPerPixel, (int)flipMode );
					resultTex = new Texture2D( width, height, (TextureFormat)bytesPerPixel, false );
					// The byte count is width × height × bytesPerPixel, for example 256 × 256 × 3
					// = 196,608. LoadRawTextureData copies from the native buffer, which is why
					// the buffer can be disposed at the end.
					resultTex.LoadRawTextureData( imagePointer, width * height * bytesPerPixel );
					resultTex.mipMapBias = -0.3f;
					resultTex.Apply( false );
					DisposeImageBuffer( imagePointer );
				}
				catch { throw new System.InvalidOperationException("LoadImage has failed!"); }
			}
			return resultTex;
		}
		
		public static void WebCamTextureToData( WebCamTexture wcamTexture, byte[] data, ImageFlipMode mode, Color32[] colors = null )
		{
			if( wcamTexture != null && data != null )
			{
				GCHandle handle = new GCHandle();
				try
				{
					// Without a colors array, a new Color32 array is allocated on every call; a
					// supplied array is filled in place and can be reused across frames. Either
					// way the array is pinned so its address can go to native code.
					if( colors == null ){ handle = GCHandle.Alloc( wcamTexture.GetPixels32(), GCHandleType.Pinned ); }
					else{ wcamTexture.GetPixels32( colors ); handle = GCHandle.Alloc( colors, GCHandleType.Pinned ); }
					
					int width = wcamTexture.width;
					int height = wcamTexture.height;
					
					// Color32 is four bytes, hence the fixed 4 bytes per pixel; the flip works in
					// place on the pinned array before the copy.
					FlipImagePixels( handle.AddrOfPinnedObject(), width, height, 4, mode );
					
					// data must hold at least width × height × 4 bytes, for example 640 × 480 × 4
					// = 1,228,800.
					Marshal.Copy( handle.AddrOfPinnedObject(), data, 0, width * height * 4 );
				}
				catch{ throw new System.InvalidOperationException("WebCamTextureToData has failed!"); }
				finally{ if( handle != new GCHandle() ) { handle.Free(); }  }
			}
			else{ throw new System.ArgumentNullException("Arguments cant not be null!"); }
		}
		
		// Mirroring
		
		public static void FlipImagePixels( byte[] pixels, int width, int height, int bytesPerPixel, ImageFlipMode mode )
		{
			try
			{
				if( pixels != null )
				{
					// A mode with no case here, such as ImageFlipMode.None, leaves the pixels
					// untouched, and a null array is a no-op.
					switch( mode )
					{
					case ImageFlipMode.Vertical: FlipPixelsBytesV( pixels, width, height, bytesPerPixel ); break;
					case ImageFlipMode.Horizontal: FlipPixelsBytesH( pixels, width, height, bytesPerPixel ); break;
					case ImageFlipMode.Both: FlipPixelsBytesVH( pixels, width, height, bytesPerPixel );  break;
					}
				}
			}
			catch{ throw new System.InvalidOperationException("FlipImagePixels has failed!"); }
		}
		
		public static void FlipImagePixels( System.IntPtr pixels, int width, int height, int bytesPerPixel, ImageFlipMode mode )
		{
			try
			{
				// A zero pointer is ignored instead of being passed to native code.
				if( pixels != System.IntPtr.Zero )
				{
					switch( mode )
					{
					case ImageFlipMode.Vertical: FlipImageV( pixels, width, height, bytesPerPixel ); break;
					case ImageFlipMode.Horizontal: FlipImageH( pixels, width, height, bytesPerPixel ); break;
					case ImageFlipMode.Both: FlipImageVandH( pixels, width, height, bytesPerPixel );  break;
					}
				}
			}
			catch{ throw new System.InvalidOperationException("FlipImageBuffer has failed!"); }
		}
		
		public static void PixelateImage( System.IntPtr data, int width, int height, int bytesPerPixel, int pixelationLevel )
		{
			try{ PixelateImageInternal( data, width, height, bytesPerPixel, pixelationLevel ); }
			catch{ throw new System.InvalidOperationException("PixelateImage has failed!"); }
		}
		
		public static float DetectFocusLevel( System.IntPtr data, int width, int height, int bytesPerPixel )
		{
			float result = 0;
			try{ result = DetectFocusLevelInternal( data, width, height, bytesPerPixel ); }
			catch{ throw new System.InvalidOperationException("DetectFocusLevel has failed!"); }
			return result;
		}
		
	}
}
