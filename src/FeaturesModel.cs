/*
 * Wraps a native feature model through the pointer inherited from DataModel; construction creates
 * the model and the finalizer releases it. The model is built from an image file or from an RGBA32
 * or RGB24 texture with an optional region of interest. It can be saved, loaded from a file, read
 * from a TextAsset's bytes, enabled or disabled, queried for quality, and drawn as key points onto
 * a texture. Each wrapper with a try block rethrows failures with a fixed message, and several
 * return false or skip the work when their input is missing.
 */
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine;

namespace Veldanix.Arcolib
{
	public class FeaturesModel : DataModel
	{
		
		// Imported methods
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern System.IntPtr FeaturesModelCreateReference();
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesModelDisposeReference( System.IntPtr ptr );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesModelCreate( System.IntPtr ptr, string image );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesModelCreate2(
			System.IntPtr ptr,
			byte[] imageData,
			int width, int height,
			int bpp, ref Rect roi );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesModelSetEnabled( System.IntPtr ptr, bool enabled );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern bool FeaturesModelGetEnabled( System.IntPtr ptr );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern bool FeaturesModelSave( System.IntPtr ptr, string filename );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern bool FeaturesModelLoad( System.IntPtr ptr, string filename );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern bool FeaturesModelRead( System.IntPtr ptr, byte[] data );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern float FeaturesModelGetQualityLevel( System.IntPtr ptr );
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesModelPlotKeyPoints( System.IntPtr ptr, byte[] data, int width, int height, int bytesPerPixel );
		
		// Constructors
		
		public FeaturesModel()
		{ _nativeDataModelPtr = FeaturesModelCreateReference(); }

		~FeaturesModel()
		{
			
			FeaturesModelDisposeReference( _nativeDataModelPtr );
			
		}
		
		// Public methods
		
		public float qualityLevel
		{
			get { return FeaturesModelGetQualityLevel( _nativeDataModelPtr ); }
		}
		
		public bool enabled
		{
			get { return FeaturesModelGetEnabled( _nativeDataModelPtr ); }
			set { FeaturesModelSetEnabled( _nativeDataModelPtr, value ); }
		}
		
		public bool Save( string filename )
		{
			bool result = false;
			// Any exception from the native call becomes an ArgumentException; otherwise the
			// native success flag is returned.
			try{ result = FeaturesModelSave( _nativeDataModelPtr, filename ); }
			catch { throw new System.ArgumentException("Native FeaturesModel.save unhandled exception."); }
			return result;
		}
		
		public bool Read( TextAsset data )
		{
			bool result = false;
			try
			{
				// A null asset returns false without touching the native model.
				if( data != null )
				{ result = FeaturesModelRead( _nativeDataModelPtr, data.bytes ); }
			}
			catch { throw new System.ArgumentException("Native FeaturesModel.read unhandled exception."); }
			return result;
		}
		
		public bool Load( string filename )
		{
			bool result = false;
			try
			{
				// A missing file returns false instead of throwing.
				if( File.Exists( filename ) )
				{ result = FeaturesModelLoad( _nativeDataModelPtr, filename ); }
			}
			catch{ throw new System.InvalidOperationException("FeaturesModel.Load has failed."); }
			return result;
		}
		
		public void Create( string imageFilePath )
		{
			try
			{
				// A missing image file skips the native call entirely and raises no error.
				if( File.Exists( imageFilePath ) )
				{ FeaturesModelCreate( _nativeDataModelPtr, imageFilePath ); }
			}
			catch{ throw new System.InvalidOperationException("FeaturesModel.Create has failed."); }			
		}
		
		public void Create( Texture2D image, Rect regionOfInterest = new Rect() )
		{
			try
			{
				// The format's enum value is passed as the bpp argument. Another format, a null
				// image or a native failure all end in the same InvalidOperationException about
				// supported formats, because this method's own catch also catches the explicit
				// throw below.
				if (image.format == TextureFormat.RGBA32 ||
				    image.format == TextureFormat.RGB24)
				{
					FeaturesModelCreate2( _nativeDataModelPtr, image.GetRawTextureData(), image.width, image.height, (int)image.format, ref regionOfInterest );
				}
				else{ throw new System.Exception(); }
			}
			catch{ throw new System.InvalidOperationException("Only TextureFormat.RGBA32 and TextureFormat.RGB24 formats are supported."); }
		}
		
		public void PlotKeyPoints( Texture2D image )
		{
			try
			{
				// Unity's bool conversion skips null or destroyed textures, and unsupported
				// formats are skipped without an error.
				if( image )
				{
					if( image.format == TextureFormat.RGBA32 ||
					    image.format == TextureFormat.RGB24 )
					{
						// The native call receives this managed copy of the pixels; loading it
						// back and calling Apply(false) pushes the result to the texture without
						// recomputing mipmaps.
						var texData = image.GetRawTextureData();
						FeaturesModelPlotKeyPoints( _nativeDataModelPtr, texData, image.width, image.height, (int)image.format );
						image.LoadRawTextureData( texData );
						image.Apply( false );
					}
				}
			}
			catch
			{ throw new System.InvalidOperationException("PlotKeyPoints has failed!"); }
		}

		
	}
}
