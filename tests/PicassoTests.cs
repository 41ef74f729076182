/*
 * Plays the sample's two scripts through the player loop and checks the rotation and the
 * permission flow. Launch resets the static scene, the permission state and the quit flag, which
 * every test shares.
 */
using UnityEngine;
using UnityEngine.Android;
using Xunit;

// The sample's scripts, played by the host's player loop as Unity would.
public class PicassoTests
{
    static GameObject Launch(bool userGrants)
    {
        Player.scene.Clear();
        Permission.granted.Clear();
        Permission.userGrants = userGrants;
        Application.quitRequested = false;
        new GameObject().AddComponent<CameraPermission>();
        return new GameObject().AddComponent<ModelRotator>().gameObject;
    }

    [Fact]
    public void ModelRotatorTurnsTheModelOneDegreeEachFrame()
    {
        GameObject model = Launch(true);
        Player.Play(30);
        // One degree per frame: 30 frames give 30, and 345 more give 375, read back as 15 because
        // eulerAngles wraps at 360.
        Assert.Equal(30f, model.transform.eulerAngles.z, 0.01f);
        Player.Play(345);
        Assert.Equal(15f, model.transform.eulerAngles.z, 0.01f);
    }

    [Fact]
    public void CameraPermissionWaitsForTheAnswerThenQuitsWhenRefusedOrClosesItsDialogWhenGranted()
    {
        // Refused: quit is requested within 10 frames, and a third GameObject stays. Granted: the
        // third object exists after frame 1 but is gone within the next 9 frames.
        Launch(false);
        Player.Play(10);
        Assert.True(Application.quitRequested);
        Assert.Equal(3, Player.scene.Count);

        Launch(true);
        Player.Play(1);
        Assert.False(Application.quitRequested);
        Assert.Equal(3, Player.scene.Count);
        Player.Play(9);
        Assert.False(Application.quitRequested);
        Assert.Equal(2, Player.scene.Count);
    }
}
