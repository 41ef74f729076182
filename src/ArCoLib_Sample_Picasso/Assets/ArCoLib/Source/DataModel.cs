using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Veldanix.Arcolib
{
    /// <summary>
    /// Arco data model is anything that can be marked (recognized, traced, detected, etc...) in real world.
    /// </summary>
    public abstract class DataModel
    {
        /// <summary>
        /// Zero until a subclass constructor stores its native handle. The subclass finalizer
        /// releases it.
        /// </summary>
        internal IntPtr _nativeDataModelPtr;
        /// <summary>
        /// DataModel constructor.
        /// </summary>
        public DataModel()
        {
            // Runs before the subclass constructor, which then overwrites the handle.
            _nativeDataModelPtr = IntPtr.Zero;
        }


        /// <summary>
        /// A user data tag
        /// </summary>
        public System.UInt32 tag { get; set; }
    }

    /// <summary>
    /// FaceModel abstracts a face in terms of the Architecture Library.
    /// </summary>
    public class FaceModel : DataModel
    {
        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr FaceModelCreateReference();

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void FaceModelDisposeReference(System.IntPtr ptr);

        /// <summary>
        /// The filename is marshaled with the default ANSI character set.
        /// </summary>
        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool FaceModelLoad(System.IntPtr ptr, string filename);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool FaceModelRead(System.IntPtr ptr, byte[] data);

        /// <summary>
        /// FaceModel constructor.
        /// </summary>
        public FaceModel()
        {
            _nativeDataModelPtr = FaceModelCreateReference();
        }

        /// <summary>
        /// FaceModel destructor.
        /// </summary>
        ~FaceModel()
        {
            // The handle lives until garbage collection releases it here on the finalizer thread.
            FaceModelDisposeReference(_nativeDataModelPtr);
        }

        /// <summary>
        /// Reads a face model from the asset in TextAsset format.
        /// </summary>
        /// <param name="data">Data for the face model stored in the TextAsset.</param>
        public bool Read(TextAsset data)
        {
            // A null asset returns false without calling the native reader.
            bool success = false;
            try
            {
                if (data != null)
                {
                    success = FaceModelRead(_nativeDataModelPtr, data.bytes);
                }
            }
            catch
            {
                // Any native exception surfaces as ArgumentException. A plain false means the
                // native reader itself returned false.
                throw new ArgumentException("Native FaceModel.read unhandled exception.");
            }
            return success;
        }


        /// <summary>
        /// Reads a face model from the file.
        /// </summary>
        /// <param name="filename">The filename with the model.</param>
        public bool Load(string filename)
        {
            bool success = false;
            try
            {
                // File.Exists also returns false for null, empty or inaccessible paths, so those
                // return false instead of throwing.
                if (System.IO.File.Exists(filename))
                {
                    success = FaceModelLoad(_nativeDataModelPtr, filename);
                }
            }
            catch
            {
                throw new InvalidOperationException("Native FaceModel.Load has failed.");
            }
            return success;
        }
    }

    /// <summary>
    /// BarcodeModel abstracts a barcode in terms of the Architecture Library.
    /// </summary>
    public class BarcodeModel : DataModel
    {
        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr BarcodeModelCreateReference();

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void BarcodeModelCreate(System.IntPtr ptr, UInt32 id, int size, bool withColors);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void BarcodeModelCreate2(System.IntPtr ptr, string data, int size);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern bool BarcodeModelSave(System.IntPtr ptr, string filename);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern void BarcodeModelDisposeReference(System.IntPtr ptr);

        [DllImport("arco", CallingConvention = CallingConvention.Cdecl)]
        static extern System.IntPtr BarcodeModelGetRawImage(System.IntPtr ptr, ref int width, ref int height, ref int dataSize);

        /// <summary>
        /// BarcodeModel constructor.
        /// </summary>
        public BarcodeModel()
        {
            _nativeDataModelPtr = BarcodeModelCreateReference();
        }

        /// <summary>
        /// BarcodeModel destructor.
        /// </summary>
        ~BarcodeModel()
        {
            BarcodeModelDisposeReference(_nativeDataModelPtr);
        }

        /// <summary>
        /// Saves this barcode to the specified location. Extension must be .png.
        /// </summary>
        /// <param name="filename">File name to write to.</param>
        /// <returns>True if success.</returns>
        public bool Save(string filename)
        {
            // Per the summary the name must end in .png. Nothing here checks it.
            return BarcodeModelSave(_nativeDataModelPtr, filename);
        }

        /// <summary>
        /// Creates this with the specified id.
        /// </summary>
        /// <param name="id">Id to set.</param>
        /// <param name="size">The size of this barcode. Both width and height will be equal.</param>
        /// <param name="withColors">True if this barcode should be created in color mode, otherwise it will be in monochrome mode.</param>
        public void Create(System.UInt32 id, System.Int32 size, bool withColors)
        {
            BarcodeModelCreate(_nativeDataModelPtr, id, size, withColors);
        }

        /// <summary>
        /// Creates this with the specified string.
        /// </summary>
        /// <param name="data">Data to write.</param>
        /// <param name="size">The size of this barcode. Both width and height will be equal.</param>
        public void Create(string data, System.Int32 size)
        {
            BarcodeModelCreate2(_nativeDataModelPtr, data, size);
        }

        /// <summary>
        /// Gets a texture with this barcode image.
        /// </summary>
        public Texture2D GetImage()
        {
            int width = 0, height = 0, bytes = 0;
            // The pixel buffer stays with the native model. LoadRawTextureData copies it into the
            // texture, so nothing is freed here.
            IntPtr handle = BarcodeModelGetRawImage(_nativeDataModelPtr, ref width, ref height, ref bytes);

            // Assumes 3 bytes per pixel, so bytes must be at least width * height * 3. For
            // example, 256 x 256 needs 196,608 bytes.
            Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.LoadRawTextureData(handle, bytes);
            texture.Apply(false);
            // Each call creates a new Texture2D, which the caller owns and should destroy when
            // done.
            return texture;
        }
    }
}
