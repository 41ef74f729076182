/*
 * Unit tests of CameraCapture against the single simulated camera: listing cameras and formats,
 * opening, reading frames through each ReadFrame overload, pixel format and mirroring, and the
 * device controls. The frame contents are a known gradient whose blue channel counts frames, so an
 * assertion on one pixel shows which frame was read and whether it was mirrored or reordered. Each
 * test makes its own CameraCapture, so no state is shared between them.
 */
using System.Linq;
using UnityEngine;
using Veldanix.Arcolib;
using Xunit;

public class CameraTests
{
    [Fact]
    public void CamerasAndTheirFormatsAreListed()
    {
        // Exactly one camera, index 0, is expected. Asking for formats of camera 3, which does not
        // exist, gives an empty array rather than an exception.
        Assert.Equal(1, CameraCapture.camerasCount);
        CameraInfo camera = Assert.Single(CameraCapture.availableCameras);
        Assert.Equal(0u, camera.index);
        Assert.NotEmpty(camera.name);
        CaptureFormat[] formats = CameraCapture.FindSupportedFormats(0);
        Assert.Contains(formats, f => f.width == 640 && f.height == 480);
        Assert.Empty(CameraCapture.FindSupportedFormats(3));
    }

    [Fact]
    public void OpenReadAndClose()
    {
        CameraCapture capture = new CameraCapture();
        // Camera 2 does not exist, so Open fails, and ReadFrame on a capture that was never opened
        // returns false.
        Assert.False(capture.Open(2, 640, 480));
        Assert.False(capture.ReadFrame(out byte[] pixels, out uint bytesCount, out uint width, out uint height, out uint bpp, out ulong timestamp));
        // 600 x 400 is not a listed size, yet Open succeeds and the frames come back 640 x 480, as
        // the next assertions show.
        Assert.True(capture.Open(0, 600, 400));
        Assert.True(capture.isOpened);

        Assert.True(capture.ReadFrame(out pixels, out bytesCount, out width, out height, out bpp, out timestamp));
        // At 3 bytes per pixel, a 640 x 480 frame is 640 * 480 * 3 = 921600 bytes, and the
        // returned array is exactly that long.
        Assert.Equal((640u, 480u, 3u, 640u * 480 * 3), (width, height, bpp, bytesCount));
        Assert.Equal(pixels.Length, (int)bytesCount);
        // red grows to the right, green downwards, blue with the frame number
        Assert.Equal(new byte[] { 255, 255, 1 }, pixels.Skip((int)bytesCount - 3).ToArray());

        // This is the second frame read, so its timestamp is later and the blue byte of the first
        // pixel (data[2]) is 2.
        ImageFrame frame = new ImageFrame();
        Assert.True(capture.ReadFrame(ref frame));
        Assert.True(frame.timestamp > timestamp);
        Assert.Equal((640u, 480u, 3u, 2), (frame.width, frame.height, frame.bpp, (int)frame.data[2]));

        // The capture is reopened without a Close in between. The texture starts at 4 x 4 and is
        // resized by the read to the first listed format, 320 x 240, giving 320 * 240 * 3 = 230400
        // bytes.
        Assert.True(capture.Open(0, CameraCapture.FindSupportedFormats(0)[0]));
        Texture2D texture = new Texture2D(4, 4, TextureFormat.RGB24, false);
        Assert.True(capture.ReadFrame(texture));
        Assert.Equal((320, 240, 320 * 240 * 3), (texture.width, texture.height, texture.GetRawTextureData().Length));

        // After Close, both the ref-frame overload and the texture overload fail.
        capture.Close();
        Assert.False(capture.isOpened);
        Assert.False(capture.ReadFrame(ref frame));
        Assert.False(capture.ReadFrame(texture));
    }

