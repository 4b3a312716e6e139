/*
 * Drives the scene through the host's text commands (wait, press, release, screen) and checks the
 * climbing game in three places: the shared Log of sound, debug and screen lines, the screen
 * listing, and the live components reached through Climber, Stamina, Items and Element. Most tests
 * first run two frames, so that the starting items are given, before aiming or grabbing. The
 * expected stamina and fall numbers assume the stub's fixed frame of a sixtieth of a second, so
 * "wait 60" is one second of game time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 1 to 8: start, aiming and grabbing, climbing, stamina, falling, checkpoints, items, pickups.
/// </summary>
public class ClimbingTests : Game
{
    private static HandController Left => Climber.LeftHand;
    private static HandController Right => Climber.RightHand;

    /// <summary>
    /// Notes the log's length before the command and cuts from there, so only this listing is
    /// checked and older listings cannot satisfy an assertion.
    /// </summary>
    private string Screen()
    {
        int start = Log.Length;
        Run("screen");
        return Log.Substring(start);
    }

    [Fact]
    public void StartPlaysMusicThenGivesTheStartingItemsAfterOneFrame()
    {
        // After one frame the starting items are neither in the inventory nor shown as slots; they
        // arrive with the second frame.
        Run("wait 1");
        Assert.False(Items.HasItem(ItemType.Magnesium));
        Assert.DoesNotContain("image SlotMagnesium", Screen());
        Run("wait 1");
        string screen = Screen();
        Assert.Contains("Sound: Music_1, volume 0.22, looping", Log);
        // Three collect sounds come from the start, which is why a later pickup is counted as the
        // fourth.
        Assert.Equal(3, Count(Log, "Sound: ItemCollect"));
        Assert.True(Items.HasItem(ItemType.Magnesium) && Items.HasItem(ItemType.Odsedka) && Items.HasItem(ItemType.Tycinka));
        Assert.True(Items.HasItem(ItemType.Helma));
        foreach (ItemType type in new[] { ItemType.Magnesium, ItemType.Odsedka, ItemType.Tycinka, ItemType.Lano, ItemType.Helma })
        {
            Assert.Contains("image Slot" + type, screen);
            Assert.Contains("sprite Backpack" + type, screen);
        }
        Assert.Contains("slider StaminaSlider: value 1.00", screen);
        Assert.Contains("playing Music_1, volume 0.22", screen);
    }

    [Fact]
    public void FirstPressAimsWithinReachAndTheSecondGrabsAHold()
    {
        Run("wait 2", "press left", "release left");
        // The pointer is put up and to the left, beyond reach, so the aimed target should sit
        // exactly MaxArmReach from the shoulder, to three places.
        Mouse(new Vector2(-6f, 4f));
        Assert.Equal(HandState.Aiming, Left.State);
        Assert.Equal(Left.MaxArmReach, Vector2.Distance(Left.Target.position, Left.Shoulder.position), 3);
        Assert.False(Climber.IsClimbing);

        Mouse(Element("Hold_0").transform.position);
        // The second press grabs the hold: it costs 5 (100 to 95) and plays GrabStone, not the
        // better sound.
        Run("press left", "wait 1");
        Assert.True(Climber.IsClimbing);
        Assert.Equal(HandState.Holding, Left.State);
        Assert.Equal(95f, Stamina.CommonStamina);
        Assert.Contains("Sound: GrabStone", Log);
        Assert.DoesNotContain("GrabStoneBetter", Log);
        Assert.Equal("ClosedHand", Left.handSpriteRenderer.sprite.name);
    }

    [Fact]
    public void AGrabAwayFromHoldsTakesBareRockWhichMovesWithTheWorld()
    {
        Run("wait 2");
        // A point with no hold takes bare rock, which costs 10 (100 to 90) and plays
        // GrabStoneBetter, and it still starts the climb.
        Grab("right", () => new Vector2(0.9f, 1.3f), 1);
        Assert.Contains("Sound: GrabStoneBetter", Log);
        Assert.Equal(90f, Stamina.CommonStamina);
        Assert.True(Climber.IsClimbing);

        Grab("left", "Hold_0", 1);
        // The bare-rock grip must move with the world: after 30 frames the hold has moved, but its
        // height gap to the grip has not changed.
        float gap = Element("Hold_0").transform.position.y - Right.Target.position.y;
        Run("wait 30");
        Assert.NotEqual(1.4f, Element("Hold_0").transform.position.y, 2);
        Assert.Equal(gap, Element("Hold_0").transform.position.y - Right.Target.position.y, 3);
    }

    [Fact]
    public void HoldingHandsScrollTheWorldDown()
    {
        Run("wait 2");
        MountainMapManager map = MountainMapManager.Instance;
        Transform mask = map.MountainEdgeMasks[0].transform;
        Transform far = Parallax.Instance.parallaxLayers[0];
        Transform checkpoint = map.CheckpointObjects[1].transform;
        Grab("left", "Hold_0");
        Grab("right", "Hold_1");

        // The expectations take the hold's start height as 1.4, the first edge mask's as 0 and
        // checkpoint 1's as 6, so each is shifted down by the same climbed distance, the stored
        // checkpoint height included; the far parallax layer moves only 0.2 times 0.5 of it.
        float climbed = 1.4f - Element("Hold_0").transform.position.y;
        Assert.True(climbed > 0.3f);
        Assert.Equal(-climbed, mask.position.y, 3);
        Assert.Equal(6f - climbed, checkpoint.position.y, 3);
        Assert.Equal(6f - climbed, map.CheckpointsHeights[1], 3);
        Assert.Equal(-climbed * 0.2f * 0.5f, far.position.y, 3);
        Assert.Contains("Climb delta: (", Log);
    }

    [Fact]
    public void AHoldBeyondReachIsPulledIntoReachFirst()
    {
        Run("wait 2");
        Vector2 hold = Element("Hold_1").transform.position;
        // Hold_1 starts out of reach, so the grabbing hand ends up MaxArmReach from the shoulder,
        // checked to one place only.
        Assert.True(Vector2.Distance(hold, Left.Shoulder.position) > Left.MaxArmReach);
        Grab("left", "Hold_1", 2);
        Assert.Equal(HandState.Holding, Left.State);
        Assert.Equal(Left.MaxArmReach, Vector2.Distance(Left.Target.position, Left.Shoulder.position), 1);
    }

    [Fact]
    public void AGrabCostingMoreThanIsLeftIsRefused()
    {
        Run("wait 2");
        // With 3 left and a grab costing 5, the grab is refused: NoStamina plays, the hand keeps
        // aiming and nothing is charged.
        Stamina.CommonStamina = 3f;
        Grab("left", "Hold_0", 1);
        Assert.Contains("Sound: NoStamina", Log);
        Assert.Equal(HandState.Aiming, Left.State);
        Assert.False(Climber.IsClimbing);
        Assert.Equal(3f, Stamina.CommonStamina);
        Assert.Contains("slider StaminaSlider: value 0.03", Screen());
        // The fill colour follows the ratio: at 0.03 the red part is 1 minus it, 0.97, and the
        // green part equals it.
        Image fill = Private<Image>(Object.FindFirstObjectByType<StaminaBarUI>(), "_sliderFill");
        Assert.Equal(0.97f, fill.color.r, 3);
        Assert.Equal(0.03f, fill.color.g, 3);
    }

    [Fact]
    public void AHoldingHandDrainsAndLetsGoWhileAFreeHandRecovers()
    {
        Run("wait 2");
        Grab("left", "Hold_0", 1);
        Grab("right", () => new Vector2(0.9f, 1.3f), 1);
        // The right hand, on bare rock, is left with 1: it still holds after 9 frames and has let
        // go by 11, while the left hand keeps the climb going.
        Stamina.RightHandStamina = 1f;
        Stamina.LeftHandStamina = 50f;
        Run("wait 9");
        Assert.Equal(HandState.Holding, Right.State);
        Run("wait 2");
        Assert.Equal(HandState.Aiming, Right.State);
        Assert.True(Climber.IsClimbing);
        // Over the next second the freed right hand gains 8 and the still-holding left hand loses
        // 71/60.
        float drained = Stamina.RightHandStamina;
        Run("wait 60");
        Assert.Equal(drained + 8f, Stamina.RightHandStamina, 1);
        Assert.Equal(50f - 71f / 60f, Stamina.LeftHandStamina, 2);
    }

    [Fact]
    public void LettingGoWithBothHandsFallsToTheCheckpointBelow()
    {
        Run("wait 2");
        Grab("left", "Hold_0");
        Grab("right", "Hold_1");
        Transform hold = Element("Hold_0").transform;
        // Releasing both hands starts a fall, during which the world rises by FallSpeed divided by
        // 60 each frame.
        Run("release left", "release right", "wait 1");
        Assert.True(Climber.IsFalling);
        float y = hold.position.y;
        Run("wait 1");
        Assert.Equal(y + Climber.FallSpeed / 60f, hold.position.y, 3);

        // After a second the fall has ended at checkpoint 0, stored at -2.5, with stamina back to
        // 100 and both hands resting.
        Run("wait 60");
        Assert.False(Climber.IsFalling);
        Assert.Equal(-2.5f, MountainMapManager.Instance.CheckpointsHeights[0], 3);
        Assert.Equal(100f, Stamina.CommonStamina);
        Assert.Equal(HandState.Resting, Left.State);
        Assert.Equal(HandState.Resting, Right.State);
    }

    [Fact]
    public void WithNoCheckpointBelowTheRespawnIsImmediate()
    {
        Run("wait 2");
        // With no heights stored, the checkpoint index is -1; that is logged, and the respawn
        // comes within two frames without moving the world.
        MountainMapManager.Instance.CheckpointsHeights.Clear();
        // A climber with no stamina system assigned respawns all the same.
        Climber.Stamina = null;
        Grab("left", "Hold_0");
        float y = Element("Hold_0").transform.position.y;
        Run("release left", "wait 2");
        Assert.False(Climber.IsFalling);
        Assert.Equal(HandState.Resting, Left.State);
        Assert.Equal(y, Element("Hold_0").transform.position.y, 3);
        Assert.Contains("Invalid checkpoint index: -1", Log);
    }

    [Fact]
    public void ClimbingToACheckpointStopsThereOnce()
    {
        Run("wait 2");
        // Reaching checkpoint 1 ends the climb there, refills stamina, rests both hands and plays
        // Checkpoint once.
        ClimbUntil(() => Log.Contains("Reached checkpoint 1"));
        Assert.False(Climber.IsClimbing);
        Assert.Equal(-2.5f, MountainMapManager.Instance.CheckpointsHeights[1], 3);
        Assert.Equal(100f, Stamina.CommonStamina);
        Assert.Equal(HandState.Resting, Left.State);
        Assert.Equal(HandState.Resting, Right.State);
        Assert.Equal(1, Count(Log, "Sound: Checkpoint"));

        // A short grab and release then falls back onto checkpoint 1; its height stays the same
        // and no second Checkpoint sound plays.
        Grab("left", () => Left.Shoulder.position + new Vector3(0f, 0.5f, 0f));
        Run("release left", "wait 30");
        Assert.Equal(-2.5f, MountainMapManager.Instance.CheckpointsHeights[1], 3);
        Assert.Equal(1, Count(Log, "Sound: Checkpoint"));
    }

    [Fact]
    public void NumberKeysUseTheStartingItems()
    {
        Run("wait 2");
        // Keys 1 and 3 use the first and third starting items: together they take the left hand
        // from 10 to 100 and common stamina from 50 to 75, and they raise the maximum to 125.
        Stamina.CommonStamina = 50f;
        Stamina.LeftHandStamina = 10f;
        Run("press 1", "release 1", "press 3", "release 3", "wait 1");
        Assert.Equal(75f, Stamina.CommonStamina);
        Assert.Equal(100f, Stamina.LeftHandStamina);
        Assert.Equal(125f, Stamina.MaxCommonStamina);
        Assert.Equal(2, Count(Log, "Sound: ItemUse"));
        string screen = Screen();
        Assert.DoesNotContain("image SlotMagnesium", screen);
        Assert.DoesNotContain("sprite BackpackMagnesium", screen);

        // Magnesium is now used up, and Lano (key 4) and the helmet (key 5) cannot be used, so no
        // further ItemUse sound plays.
        Run("press 1", "press 4", "press 5", "wait 1");
        Assert.Contains("No Magnesium available.", Log);
        Assert.Contains("Lano is only visual and cannot be used.", Log);
        Assert.Contains("Helmet is passive and cannot be manually used.", Log);
        Assert.Equal(2, Count(Log, "Sound: ItemUse"));

        // The helmet has no count: using it leaves it worn and its slot shown.
        Assert.True(Items.TryUseItem(ItemType.Helma));
        Assert.True(Items.HasItem(ItemType.Helma));
        Assert.Contains("image SlotHelma", Screen());
    }

    [Fact]
    public void OdsedkaRestsBothHandsAimingUntilTheNextGrab()
    {
        Run("wait 2");
        Grab("left", "Hold_0");
        Grab("right", "Hold_1");
        // Odsedka makes both holding hands aim, with neither climbing nor falling, and one second
        // raises common stamina from 50 to about 62.
        Stamina.CommonStamina = 50f;
        Run("press 2", "release 2", "wait 60");
        Assert.False(Climber.IsClimbing);
        Assert.False(Climber.IsFalling);
        Assert.Equal(HandState.Aiming, Left.State);
        Assert.Equal(HandState.Aiming, Right.State);
        Assert.Equal(62f, Stamina.CommonStamina, 0);

        // The next grab ends the effect, and while climbing, common stamina then stays flat for 30
        // frames.
        Grab("left", "Hold_2", 1);
        Assert.True(Climber.IsClimbing);
        Assert.False(Items.StatusEffects.OdsedkaActive);
        float stamina = Stamina.CommonStamina;
        Run("wait 30");
        Assert.Equal(stamina, Stamina.CommonStamina);
    }

    [Fact]
    public void AHandTakesAWorldItemAndRefusesOneAlreadyHeld()
    {
        Run("wait 2");
        // Grabbing the Lano item collects it instead of a hold: the object is hidden, the hand
        // goes back to aiming and the fourth collect sound plays.
        Grab("left", "Lano", 1);
        Assert.True(Items.HasItem(ItemType.Lano));
        Assert.False(Element("Lano").activeSelf);
        Assert.Equal(HandState.Aiming, Left.State);
        Assert.Equal(4, Count(Log, "Sound: ItemCollect"));

        // Magnesium is already held, so this pickup is refused and stays in the world, and the
        // hand holds bare rock there instead.
        Grab("right", "Magnesium", 1);
        Assert.Contains("Player already has Magnesium, pickup ignored.", Log);
        Assert.True(Element("Magnesium").activeSelf);
        Assert.Contains("Sound: GrabStoneBetter", Log);
        Assert.Equal(HandState.Holding, Right.State);
    }
}
