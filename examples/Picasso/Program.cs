// The Picasso sample played as Unity's player would: its scripts ModelRotator and CameraPermission on
// GameObjects made in code, for the frames and the user's answer to the camera-permission dialog given.
using System;
using UnityEngine;
using UnityEngine.Android;

if (args.Length != 2 || !int.TryParse(args[0], out int frames) || (args[1] != "grant" && args[1] != "deny"))
{
    Console.WriteLine("usage: Picasso <frames> grant|deny");
    return 1;
}
Permission.userGrants = args[1] == "grant";
GameObject model = new GameObject();
model.AddComponent<ModelRotator>();
new GameObject().AddComponent<CameraPermission>();
Player.Play(frames);
Console.WriteLine($"model z rotation: {model.transform.eulerAngles.z:0.##} degrees");
Console.WriteLine($"asked to quit: {(Application.quitRequested ? "yes" : "no")}");
return 0;
