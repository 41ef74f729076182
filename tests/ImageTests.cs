/*
 * Unit tests of ImageUtils: loading a PNG with each flip mode, flipping raw pixel buffers in place
 * through a byte array or a pinned pointer, copying a webcam frame, pixelating in blocks, and
 * scoring focus. The expected results are small buffers small enough to check by hand. Pointer
 * overloads are fed arrays pinned with GCHandle, so the garbage collector cannot move them while
 * native-style code writes through the address.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using Veldanix.Arcolib;
using Xunit;

public class ImageTests
{
    // Pixel (x, y) of a raw picture, as bytes.
    static byte[] Pixel(byte[] data, int width, int bpp, int x, int y) { return data.AsSpan((y * width + x) * bpp, bpp).ToArray(); }

    [Fact]
    public void LoadImageAppliesEachFlipModeAndMissingFileGivesNull()
    {
        // shapes.png loads as 48 x 32 RGBA32. At pixel (30, 20) the alpha is 160, so partial
        // transparency is kept.
        Texture2D plain = ImageUtils.LoadImage("data/shapes.png");
        Assert.Equal((48, 32, TextureFormat.RGBA32), (plain.width, plain.height, plain.format));
        byte[] original = plain.GetRawTextureData();
        Assert.Equal(new byte[] { 240, 140, 20, 160 }, Pixel(original, 48, 4, 30, 20));
        byte[] vertical = ImageUtils.LoadImage("data/shapes.png", ImageFlipMode.Vertical).GetRawTextureData();
        byte[] horizontal = ImageUtils.LoadImage("data/shapes.png", ImageFlipMode.Horizontal).GetRawTextureData();
        byte[] both = ImageUtils.LoadImage("data/shapes.png", ImageFlipMode.Both).GetRawTextureData();
        // Vertical maps row y to 31 - y, Horizontal maps column x to 47 - x, and Both does both.
        // For example, (30, 20) moves to (30, 11), (17, 20) and (17, 11).
        for (int y = 0; y < 32; y++)
        {
            for (int x = 0; x < 48; x++)
            {
                Assert.Equal(Pixel(original, 48, 4, x, y), Pixel(vertical, 48, 4, x, 31 - y));
                Assert.Equal(Pixel(original, 48, 4, x, y), Pixel(horizontal, 48, 4, 47 - x, y));
                Assert.Equal(Pixel(original, 48, 4, x, y), Pixel(both, 48, 4, 47 - x, 31 - y));
            }
        }
        // A missing file gives null instead of an exception.
        Assert.Null(ImageUtils.LoadImage("data/missing.png"));
    }

    [Fact]
    public void FlipImagePixelsFlipsBytesAndPointers()
    {
        // 3 x 2 pixels, 1 byte each
        byte[] pixels = { 1, 2, 3, 4, 5, 6 };
        // Vertical swaps the rows [1,2,3] and [4,5,6]. Horizontal then reverses each row, giving
        // [6,5,4] and [3,2,1]. None changes nothing.
        ImageUtils.FlipImagePixels(pixels, 3, 2, 1, ImageFlipMode.Vertical);
        Assert.Equal(new byte[] { 4, 5, 6, 1, 2, 3 }, pixels);
        ImageUtils.FlipImagePixels(pixels, 3, 2, 1, ImageFlipMode.Horizontal);
        Assert.Equal(new byte[] { 6, 5, 4, 3, 2, 1 }, pixels);
        ImageUtils.FlipImagePixels(pixels, 3, 2, 1, ImageFlipMode.None);
        Assert.Equal(new byte[] { 6, 5, 4, 3, 2, 1 }, pixels);

        // 2 x 2 pixels, 2 bytes each
        byte[] wide = { 1, 2, 3, 4, 5, 6, 7, 8 };
        // Both turns the pixels (1,2)(3,4)/(5,6)(7,8) into (7,8)(5,6)/(3,4)(1,2): pixels move, but
        // the bytes inside each pixel keep their order. Horizontal then gives
        // (5,6)(7,8)/(1,2)(3,4), and Vertical restores the original. The handle is freed only
        // after the last pointer call.
        GCHandle handle = GCHandle.Alloc(wide, GCHandleType.Pinned);
        ImageUtils.FlipImagePixels(handle.AddrOfPinnedObject(), 2, 2, 2, ImageFlipMode.Both);
        Assert.Equal(new byte[] { 7, 8, 5, 6, 3, 4, 1, 2 }, wide);
        ImageUtils.FlipImagePixels(handle.AddrOfPinnedObject(), 2, 2, 2, ImageFlipMode.Horizontal);
        Assert.Equal(new byte[] { 5, 6, 7, 8, 1, 2, 3, 4 }, wide);
        ImageUtils.FlipImagePixels(handle.AddrOfPinnedObject(), 2, 2, 2, ImageFlipMode.Vertical);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, wide);
        handle.Free();
    }

    [Fact]
    public void WebCamTextureToDataCopiesTheFlippedFrame()
    {
        // Two RGBA pixels make 8 bytes. Horizontal swaps them, and passing a colors buffer also
        // fills that buffer, so colors[1].r is 5.
        WebCamTexture webcam = new WebCamTexture(2, 1);
        webcam.Feed(new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8) });
        byte[] data = new byte[8];
        ImageUtils.WebCamTextureToData(webcam, data, ImageFlipMode.Horizontal);
        Assert.Equal(new byte[] { 5, 6, 7, 8, 1, 2, 3, 4 }, data);
        Color32[] colors = new Color32[2];
        ImageUtils.WebCamTextureToData(webcam, data, ImageFlipMode.None, colors);
        Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, data);
        Assert.Equal(5, colors[1].r);
        Assert.Throws<ArgumentNullException>(() => ImageUtils.WebCamTextureToData(null, data, ImageFlipMode.None));
    }

    [Fact]
    public void PixelateImageAveragesEachBlock()
    {
        // 3 x 2 pixels, 2 bytes each, in blocks of 2: a 2 x 2 block and a 1 x 2 block
        byte[] pixels = { 0, 10, 4, 20, 100, 1, 8, 30, 12, 40, 200, 2 };
        GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
        // The 2 x 2 block averages to (0+4+8+12)/4 = 6 and (10+20+30+40)/4 = 25. The 1 x 2 block
        // gives (100+200)/2 = 150 and (1+2)/2 = 1.5, stored as 2, so averages are rounded rather
        // than truncated.
        ImageUtils.PixelateImage(handle.AddrOfPinnedObject(), 3, 2, 2, 2);
        handle.Free();
        Assert.Equal(new byte[] { 6, 25, 6, 25, 150, 2, 6, 25, 6, 25, 150, 2 }, pixels);
    }

    [Fact]
    public void DetectFocusLevelScoresSharpAboveBlurredAndFlatZero()
    {
        // Builds a 32 x 8 RGB picture in which every byte depends only on its column, i / 3 % 32,
        // and returns its focus score.
        float Focus(Func<int, byte> column)
        {
            byte[] pixels = new byte[32 * 8 * 3];
            for (int i = 0; i < pixels.Length; i++) { pixels[i] = column(i / 3 % 32); }
            GCHandle handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
            float level = ImageUtils.DetectFocusLevel(handle.AddrOfPinnedObject(), 32, 8, 3);
            handle.Free();
            return level;
        }
        float sharp = Focus(x => x < 16 ? (byte)0 : (byte)255);
        // The ramp is 0 up to column 12, then rises by 32 per column (column 13 is 32, column 19
        // is 224) and clamps to 255 from column 20 on. It is a softer edge than the jump at column
        // 16, and a flat grey picture scores exactly 0.
        float blurred = Focus(x => (byte)Math.Clamp((x - 12) * 32, 0, 255));
        Assert.True(sharp > blurred, $"sharp {sharp}, blurred {blurred}");
        Assert.True(blurred > 0);
        Assert.Equal(0, Focus(x => 90));
    }
}
