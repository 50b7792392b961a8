/*
 * Tests check that the player's parts are joined on load, that a part built as locked renders
 * grey, that the head switches its face frame, and one full step cycle: hold to lift a foot,
 * release to land it, with a clean paver scoring and a crack ending the run.
 */
using UnityEngine;
using Xunit;
using static TestRun;

// The player's character and its walk, in the host's scene.
public class WalkTests
{
    [Fact]
    public void PartsLoadAndJoinALockedPartIsGreyAndTheHeadBlinks()
    {
        NewRun(NewSaveFile());
        BiPed legs = BiPed.Instance;
        BodySlice body = legs.desiredBodySlice;
        HeadSlice head = legs.desiredHeadSlice;
        // The body joins to the pelvis, and the head's joint to the shoulders' rigidbody.
        Assert.Same(legs.pelvis, body.connectFromBody.parentConnection);
        Assert.True(body.connectFromBody.jointIsConnected);
        Assert.Same(body.Shoulders.body, head.Head.joint.connectedBody);
        Assert.Equal("Badge", body.FindBadge().name);
        Assert.Same(head, head.gameObject.GetComponentInChildren<CharacterAttachement>().parentSlice);
        // A part that is unlocked keeps a white colour.
        Assert.Equal(Color.white, head.renderers[0].renderer.sharedMaterials[0].GetColor("_Color"));

        // The second character is locked: on show in a menu its parts are grey.
        CharacterSlice locked = CharacterSlice.CreateSlice(CharacterSlice.Type.Head, 1, false);
        locked.characterType = CharacterType.Bystander;
        Assert.True(locked.AttemptCreation(Vector3.right, Quaternion.identity));
        // The red channel must be 0.36 to two decimal places.
        Assert.Equal(0.36f, locked.renderers[0].renderer.sharedMaterials[0].GetColor("_Color").r, 2);

        FrameAnimatedMesh face = head.frameAnimatedMeshes[0];
        head.SetHeadMesh("Default");
        Assert.Equal("Blink", face.currentFrame);
        HostCommands.Run("frames 10");
        head.SetHeadMesh("Default");
        // The first call shows Blink; after ten frames the same call shows Default.
        Assert.Equal("Default", face.currentFrame);
    }

    [Fact]
    public void HoldingLiftsAFootForwardLettingGoLandsItACleanStepScoresACrackKills()
    {
        NewRun(NewSaveFile());
        BiPed player = BiPed.Instance;
        Foot foot = player.currentFoot;
        float startZ = foot.solePos.z;
        HostCommands.Run("down 0.5 0.5");
        HostCommands.Run("frames 30");
        Assert.False(foot.isAttachedToGround);
        // While the touch is held, the lifted foot rises more than 0.2 above the ground.
        Assert.True(foot.lowestFootHeight > 0.2f);
        HostCommands.Run("up");
        HostCommands.Run("frames 30");
        Assert.True(foot.isAttachedToGround);
        // After release the foot is down again, more than 0.3 further forward, and the clean
        // landing scores 1.
        Assert.True(foot.solePos.z > startZ + 0.3f);
        Assert.Equal(1, player.ground.score);
        Assert.False(Game.Instance.HasPlayerDied);
        Assert.NotEmpty(player.properties.heelStepSounds.clips);

        // The other foot's step lands on the next crack.
        Assert.NotSame(foot, player.currentFoot);
        HostCommands.Run("down 0.5 0.5");
        HostCommands.Run("frames 30");
        HostCommands.Run("up");
        HostCommands.Run("frames 30");
        Assert.True(Game.Instance.HasPlayerDied);
        Assert.Equal(BiPed.DeathType.Crack, player.deathType);
        // The foot that caused the death is the one that just stepped, the other of the
        // now-current foot.
        Assert.Same(player.currentFoot.otherFoot, player.footThatCausedDeath);
    }
}
