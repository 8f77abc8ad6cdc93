/*
 * Drives the model viewer through Player scripts of touch, mouse, wait, frames, click and send
 * lines, then checks the Cube's Euler angles and the main camera's local position against expected
 * numbers. Several tests switch fields on the static Controller.cmd between Run calls, so each
 * switch affects only the script lines run after it. Touches and mouse presses flagged ui are
 * expected to change nothing. The three-argument Assert.Equal rounds both floats to that many
 * decimal places before comparing.
 */
using System;
using UnityEngine;
using Xunit;

public class ControlTests
{
    /// <summary>
    /// Each test but the CameraController one starts here, with a new Player and a 1.5-second wait
    /// before any input.
    /// </summary>
    static Player Home()
    {
        var player = new Player();
        player.Run("wait 1.5");
        return player;
    }

    static float TurnY() => Player.Find("Cube").transform.eulerAngles.y;
    static Vector3 Cam() => Player.Find("CameraRig/Main Camera").transform.localPosition;

    [Fact]
    public void AHorizontalDragTurnsTheModelAndItsInertiaDecaysToZero()
    {
        Player player = Home();

        // A 10-pixel rightward drag over one frame must read 340 degrees: 20 degrees short of a
        // full turn for 10 pixels of travel.
        player.Run("touch 0 began 400 960\ntouch 0 moved 410 960\nframes 1");
        Assert.Equal(340f, TurnY(), 2);

        // The two frames after release carry the turn a further 10 degrees, to 330, with no finger
        // down; three seconds later the inertia must be exactly zero and the angle must hold.
        player.Run("touch 0 ended 410 960\nframes 1\nframes 1");
        Assert.Equal(330f, TurnY(), 2);

        player.Run("wait 3");
        Assert.Equal(0f, Controller.cmd.mcoHorizontal);
        float still = TurnY();
        player.Run("frames 5");
        Assert.Equal(still, TurnY());

        // An almost vertical drag, 2 pixels across and 100 down, here neither turns the model nor
        // moves the camera off 0.02.
        player.Run("touch 0 began 400 900\ntouch 0 moved 402 1000\ntouch 0 ended 402 1000\nframes 3");
        Assert.Equal(still, TurnY());
        Assert.Equal(0.02f, Cam().y, 3);
    }

    [Fact]
    public void AVerticalDragMovesTheCameraWithinItsLimits()
    {
        Player player = Home();
        // With disabledYMove cleared, the same kind of vertical drag reaches the camera: 100
        // pixels down gives -0.38, and another 100 stays at -0.38, the lower limit.
        Controller.cmd.disabledYMove = false;

        player.Run("touch 0 began 540 900\ntouch 0 moved 540 1000\nframes 1");
        Assert.Equal(-0.38f, Cam().y, 3);

        player.Run("touch 0 moved 540 1100\nframes 1");
        Assert.Equal(-0.38f, Cam().y, 3);

        player.Run("touch 0 moved 540 1000\nframes 1\ntouch 0 ended 540 1000\nframes 1");
        Assert.Equal(0.02f, Cam().y, 3);

        // With upDown set to RotateModel, the same 100-pixel drag tilts the model 2 degrees about
        // X instead.
        Controller.cmd.upDown = ControlType.RotateModel;
        player.Run("touch 0 began 540 900\ntouch 0 moved 540 1000\nframes 1");
        Assert.Equal(2f, Player.Find("Cube").transform.eulerAngles.x, 2);
        player.Run("touch 0 ended 540 1000\nframes 1");
    }

    [Fact]
    public void APinchZoomsOnlyPastItsThresholdAndOnlyWhenScalingIsOn()
    {
        Player player = Home();

        // Two fingers start 200 pixels apart; spreading them to 300 zooms the camera to z =
        // -0.976.
        player.Run("touch 0 began 440 960\ntouch 1 began 640 960\nframes 1");
        player.Run("touch 0 moved 390 960\ntouch 1 moved 690 960\nframes 1");
        Assert.Equal(-0.976f, Cam().z, 3);

        // Widening by 2 more pixels leaves z unchanged, as does a 501-pixel spread once
        // disabledScale is set.
        player.Run("touch 0 moved 389 960\ntouch 1 moved 691 960\nframes 1");
        Assert.Equal(-0.976f, Cam().z, 3);

        Controller.cmd.disabledScale = true;
        player.Run("touch 0 moved 290 960\ntouch 1 moved 791 960\nframes 1");
        Assert.Equal(-0.976f, Cam().z, 3);
        player.Run("touch 0 ended 290 960\ntouch 1 ended 791 960\nframes 1");

        Controller.cmd.disabledScale = false;
        // A full pinch is ended one finger at a time before a fresh 200-pixel pinch; spreading
        // that one by only 2 pixels must also leave z at -0.976.
        player.Run("touch 0 began 440 960\ntouch 1 began 640 960\nframes 1\ntouch 1 ended 640 960\nframes 1\ntouch 0 ended 440 960\nframes 1");
        player.Run("touch 0 began 440 960\ntouch 1 began 640 960\nframes 1\ntouch 0 moved 439 960\ntouch 1 moved 641 960\nframes 1");
        Assert.Equal(-0.976f, Cam().z, 3);
        player.Run("touch 0 ended 439 960\ntouch 1 ended 641 960\nframes 1");
    }

