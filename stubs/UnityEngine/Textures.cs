// Stand-in for Unity (the host): textures hold their raw pixels in memory; there is no GPU to upload to.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>Unity's values; for these formats the value is also the bytes per pixel.</summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public float mipMapBias { get; set; }
    }

    public class Texture2D : Texture
    {
        byte[] data;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public TextureFormat format { get; }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            data = new byte[width * height * (int)format];
            return true;
        }

        public void LoadRawTextureData(IntPtr data, int size)
        {
            this.data = new byte[size];
            Marshal.Copy(data, this.data, 0, size);
        }

        public void LoadRawTextureData(byte[] data) { this.data = (byte[])data.Clone(); }

        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }

        public void Apply(bool updateMipmaps) { }
    }

    public class WebCamTexture : Texture
    {
        Color32[] pixels;

        public WebCamTexture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>Host side: the camera device delivers a frame.</summary>
        public void Feed(Color32[] frame) { frame.CopyTo(pixels, 0); }

        public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

        public Color32[] GetPixels32(Color32[] colors)
        {
            pixels.CopyTo(colors, 0);
            return colors;
        }
    }
}
