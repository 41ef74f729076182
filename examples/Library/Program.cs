// Arcolib's library example: run on a picture of your own and a text, it writes picture.features
// and barcode.png into the current folder.
using System;
using UnityEngine;
using Veldanix.Arcolib;

// Builds a features model from the loaded picture and saves it, encodes the text with BarcodeModel
// and saves the image, then tries to read one frame from camera 0 at 640 x 480. Failed saves and
// reads only print a message, and the program still returns 0.
if (args.Length != 2)
{
    Console.WriteLine("usage: Library <picture> <text>");
    return 1;
}
Texture2D picture = ImageUtils.LoadImage(args[0]);
if (picture == null)
{
    Console.WriteLine($"no picture at {args[0]}");
    return 1;
}
FeaturesModel features = new FeaturesModel();
features.Create(picture);
Console.WriteLine($"picture: {picture.width} x {picture.height}, {picture.format}; features quality level: {features.qualityLevel:0.000}");
Console.WriteLine(features.Save("picture.features") ? "features model saved to picture.features" : "the features model could not be saved");

BarcodeModel barcode = new BarcodeModel();
barcode.Create(args[1], 256);
Console.WriteLine(barcode.Save("barcode.png") ? $"QR code of \"{args[1]}\" saved to barcode.png" : "the QR code could not be saved");

CameraCapture camera = new CameraCapture();
if (camera.Open(0, 640, 480) && camera.ReadFrame(out byte[] pixels, out uint bytesCount, out uint width, out uint height, out uint bpp, out ulong timestamp))
{
    Console.WriteLine($"camera frame: {width} x {height}, {camera.pixelsFormat}, {bytesCount} bytes");
}
else
{
    Console.WriteLine("no camera frame");
}
// Runs on both branches, so Close is called even when Open failed.
camera.Close();
return 0;