    [Fact]
    public void ACameraPanPastItsLimitBouncesBack()
    {
        Player player = Home();
        Controller.cmd.leftRight = ControlType.MoveCam;

        // With leftRight set to MoveCam, a 20-pixel pan stops at 0.2 * 0.8 / 2.7, about 0.0593;
        // the test keeps that reading as the limit.
        player.Run("touch 0 began 400 960\ntouch 0 moved 420 960\nframes 1");
        float limit = Cam().x;
        Assert.Equal(0.2f * 0.8f / 2.7f, limit, 3);

        // With the finger still down, x must fall more than 0.03 below the limit within 0.1
        // seconds, yet a longer drag and release still settles on the limit.
        player.Run("wait 0.1");
        Assert.True(Cam().x < limit - 0.03f);

        player.Run("touch 0 moved 440 960\nwait 0.3\ntouch 0 ended 440 960\nframes 1");
        Assert.Equal(limit, Cam().x, 3);

        // With rotVertical set, a 40-pixel leftward pan reaches the mirror limit, about -0.0593.
        Controller.cmd.rotVertical = true;
        player.Run("wait 0.5\ntouch 0 began 600 960\ntouch 0 moved 560 960\nframes 1");
        Assert.Equal(-limit, Cam().x, 3);
        player.Run("touch 0 ended 560 960\nframes 1");
    }

    [Fact]
    public void UiTouchesAndThreeFingersAreIgnoredAndFullScreenShoesTurnFreely()
    {
        Player player = Home();

        player.Run("touch 0 began 400 960 ui\ntouch 0 moved 450 960 ui\ntouch 0 ended 450 960 ui\nframes 2");
        player.Run("touch 0 began 400 960\ntouch 1 began 500 960\ntouch 2 began 600 960\nframes 1");
        player.Run("touch 0 moved 450 960\ntouch 1 moved 550 960\ntouch 2 moved 650 960\nframes 1");
        player.Run("touch 0 ended 450 960\ntouch 1 ended 550 960\ntouch 2 ended 650 960\nframes 3");
        Assert.Equal(0f, TurnY(), 2);

        // With rotVertical set, a diagonal drag of 10 by 10 pixels must change both X and Y; these
        // NotEqual asserts round to one decimal place.
        Controller.cmd.rotVertical = true;
        player.Run("touch 0 began 400 900\ntouch 0 moved 410 910\ntouch 0 ended 410 910\nframes 1");
        Vector3 angles = Player.Find("Cube").transform.eulerAngles;
        Assert.NotEqual(0f, angles.x, 1);
        Assert.NotEqual(0f, angles.y, 1);
    }

    [Fact]
    public void PoseButtonsAndTheControllersCommands()
    {
        Player player = Home();

        player.Run("click Canvas/poses/pose2\nwait 0.5");
        Assert.Equal(90f, TurnY(), 1);
        Assert.Equal(-1.2f, Cam().z, 3);

        // The commands are sent to the Controller object by name; PrintInfo's line must show the
        // model's angles and the camera position with z at -1.5.
        player.Run("send Controller SetCamPosZ -1.5\nsend Controller PrintInfo");
        Assert.Equal(-1.5f, Cam().z, 3);
        Assert.Equal("warning: (0.0, 90.0, 0.0)  (-0.0, 0.1, -1.5)", player.Out[player.Out.Count - 1]);

        // With the camera's local x first set to 1, resetYMoveParam 0.5 must bring x to 0.2 * 0.3
        // / 2.7, about 0.0222.
        Player.Find("CameraRig/Main Camera").transform.localPosition = new Vector3(1f, 0.1f, -1.5f);
        player.Run("send Controller resetYMoveParam 0.5");
        Assert.Equal(0.2f * 0.3f / 2.7f, Cam().x, 3);

        player.Run("send Controller Reset");
        Assert.Equal(0f, TurnY(), 1);
    }

    [Fact]
    public void CameraControllerMovesTheCameraOnVerticalDragsOnly()
    {
        var player = new Player();
        player.Run("wait 1.5\napp detail:2,101\nwait 2");
        Assert.True(CameraController.cmd.canMove);
        float y = Cam().y;

        // A 100-pixel downward mouse drag lowers the camera by 0.05; a hold 200 pixels across and
        // presses flagged ui leave it there.
        player.Run("mouse down 540 900\nmouse hold 540 1000\nframes 1");
        Assert.Equal(y - 0.05f, Cam().y, 4);

        player.Run("mouse hold 740 1010\nframes 1");
        Assert.Equal(y - 0.05f, Cam().y, 4);

        player.Run("mouse up 740 1010\nmouse down 540 900 ui\nmouse hold 540 1000 ui\nmouse up 540 1000 ui\nframes 1");
        Assert.Equal(y - 0.05f, Cam().y, 4);

        // A 100-pixel upward touch drag then raises it by 0.05, so touch and mouse drags both
        // reach CameraController.
        player.Run("touch 0 began 540 900\ntouch 0 moved 540 800\ntouch 0 ended 540 800\nframes 1");
        Assert.Equal(y, Cam().y, 4);
    }

    [Fact]
    public void SmallComponentsBaseRotateLoadOverAndTestToggle()
    {
        Player player = Home();

        // A 110-pixel mouse drag along y = 60 must turn the Stand to 250 degrees about Y.
        player.Run("mouse down 540 60\nmouse hold 600 60\nmouse hold 650 60\nframes 1");
        Assert.Equal(250f, Player.Find("Stand").transform.eulerAngles.y, 1);
        player.Run("mouse up 650 60\nframes 1");

        player.Run("send loadAnim SetTrigger\nsend loadAnim SetTrigger2\ntree Canvas/loadAnim");
        Assert.EndsWith("Animator:loadover,loadstart", player.Out[player.Out.Count - 1]);
        Assert.Contains("log: Subscriber1", player.Out);
    }
}
