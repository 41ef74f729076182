/*
 * Unit tests of the tracking helpers: camera calibration, tracker options, the string hash,
 * copying a pose matrix into a Transform, and cloning symbols and symbol frames. The expected
 * numbers come from standard formulas that are worked out in the comments below.
 */
using System;
using System.Linq;
using UnityEngine;
using Veldanix.Arcolib;
using Xunit;

public class TrackingTests
{
    [Fact]
    public void DeviceCalibrationFollowsThePinholeCamera()
    {
        // The focal length defaults to the width, 640. Horizontal FOV is 2 * atan(320 / 640) =
        // 53.130 degrees, vertical is 2 * atan(240 / 640) = 41.112, and the aspect ratio is 640 /
        // 480.
        DeviceCalibration calibration = new DeviceCalibration(640, 480);
        Assert.Equal(53.130f, calibration.horizontalFieldOfView, 0.01f);
        Assert.Equal(41.112f, calibration.verticalFieldOfView, 0.01f);
        Assert.Equal(640f, calibration.focalLength, 0.001f);
        Assert.Equal(4f / 3f, calibration.aspectRatio, 0.0001f);

        // The numbers fit a sensor width of 3.6 and a focal length of 4.8. Horizontal is 2 *
        // atan(1.8 / 4.8) = 41.112. Vertical uses a height of 3.6 * 640 / 480 = 4.8, giving 2 *
        // atan(2.4 / 4.8) = 53.130.
        calibration.Calibrate(480, 640, 3.6f, 4.8f);
        Assert.Equal(41.112f, calibration.horizontalFieldOfView, 0.01f);
        Assert.Equal(53.130f, calibration.verticalFieldOfView, 0.01f);
        Assert.Equal(4.8f, calibration.focalLength, 0.001f);
        Assert.Equal(0.75f, calibration.aspectRatio, 0.0001f);
    }

    [Fact]
    public void TrackerOptionsKeepTheirValues()
    {
        // Default is 1 symbol with tolerance 300, while the one-argument constructor gives
        // tolerance 200.
        TrackerOptions options = TrackerOptions.Default;
        Assert.Equal((1, 300), (options.maxSymbolsPerFrame, options.motionTolerance));
        options.maxSymbolsPerFrame = 4;
        options.motionTolerance = 120;
        Assert.Equal((4, 120), (options.maxSymbolsPerFrame, options.motionTolerance));
        Assert.Equal(200, new TrackerOptions(2).motionTolerance);
    }

    [Fact]
    public void TrackerUtilsHashIsFnv1aOfTheUtf8Bytes()
    {
        // 32-bit FNV-1a starts from the offset basis 0x811c9dc5, which is therefore the hash of no
        // bytes. "é" is hashed as its two UTF-8 bytes.
        Assert.Equal(0x811c9dc5u, TrackerUtils.GetHashCode(""));
        Assert.Equal(0x4f9f2cabu, TrackerUtils.GetHashCode("hello"));
        Assert.Equal(0x1e9de8c1u, TrackerUtils.GetHashCode("é"));
    }

    [Fact]
    public void MatrixCopyToSetsPositionAndOrientation()
    {
        // 90 degrees about z, moved to (1, 2, 3)
        Matrix4x4 m = new Matrix4x4 { m01 = -1, m10 = 1, m22 = 1, m03 = 1, m13 = 2, m23 = 3, m33 = 1 };
        Transform transform = new Transform();
        m.CopyTo(transform);
        // The position is taken from column 3. Mapping x to y is a 90 degree turn about z, which
        // is the quaternion (0, 0, sin 45°, cos 45°).
        Assert.Equal((1f, 2f, 3f), (transform.position.x, transform.position.y, transform.position.z));
        Quaternion q = transform.rotation;
        Assert.Equal(new[] { 0f, 0f, MathF.Sqrt(0.5f), MathF.Sqrt(0.5f) }, new[] { q.x, q.y, q.z, q.w }, (a, b) => Math.Abs(a - b) < 1e-5f);

        // 180 degrees about x: the trace is negative
        new Matrix4x4 { m00 = 1, m11 = -1, m22 = -1, m33 = 1 }.CopyTo(transform);
        // The trace is 1 - 1 - 1 = -1. Both signs of x describe the same rotation, so only the
        // absolute value is checked.
        Assert.Equal(1f, Math.Abs(transform.rotation.x), 1e-5f);

        Transform still = new Transform();
        // With false, only the position is copied and the rotation stays identity.
        m.CopyTo(still, false);
        Assert.Equal(3f, still.position.z);
        Assert.Equal(Quaternion.identity, still.rotation);
    }

    [Fact]
    public void SymbolsAndFramesCloneThroughTheNativeCopies()
    {
        BarcodeSymbol symbol = new BarcodeSymbol { center = new Vector2(3, 4), corners = new Vector2[4], data = "arco" };
        symbol.corners[3] = new Vector2(7, 8);
        BarcodeSymbol copy = symbol.Clone();
        Assert.Equal(("arco", 4f, 8f), (copy.data, copy.center.y, copy.corners[3].y));
        Assert.Equal(5f, new FaceSymbol { center = new Vector2(5, 6) }.Clone().center.x);
        Assert.Equal(6f, new FeaturesSymbol { center = new Vector2(5, 6), corners = new Vector2[4] }.Clone().center.y);

        // The timestamp exceeds the int range and survives the clone. With symbolCount 2, indexes
        // 0 and 1 are valid, index 2 throws, and enumeration yields 2 symbols.
        BarcodeSymbolFrame frame = new BarcodeSymbolFrame { frameNumber = 7, timestamp = 1234567890123, symbolCount = 2 }.Clone();
        Assert.Equal((7, 1234567890123L, 2), (frame.frameNumber, frame.timestamp, frame.symbolCount));
        Assert.Equal(TrackingState.NotTracked, frame[1].trackingState);
        Assert.Throws<IndexOutOfRangeException>(() => frame[2]);
        Assert.Equal(2, frame.Count());
        Assert.Equal(3, new FaceSymbolFrame { symbolCount = 3 }.Clone().Count());
        Assert.Single(new FeaturesSymbolFrame { symbolCount = 1 }.Clone());
    }
}
