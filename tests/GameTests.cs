/*
 * Runs the game through Example.Start and Example.Run command lines and asserts on the objects of
 * the live scene. Every test opens with Example.Start, which empties the shared static engine
 * state, so none depends on another's leftovers. Inputs runs its lines and returns the stick
 * inputs of the left arm, left leg, right arm and right leg, in that order, as x,y pairs.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// One class, so xunit runs these one at a time on the static engine stand-in.
public class GameTests
{
    /// <summary>
    /// Looked up on each use, since Start and scene reloads replace the controller.
    /// </summary>
    static GameController Game => Object.FindObjectOfType<GameController>();
    static void Run(params string[] lines) { foreach (var line in lines) Example.Run(line); }

    static string Inputs(params string[] lines)
    {
        Run(lines);
        return string.Join(" ", new[] { Game.leftHalf.arm, Game.leftHalf.leg, Game.rightHalf.arm, Game.rightHalf.leg }.Select(part => $"{part.input.x},{part.input.y}"));
    }

    [Fact]
    public void PadsPairLeftThenRightAThirdDrivesNothingAndANewPadJoinsOnAButtonPress()
    {
        Example.Start(3, twoPlayers: true);
        // With three pads in two-player mode, pad 0's left stick drives the left leg and pad 1's
        // right stick drives the right arm. Pad 2, beyond the two players, changes nothing.
        Assert.Equal("0,0 1,0 0,1 0,0", Inputs("pad 0 leftStick 1 0", "pad 1 rightStick 0 1", "pad 2 leftStick 1 1", "pad 2 rightStick 1 1"));
        Example.Start(1, twoPlayers: true);
        // After start is pressed on pad 0, a pad plugged in later does nothing until its south
        // button is pressed. Then its left stick drives the right leg, and the listening count
        // ends at 0.
        Assert.Equal(("0,0 0,0 0,0 1,0", 0), (Inputs("pad 0 start 1", "add", "pad 1 rightStick 0 1", "pad 1 buttonSouth 1", "pad 1 leftStick 1 0"), UnityEngine.InputSystem.Users.InputUser.listenForUnpairedDeviceActivity));
    }

    [Theory]
    [InlineData(false, false, "1,0 1,0 0,0 0,1")]
    [InlineData(false, true, "1,0 0,0 0,0 0,1")]
    [InlineData(true, false, "0,0 1,0 0,1 0,0")]
    public void SticksDriveTheLimbsOfEachMode(bool twoPlayers, bool splitLegs, string inputs)
    {
        Example.Start(2, twoPlayers, splitLegs);
        Assert.Equal(inputs, Inputs("pad 0 leftStick 1 0", "pad 1 rightStick 0 1"));
        Assert.Equal("0,0 0,0 0,0 0,0", Inputs("pad 0 leftStick 0 0", "pad 1 rightStick 0 0"));
    }

    [Fact]
    public void AnArmFollowsItsStickWithItsLineAndItsClawTurnsAndHoldsOnlyWhatIsUnderIt()
    {
        Example.Start(1);
        var arm = Game.leftHalf.arm;
        var claw = Game.leftHalf.pincher;
        var line = new Vector3[4];
        Run("pad 0 rightTrigger 0.9");
        Assert.False(claw.joint.enabled);
        // The left arm's anchor moves from its rest at (-1.5, 1) by the stick's (-1, 0.5) to
        // (-2.5, 1.5). The three extra frames let the line's end settle on the hand.
        Run("pad 0 rightTrigger 0.5", "pad 0 leftStick -1 0.5", "3");
        Assert.Equal((22.5f, -22.5f), (claw.left.localRotation.eulerAngles.z, claw.right.localRotation.eulerAngles.z));
        arm.GetComponent<LineRenderer>().GetPositions(line);
        Assert.Equal("(-2.50, 1.50) (-2.50, 1.50, 0.00)", $"{arm.GetComponent<SpringJoint2D>().connectedAnchor} {arm.transform.position}");
        Assert.True((line[3] - arm.transform.position).magnitude < 0.01f);
        // There the pinch point is 0.1 from the rock's centre, so closing the claw holds the rock,
        // while at rest the same press held nothing.
        Run("pad 0 rightTrigger 0.9");
        Assert.Equal("Rock", claw.joint.enabled ? claw.joint.connectedBody.gameObject.name : "");
        Run("pad 0 rightTrigger 0");
        Assert.False(claw.joint.enabled);
    }

    [Fact]
    public void ToggleModeSwitchesEasyModeAndStartReloadsTheSceneKeepingItAndTheHiddenLogo()
    {
        Example.Start(1);
        // The start press reloads the scene. The test expects the logo to stay hidden and the
        // friction joint that easy mode enables to survive the reload.
        Run("key E", "pad 0 buttonNorth 1", "pad 0 start 1");
        Assert.Equal((false, true), (Game.logo.gameObject.activeSelf, Game.player.frictionJoint.enabled));
        // buttonNorth must be released before it toggles again.
        Run("pad 0 buttonNorth 0", "pad 0 buttonNorth 1");
        Assert.False(Game.player.frictionJoint.enabled);
    }

    [Fact]
    public void SelectTogglesTheOverlayWhoseKnobsFollowTheHalfAndHeldSlowMoEasesTimeDown()
    {
        (double, double) Clock() => (Math.Round(Time.timeScale, 4), Math.Round(Time.fixedDeltaTime, 4));
        Example.Start(2, twoPlayers: true);
        Run("pad 0 select 1", "pad 0 leftStick 1 0", "pad 0 rightTrigger 0.5", "pad 1 rightStick 0 1");
        var pads = Object.FindObjectsOfType<GamepadUI>();
        Assert.Equal("(30.00, 0.00, 0.00) (0.00, -7.00, 0.00) (0.00, 30.00, 0.00)", $"{pads[0].leftStick.localPosition} {pads[0].button.localPosition} {pads[1].rightStick.localPosition}");
        // Select also needs a release before a second press hides the overlay.
        Run("pad 0 select 0", "pad 0 select 1", "pad 0 leftShoulder 1");
        Assert.False(Game.gamePads.activeSelf);
        Run("30");
        // After 30 held frames, time runs at 0.2 and the fixed step shrinks with it: 0.01 × 0.2 =
        // 0.002.
        Assert.Equal((0.2, 0.002), Clock());
        Run("pad 0 leftShoulder 0", "30");
        Assert.Equal((1, 0.01), Clock());
    }

    [Fact]
    public void TheLogoFadesOnceThePlayerLeavesAndEReachesThePearlThenEscapeQuits()
    {
        Example.Start(1);
        bool quit = false;
        Application.quitting += () => quit = true;
        var pearl = Object.FindObjectOfType<Pearl>();
        var ui = Object.FindObjectOfType<UIWin>();
        // Moved to (1, 1), the player leaves the logo fully opaque through 60 frames.
        Game.player.transform.position = Vector3.one;
        Run("60");
        Assert.Equal(1, Game.logo.color.a);
        Run("key E", "100");
        // After E and 100 frames the player sits on the pearl at (114, 1), the logo has faded out
        // and the pearl reports a win.
        Assert.Equal((new Vector3(114, 1, 0), 0f, true, 0f), (Game.player.transform.position, Game.logo.color.a, pearl.won, ui.yay.color.a));
        Assert.True(pearl.glow.localScale.x > 1 && ui.fade.color.a is > 0.1f and < 0.9f);
        Run("120");
        Assert.Equal((1f, 1f, false), (ui.fade.color.a, ui.yay.color.a, quit));
        Run("key Escape");
        Assert.True(quit);
        Example.Start(1);
        // A fresh game reaches the win screen through the "Win" context menu alone.
        Run("menu Win", "220");
        Assert.Equal(1, Object.FindObjectOfType<UIWin>().yay.color.a);
    }

    [Fact]
    public void PhysicSettingsApplyEachStepAndLevelTheShortWay()
    {
        Example.Start(1);
        var player = Game.player;
        var body = player.GetComponent<Rigidbody2D>();
        player.physicSettings.freezeRotation = true;
        // 350 is 10 degrees below 360, so the short way is a positive turn. -190 is the same angle
        // as 170, so the short way back to 0 is a negative turn.
        foreach (var (angle, turn) in new[] { (350f, 1), (-190f, -1) })
        {
            (body.rotation, body.angularVelocity) = (angle, 0);
            Run("1");
            Assert.Equal(turn, Math.Sign(body.angularVelocity));
        }
        Assert.All(player.GetComponentsInChildren<SpringJoint2D>(), s => Assert.Equal((0.5f, 5f, true), (s.dampingRatio, s.frequency, s.attachedRigidbody.freezeRotation)));
        Assert.Equal(50, player.GetComponent<RelativeJoint2D>().maxTorque);
        player.physicSettings = null;
        // Passes if a frame with no settings throws nothing.
        Run("1");
    }

    [Theory]
    [InlineData(1, 2, 1, 2, 0)]
    [InlineData(10, 0, 3, 0, 1)]
    public void FabrikKeepsRootAndSegmentsAndEndsAtOrTowardTheTarget(float x, float y, float endX, float endY, float segmentLength)
    {
        // Three unit segments run straight up from the origin, for a total reach of 3. The target
        // (1, 2) is within reach, so the end must land on it; (10, 0) is not, so the chain must
        // straighten toward it and end at (3, 0).
        var points = new[] { Vector3.zero, new Vector3(0, 1, 0), new Vector3(0, 2, 0), new Vector3(0, 3, 0) };
        FABRIK.Solve(ref points, new Vector3(x, y, 0), segmentLength);
        Assert.Equal(Vector3.zero, points[0]);
        for (int i = 1; i < 4; i++) Assert.Equal(1, (points[i] - points[i - 1]).magnitude, 0.001);
        Assert.True((points[3] - new Vector3(endX, endY, 0)).magnitude <= 0.01f);
    }
}