    [Fact]
    public void FramesFollowPixelsFormatAndMirror()
    {
        CameraCapture capture = new CameraCapture();
        capture.Open(0, 320, 240);
        // Reads a frame through the out-parameter overload and keeps a copy of its bytes.
        byte[] Read()
        {
            capture.ReadFrame(out byte[] pixels, out _, out _, out _, out _, out _);
            return pixels.ToArray();
        }
        byte[] rgb = Read();
        // Byte 319 * 3 is the last pixel of the top row. It has full red at the right edge, no
        // green in row 0, and blue 1 for frame 1.
        Assert.Equal(new byte[] { 255, 0, 1 }, rgb.Skip(319 * 3).Take(3).ToArray());
        capture.pixelsFormat = PixelsFormat.BGRA_32;
        Assert.Equal(PixelsFormat.BGRA_32, capture.pixelsFormat);
        byte[] bgra = Read();
        Assert.Equal(320 * 240 * 4, bgra.Length);
        // BGRA uses 4 bytes per pixel, so the frame is 307200 bytes. The same pixel reads B=2
        // (frame 2), G=0, R=255, A=255.
        Assert.Equal(new byte[] { 2, 0, 255, 255 }, bgra.Skip(319 * 4).Take(4).ToArray());

        capture.pixelsFormat = PixelsFormat.RGB_24;
        capture.horizontalFlip = true;
        Assert.True(capture.horizontalFlip);
        byte[] mirrored = Read();
        // Mirrored, the first pixel shows the right-edge value (red 255) from frame 3.
        Assert.Equal(new byte[] { 255, 0, 3 }, mirrored.Take(3).ToArray());
        Assert.NotEqual(rgb, mirrored);

        // the texture path is never mirrored
        Texture2D texture = new Texture2D(320, 240, TextureFormat.RGB24, false);
        capture.ReadFrame(texture);
        // Frame 4 reaches the texture unmirrored even though horizontalFlip is still true: red 0
        // at the left edge and blue 4.
        Assert.Equal(new byte[] { 0, 0, 4 }, texture.GetRawTextureData().Take(3).ToArray());
    }

    [Fact]
    public void ControlsKeepSupportedValues()
    {
        // The controls are set before any Open. A value out of range is clamped: 100 gives maxZoom
        // and 0 gives minZoom.
        CameraCapture capture = new CameraCapture();
        Assert.True(capture.isZoomSupported);
        capture.zoom = 2.5f;
        Assert.Equal(2.5f, capture.zoom);
        capture.zoom = 100;
        Assert.Equal(capture.maxZoom, capture.zoom);
        capture.zoom = 0;
        Assert.Equal(capture.minZoom, capture.zoom);

        // Auto is not a supported torch mode, so setting it leaves the torch On.
        Assert.True(capture.isTorchAvailable && capture.isTorchLevelSupported);
        capture.torchLevel = 0.5f;
        capture.torchMode = TorchMode.On;
        Assert.False(capture.IsTorchModeSupported(TorchMode.Auto));
        capture.torchMode = TorchMode.Auto;
        Assert.Equal(TorchMode.On, capture.torchMode);

        // AutoFocus is unsupported, so the focus mode stays Locked.
        Assert.False(capture.IsFocusModeSupported(FocusMode.AutoFocus));
        capture.focusMode = FocusMode.Locked;
        capture.focusMode = FocusMode.AutoFocus;
        Assert.Equal(FocusMode.Locked, capture.focusMode);
        Assert.True(capture.isFocusPointOfInterestSupported);
        // A point with x = 2 is rejected and starts no focusing, while (-0.5, 0.5) is accepted.
        // The adjustment ends once a frame has been read after Open.
        Assert.False(capture.FocusPointOfInterest(new Vector2(2, 0)));
        Assert.False(capture.isAdjustingFocus);
        Assert.True(capture.FocusPointOfInterest(new Vector2(-0.5f, 0.5f)));
        Assert.True(capture.isAdjustingFocus);
        capture.Open(0, 320, 240);
        capture.ReadFrame(out _, out _, out _, out _, out _, out _);
        Assert.False(capture.isAdjustingFocus);

        // Continuous white balance is supported, yet setting AutoWhiteBalance keeps Locked.
        // Exposure behaves the same way with AutoExpose.
        Assert.True(capture.IsWhiteBalanceModeSupported(WhiteBalanceMode.ContinuousAutoWhiteBalance));
        capture.whiteBalanceMode = WhiteBalanceMode.Locked;
        capture.whiteBalanceMode = WhiteBalanceMode.AutoWhiteBalance;
        Assert.Equal(WhiteBalanceMode.Locked, capture.whiteBalanceMode);
        Assert.False(capture.IsExposureModeSupported(ExposureMode.AutoExpose));
        capture.exposureMode = ExposureMode.Locked;
        capture.exposureMode = ExposureMode.AutoExpose;
        Assert.Equal(ExposureMode.Locked, capture.exposureMode);
        Assert.Equal(0, capture.rotation);
    }
}
