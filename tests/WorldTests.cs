/*
 * Integration tests that drive the game through the Game base. Each test lets the scene run a few
 * frames, then plays input commands (press, release, mouse, wait, slider, screen) or calls game
 * objects directly. It checks both object state and the text log the host writes. Hazards are
 * either built from the spawn manager's private prefab fields through Spawn, or come from the
 * spawner, which one test switches back on. Waits count frames, so the asserted timings and
 * positions depend on the scene's fixed layout.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 9 to 16: hazards, victory, options, sound, body visuals, debug aids, the rope, singletons.
/// </summary>
public class WorldTests : Game
{
    /// <summary>
    /// Reads the prefab from the spawn manager's private field of that name, instantiates it and
    /// calls Init before handing it back; a misspelt field name makes GetField return null and the
    /// read throws.
    /// </summary>
    private static FallingDangerScript Spawn(string prefab)
    {
        GameObject hazard = Object.Instantiate(Private<GameObject>(EnemySpawnManager.Instance, prefab));
        FallingDangerScript danger = hazard.GetComponent<FallingDangerScript>();
        danger.Init();
        return danger;
    }

    [Fact]
    public void HazardsComeWithAFlashingWarningThenMoveAndGo()
    {
        EnemySpawnManager.Instance.IsSpawningEnabled = true;
        int frames = 0;
        // Counts frames until the danger sound is logged, capped at 490 so a spawner that never
        // fires still ends the loop; the first spawn must fall between frame 360 and 481.
        for (; frames < 490 && !Log.Contains("Sound: Danger"); frames++)
            Run("wait 1");
        Assert.InRange(frames, 360, 481);
        FallingDangerScript danger = Object.FindFirstObjectByType<FallingDangerScript>();
        Vector2 spawn = danger.transform.position;
        // A hazard starts 10 units out on its travel axis: y for vertical ones, x otherwise, and
        // it shows no sprite while the warning runs.
        Assert.Equal(10f, danger.IsVertical ? spawn.y : spawn.x, 3);
        Assert.Null(danger.GetComponent<SpriteRenderer>().sprite);

        FlashingDanger warning = Object.FindFirstObjectByType<FlashingDanger>();
        Assert.Same(danger.transform, warning.transform.parent);
        List<GameObject> arrows = Private<List<GameObject>>(warning, "_flashObjects");
        HashSet<string> patterns = new HashSet<string>();
        // Each frame the arrows' active flags are joined into a string such as "101"; three or
        // more distinct strings over 50 frames show the arrows flash rather than stay fixed.
        for (int i = 0; i < 50; i++)
        {
            Run("wait 1");
            patterns.Add(string.Concat(arrows.Select(arrow => arrow.activeSelf ? "1" : "0")));
        }
        Assert.True(patterns.Count >= 3);

        Run("wait 20");
        // Unity's overloaded == makes a destroyed object compare equal to null, so this checks the
        // warning was destroyed; by now the hazard has its sprite, has played its move sound and
        // has moved.
        Assert.True(warning == null);
        Assert.Contains(danger.IsVertical ? "Sound: FallStone" : "Sound: Bird", Log);
        Assert.Equal(danger.sprite, danger.GetComponent<SpriteRenderer>().sprite);
        Assert.True(Vector2.Distance(spawn, danger.transform.position) > 0.5f);
        Run("wait 300");
        Assert.True(danger == null);
    }

    [Fact]
    public void AHitUsesUpTheHelmetFirstThenTakesThirtyPercent()
    {
        Run("wait 2");
        FallingDangerScript first = Spawn("_enemyStonePrefab");
        // Placing the hazard on the body anchor makes it hit within one frame; with the helmet
        // held, the helmet is spent instead of stamina and the hazard is destroyed.
        first.transform.position = Climber.BodyAnchor.position;
        Run("wait 1");
        Assert.Contains("Helmet absorbed hazard hit.", Log);
        Assert.False(Items.HasItem(ItemType.Helma));
        Assert.Equal(100f, Stamina.CommonStamina);
        Run("screen");
        Assert.DoesNotContain("SlotHelma", Log);
        Assert.True(first == null);

        FallingDangerScript second = Spawn("_enemyBirdPrefab");
        second.transform.position = Climber.BodyAnchor.position;
        Run("wait 1");
        // With no helmet left, the hit takes 100 down to 70, thirty percent.
        Assert.Equal(70f, Stamina.CommonStamina);
        Assert.Contains("Sound: Hit", Log);
    }

    [Fact]
    public void HazardsScrollOnTheirCrossAxisAndLeaveTheListOnceDestroyed()
    {
        Run("wait 2");
        FallingDangerScript stone = Spawn("_enemyStonePrefab");
        FallingDangerScript bird = Spawn("_enemyBirdPrefab");
        Vector2 stoneAt = stone.transform.position, birdAt = bird.transform.position;
        MountainMapManager map = MountainMapManager.Instance;
        // A shift of (1, -2) moves the vertical stone only in x and the horizontal bird only in y,
        // the axis across each one's travel.
        map.MoveElements(new Vector2(1f, -2f));
        Assert.Equal(stoneAt + new Vector2(1f, 0f), (Vector2)stone.transform.position);
        Assert.Equal(birdAt + new Vector2(0f, -2f), (Vector2)bird.transform.position);

        // Destroy takes effect at the end of the frame, so one frame passes before MoveElements,
        // after which only the bird remains in the list.
        Object.Destroy(stone.gameObject);
        Run("wait 1");
        map.MoveElements(Vector2.zero);
        Assert.Equal(new[] { bird }, map.DangerObjects);
    }

    [Fact]
    public void ElementsTilesAndMasksWrapWithinTheirBands()
    {
        Run("wait 2");
        MountainMapManager map = MountainMapManager.Instance;
        // Hold_0 starts at x -0.6, so a -10 shift leaves -10.6, which wraps by one map width; the
        // first mask wraps from -12 by 20. Every tile must stay within -20 to 20 on both axes.
        map.MoveElements(new Vector2(-10f, -12f));
        Assert.Equal(-0.6f - 10f + map.Width, Element("Hold_0").transform.position.x, 3);
        Assert.Equal(-12f + 20f, map.MountainEdgeMasks[0].transform.position.y, 3);
        foreach (SpriteRenderer tile in map.GetComponentsInChildren<SpriteRenderer>())
        {
            Assert.InRange(tile.transform.position.x, -20f, 20f);
            Assert.InRange(tile.transform.position.y, -20f, 20f);
        }
    }

    [Fact]
    public void GrabbingTheLadderPlaysTheComicOnce()
    {
        Run("wait 2");
        Transform ladder = Element("Ladder").transform;
        ClimbUntil(() => Vector2.Distance(ladder.position, Climber.LeftHand.Shoulder.position) < 1.6f);
        // Grabs with whichever hand is not already holding, then waits 60 frames for the comic to
        // begin.
        Grab(Climber.LeftHand.IsHolding ? "right" : "left", "Ladder", 60);
        VictoryComicSequenceController comic = VictoryComicSequenceController.Instance;
        Assert.Equal(1f, comic.FadeBlack.color.a);
        Assert.InRange(comic.Panel1.color.a, 0.01f, 0.99f);
        Assert.Equal(0f, comic.panel1Text.color.a);

        // After 420 more frames every panel and caption is fully shown; grabbing the ladder again
        // must not log the sequence a second time.
        Run("wait 420");
        foreach (UnityEngine.UI.Graphic graphic in new UnityEngine.UI.Graphic[] { comic.Panel1, comic.Panel2, comic.Panel3, comic.panel1Text, comic.panel2Text, comic.panel3Text })
            Assert.Equal(1f, graphic.color.a);
        Grab(Climber.LeftHand.IsHolding ? "right" : "left", "Ladder", 1);
        Assert.Equal(1, Count(Log, "playing victory sequence"));
        Assert.Equal(1f, comic.Panel3.color.a);
    }

    [Fact]
    public void EscapeTogglesOptionsWhoseSlidersSetTheVolumes()
    {
        // Before escape opens the options, a slider command only reports that the slider is
        // missing; the screen then lists the default volumes 0.22 and 0.60.
        Run("wait 2", "slider Music 0.5");
        Assert.Contains("No slider Music on screen.", Log);
        Run("press escape", "release escape", "wait 1", "screen");
        Assert.Contains("slider Music: value 0.22", Log);
        Assert.Contains("slider SFX: value 0.60", Log);

        // An SFX value of 1.5 is clamped to 1.
        Run("slider Music 0.5", "slider SFX 1.5", "screen");
        Assert.Equal(0.5f, AudioManager.Instance.MusicVolume);
        Assert.Equal(1f, AudioManager.Instance.SFXVolume);
        Assert.Contains("playing Music_1, volume 0.50", Log);

        // Escape closes the options again, so the slider command fails and the SFX volume stays at
        // 1.
        Run("press escape", "release escape", "wait 1", "slider SFX 0.1");
        Assert.Equal(2, Count(Log, "No slider"));
        Assert.Equal(1f, AudioManager.Instance.SFXVolume);
    }

    [Fact]
    public void EffectsTakeTheFirstFreeOfEightChannelsAndDropTheRest()
    {
        Run("wait 40");
        AudioManager audio = AudioManager.Instance;
        int before = Count(Log, "Sound: ");
        // Nine requests against eight channels: only eight log a sound. After 31 frames the
        // channels are free again, and both the GrabStone and GrabStone_2 clip names appear.
        for (int i = 0; i < 9; i++)
            audio.PlaySFX("GrabStone");
        Assert.Equal(before + 8, Count(Log, "Sound: "));
        Run("wait 31");
        for (int i = 0; i < 8; i++)
            audio.PlaySFX("GrabStone");
        Assert.Contains("Sound: GrabStone,", Log);
        Assert.Contains("Sound: GrabStone_2,", Log);

        audio.PlaySFX("Nope");
        Assert.Contains("Error: No such clipname as Nope", Log);
        // Setters clamp volumes into 0 to 1.
        audio.MusicVolume = 2f;
        audio.SFXVolume = -1f;
        Assert.Equal(1f, audio.MusicVolume);
        Assert.Equal(0f, audio.SFXVolume);
    }

    [Fact]
    public void ArmsHandsFeetAndBackpackFollowTheHands()
    {
        Run("wait 2");
        Grab("left", "Hold_0", 60);
        HandController hand = Climber.LeftHand;
        Vector2 target = hand.Target.position, shoulder = hand.Shoulder.position;
        Vector2 elbow = Climber.GetComponentsInChildren<SimpleElbowIK>().First(e => e.HandTarget == hand.Target).transform.position;
        // Both arm segments are 0.75 long, so the elbow sits 0.75 from shoulder and hand.
        Assert.Equal(0.75f, Vector2.Distance(shoulder, elbow), 3);
        Assert.Equal(0.75f, Vector2.Distance(elbow, target), 3);

        LimbSegmentVisual forearm = Climber.GetComponentsInChildren<LimbSegmentVisual>().First(l => l.endPoint == hand.Target);
        // The forearm sprite is centred between elbow and hand and stretched to its maximum visual
        // length; the hand sprite sits on the target, turned along the elbow-to-hand angle in
        // degrees.
        Assert.Equal((elbow + target) / 2f, (Vector2)forearm.transform.position);
        Assert.Equal(forearm.MaxVisualLength, forearm.transform.localScale.x, 3);

        Transform sprite = Climber.GetComponentsInChildren<HandVisualRotator>().First(r => r.HandTarget == hand.Target).transform;
        Assert.Equal(target, (Vector2)sprite.position);
        Assert.Equal(Mathf.Atan2(target.y - elbow.y, target.x - elbow.x) * Mathf.Rad2Deg, sprite.localEulerAngles.z, 2);

        FootTargetFollower foot = Climber.GetComponentsInChildren<FootTargetFollower>().First(f => f.HandTarget == hand.Target);
        // A foot may trail its hip by up to its maximum distance plus one step threshold; the
        // first FollowTransform under the item controller sits on the body anchor.
        Assert.True(Vector2.Distance(foot.transform.position, foot.Hip.position) <= foot.MaxDistanceFromHip + foot.StepThreshold);
        Assert.Equal(Climber.BodyAnchor.position, Climber.GetComponentInParent<PlayerItemController>().GetComponentsInChildren<FollowTransform>()[0].transform.position);

        Run("release left", "wait 1");
        Assert.Equal("OpenHand", hand.handSpriteRenderer.sprite.name);
    }

    [Fact]
    public void ClimbDeltasAreLoggedAndGizmosDrawTheBands()
    {
        Run("wait 2", "screen");
        Assert.Contains("gizmo wire cube at (0.00, 5.50, 0.00) size (20.00, 17.00, 0.10), colour (0.00, 1.00, 0.00, 1.00)", Log);
        Assert.Contains("gizmo line (-10.00, 6.00, 0.00) to (10.00, 6.00, 0.00), colour (1.00, 0.65, 0.00, 1.00)", Log);
        Assert.Contains("gizmo wire cube at (0.00, 0.00, 0.00) size (20.00, 20.00, 0.10), colour (0.00, 0.00, 1.00, 1.00)", Log);
        Grab("left", "Hold_0", 1);
        // The delta is logged with two decimals per axis.
        Assert.Matches(@"Climb delta: \(-?\d\.\d\d, -?\d\.\d\d\)", Log);
    }

    [Fact]
    public void TheRopeMakesGrabsFreeAndStopsFalls()
    {
        Run("wait 2");
        // With the rope in use, two grabs leave stamina at 100, and letting go with both hands
        // leaves the climber climbing instead of falling.
        Items.UseItem(ItemType.Lano);
        Grab("left", "Hold_0");
        Grab("right", "Hold_1");
        Assert.Equal(100f, Stamina.CommonStamina);
        Run("release left", "release right", "wait 5");
        Assert.False(Climber.IsFalling);
        Assert.True(Climber.IsClimbing);
    }

    [Fact]
    public void ASecondManagerDestroysItselfAndQuittingClearsInstance()
    {
        Run("wait 2");
        AudioManager first = AudioManager.Instance;
        // A manager added while another exists destroys itself within one frame and leaves the
        // first as Instance; Host.Quit then clears the static instances, before Dispose quits
        // again.
        AudioManager second = new GameObject("AudioManager 2").AddComponent<AudioManager>();
        Run("wait 1");
        Assert.True(second == null);
        Assert.Same(first, AudioManager.Instance);
        Host.Quit();
        Assert.Null(AudioManager.Instance);
        Assert.Null(StaminaSystem.Instance);
    }
}
