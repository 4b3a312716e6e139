using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as Unity's loader would from the scene file, and loads it.
/// Art and sounds are blank placeholders, each named.
/// </summary>
public static class Scene
{
    public const int GripLayer = 8;
    public const int ItemLayer = 9;
    public const float HoldSpacing = 0.8f;
    public const int HoldCount = 22;

    public static void Load()
    {
        List<GameObject> roots = new List<GameObject>();

        GameObject camera = Make("Main Camera", null, 0f, 0f, roots);
        camera.transform.position = new Vector3(0f, 0f, -10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographicSize = 5f;

        // Holds, items, the ladder and art for the level
        GripData jug = ScriptableObject.CreateInstance<GripData>();
        jug.name = "Jug";
        GripData rawRock = ScriptableObject.CreateInstance<GripData>();
        rawRock.name = "RawRock";
        rawRock.AttachCostCommon = 10f;
        rawRock.HandDrainPerSecond = 6f;

        GameObject level = Make("Level", null, 0f, 0f, roots);
        for (int i = 0; i < HoldCount; i++)
        {
            // Left and right holds take turns, each HoldSpacing above the one before.
            GameObject hold = Make("Hold_" + i, level, i % 2 == 0 ? -0.6f : 0.6f, 1.4f + HoldSpacing * i);
            Draw(hold, "Hold");
            Collide(hold, GripLayer, 0.2f);
            hold.AddComponent<Grip>().Data = jug;
        }
        Pickup(level, "Lano", ItemType.Lano, -1.3f, 0.5f);
        Pickup(level, "Magnesium", ItemType.Magnesium, 1.3f, 0.5f);
        GameObject ladder = Make("Ladder", level, 0f, 1.4f + HoldSpacing * HoldCount);
        Draw(ladder, "Ladder");
        Collide(ladder, ItemLayer, 0.5f);
        ladder.AddComponent<VictoryTrigger>();

        float[] checkpointHeights = { -3f, 6f, 14f };
        List<GameObject> checkpoints = new List<GameObject>();
        foreach (float height in checkpointHeights)
        {
            GameObject checkpoint = Make("Checkpoint_" + checkpoints.Count, null, 0f, height, roots);
            Draw(checkpoint, "CheckpointFlag");
            checkpoints.Add(checkpoint);
        }
        GameObject leftEdge = Make("MountainEdgeMask_Left", null, -7f, 0f, roots);
        Draw(leftEdge, "EdgeMask");
        GameObject rightEdge = Make("MountainEdgeMask_Right", null, 7f, 0f, roots);
        Draw(rightEdge, "EdgeMask");
        GameObject farLayer = Make("ParallaxFar", null, 0f, 0f, roots);
        Draw(farLayer, "FarPeaks");
        GameObject nearLayer = Make("ParallaxNear", null, 0f, 0f, roots);
        Draw(nearLayer, "NearRidge");

        // Managers
        AudioManager audio = Make("AudioManager", null, 0f, 0f, roots).AddComponent<AudioManager>();
        audio._musicClips.Add(Clip("Music_1", 90f));
        audio._musicClips.Add(Clip("Music_2", 90f));
        foreach (string clip in new[] { "Danger", "FallStone", "Bird", "Hit", "GrabStone", "GrabStoneBetter", "NoStamina", "ItemCollect", "ItemUse", "Checkpoint" })
            audio.sfxClips.Add(new AudioManager.NamedClip { name = clip, clip = Clip(clip, 0.5f) });
        audio.sfxClips.Add(new AudioManager.NamedClip { name = "GrabStone", clip = Clip("GrabStone_2", 0.5f) });

        MountainMapManager map = Make("MountainMapManager", null, 0f, 0f, roots).AddComponent<MountainMapManager>();
        map.Width = 20f;
        Set(map, "_backgroundSprite", Art("Rock", 10f));
        map.LevelParents.Add(level);
        map.CheckpointsHeights.AddRange(checkpointHeights);
        map.CheckpointObjects.AddRange(checkpoints);
        map.MountainEdgeMasks.Add(leftEdge);
        map.MountainEdgeMasks.Add(rightEdge);

        Parallax parallax = Make("Parallax", null, 0f, 0f, roots).AddComponent<Parallax>();
        parallax.parallaxLayers = new List<Transform> { farLayer.transform, nearLayer.transform };
        parallax.parallaxScales = new List<float> { 0.5f, 1f };

        EnemySpawnManager spawner = Make("EnemySpawnManager", null, 0f, 0f, roots).AddComponent<EnemySpawnManager>();
        Set(spawner, "_enemyStonePrefab", Hazard("Stone", true));
        Set(spawner, "_enemyBirdPrefab", Hazard("Bird", false));

        // Player
        GameObject player = Make("Player", null, 0f, 0f, roots);
        StaminaSystem stamina = player.AddComponent<StaminaSystem>();
        stamina.RawRockGripData = rawRock;
        PlayerStatusEffects status = player.AddComponent<PlayerStatusEffects>();
        ClimberController climber = player.AddComponent<ClimberController>();
        PlayerItemController items = player.AddComponent<PlayerItemController>();
        PlayerMountainConnector connector = player.AddComponent<PlayerMountainConnector>();
        MouseClimbingInput mouse = player.AddComponent<MouseClimbingInput>();
        ItemsUseInput keys = player.AddComponent<ItemsUseInput>();

        GameObject bodyAnchor = Make("BodyAnchor", player, 0f, 0f);
        GameObject groundPoint = Make("GroundPoint", player, 0f, -2.5f);
        GameObject body = Make("Body", player, 0f, 0f);
        body.tag = "Player";
        Draw(body, "Torso");
        Collide(body, 0, 0.5f);

        HandController[] hands = new HandController[2];
        for (int i = 0; i < 2; i++)
        {
            bool left = i == 0;
            string side = left ? "Left" : "Right";
            float sign = left ? -1f : 1f;
            GameObject shoulder = Make(side + "Shoulder", player, 0.3f * sign, 0.7f);
            GameObject rest = Make(side + "GroundedRest", player, 0.5f * sign, -0.4f);
            GameObject target = Make(side + "HandTarget", player, 0.5f * sign, -0.4f);
            GameObject handSprite = Make(side + "Hand", player, 0.5f * sign, -0.4f);
            HandController hand = target.AddComponent<HandController>();
            hand.IsLeftHand = left;
            hand.Target = target.transform;
            hand.BodyAnchor = bodyAnchor.transform;
            hand.Stamina = stamina;
            hand.GripMask = 1 << GripLayer;
            hand.itemMask = 1 << ItemLayer;
            hand.RawRockData = rawRock;
            hand.handSpriteRenderer = Draw(handSprite, "OpenHand");
            hand.openHandSprite = hand.handSpriteRenderer.sprite;
            hand.closedHandSprite = Art("ClosedHand", 0.3f);
            hand.Shoulder = shoulder.transform;
            hand.StatusEffects = status;
            hand.Climber = climber;
            hand.GroundedRestPoint = rest.transform;
            hands[i] = hand;

            SimpleElbowIK elbow = Make(side + "Elbow", player, 0.4f * sign, 0.1f).AddComponent<SimpleElbowIK>();
            elbow.Shoulder = shoulder.transform;
            elbow.HandTarget = target.transform;
            elbow.BendLeft = left;
            Limb(player, side + "UpperArm", shoulder.transform, elbow.transform);
            Limb(player, side + "Forearm", elbow.transform, target.transform);
            HandVisualRotator rotator = handSprite.AddComponent<HandVisualRotator>();
            rotator.Elbow = elbow.transform;
            rotator.HandTarget = target.transform;

            GameObject hip = Make(side + "Hip", player, 0.2f * sign, -1f);
            GameObject foot = Make(side + "Foot", player, 0.3f * sign, -2.3f);
            Draw(foot, "Foot");
            FootTargetFollower follower = foot.AddComponent<FootTargetFollower>();
            follower.Hip = hip.transform;
            follower.HandTarget = target.transform;
        }
        climber.LeftHand = items.LeftHand = connector.LeftHand = mouse.LeftHand = hands[0];
        climber.RightHand = items.RightHand = connector.RightHand = mouse.RightHand = hands[1];
        climber.BodyAnchor = bodyAnchor.transform;
        climber.StatusEffects = status;
        climber.Stamina = stamina;
        climber.Items = items;
        connector.PlayerGroundPoint = groundPoint.transform;
        mouse.MousePositionAction = Bind("<Mouse>/position");
        mouse.LeftHandAction = Bind("<Mouse>/leftButton");
        mouse.RightHandAction = Bind("<Mouse>/rightButton");
        mouse.Climber = climber;
        keys.Items = items;
        keys.UseItem1 = Bind("<Keyboard>/1");
        keys.UseItem2 = Bind("<Keyboard>/2");
        keys.UseItem3 = Bind("<Keyboard>/3");
        keys.UseItem4 = Bind("<Keyboard>/4");
        keys.UseItem5 = Bind("<Keyboard>/5");
        player.AddComponent<ClimbDeltaDebug>().ClimbCore = climber;

        GameObject backpack = Make("Backpack", player, 0f, 0f);
        backpack.AddComponent<FollowTransform>().Target = bodyAnchor.transform;
        BackpackSpriteDisplay backpackSprites = backpack.AddComponent<BackpackSpriteDisplay>();
        List<SpriteRenderer> slotSprites = new List<SpriteRenderer>();
        foreach (ItemType type in System.Enum.GetValues<ItemType>())
            slotSprites.Add(Draw(Make("Backpack" + type, backpack, -0.3f + 0.15f * slotSprites.Count, -0.2f), type.ToString()));
        Set(backpackSprites, "ItemSlotSprites", slotSprites);

        // UI
        GameObject canvas = Make("Canvas", null, 0f, 0f, roots);
        OptionsManager options = canvas.AddComponent<OptionsManager>();
        options.OptionsPanel = Make("OptionsPanel", canvas, 0f, 0f);
        options.OptionsPanel.AddComponent<Image>();
        Slider music = Make("Music", options.OptionsPanel, 0f, 0f).AddComponent<Slider>();
        music.onValueChanged.AddListener(value => AudioManager.Instance.MusicVolume = value);
        Slider sfx = Make("SFX", options.OptionsPanel, 0f, 0f).AddComponent<Slider>();
        sfx.onValueChanged.AddListener(value => AudioManager.Instance.SFXVolume = value);
        Set(options, "_musicSlider", music);
        Set(options, "_sfxSlider", sfx);

        GameObject staminaBar = Make("StaminaBar", canvas, 0f, 0f);
        StaminaBarUI bar = staminaBar.AddComponent<StaminaBarUI>();
        Slider barSlider = Make("StaminaSlider", staminaBar, 0f, 0f).AddComponent<Slider>();
        Set(bar, "_staminaSlider", barSlider);
        Set(bar, "_sliderFill", Make("StaminaFill", barSlider.gameObject, 0f, 0f).AddComponent<Image>());
        Set(bar, "_staminaColor", Color.green);
        Set(bar, "_lowStaminaColor", new Color(1f, 0f, 0f));
        Set(bar, "_staminaCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

        GameObject backpackUI = Make("BackpackUI", canvas, 0f, 0f);
        BackpackUIManager backpackImages = backpackUI.AddComponent<BackpackUIManager>();
        List<Image> slotImages = new List<Image>();
        List<Image> keyImages = new List<Image>();
        foreach (ItemType type in System.Enum.GetValues<ItemType>())
        {
            slotImages.Add(Make("Slot" + type, backpackUI, 0f, 0f).AddComponent<Image>());
            keyImages.Add(Make("Key" + (keyImages.Count + 1), backpackUI, 0f, 0f).AddComponent<Image>());
        }
        Set(backpackImages, "_itemSlotImage", slotImages);
        Set(backpackImages, "_keyBindImage", keyImages);

        GameObject inventory = Make("InventoryUIController", null, 0f, 0f, roots);
        InventoryUIController inventoryUI = inventory.AddComponent<InventoryUIController>();
        Set(inventoryUI, "UiDisplays", new List<BackpackUIManager> { backpackImages });
        Set(inventoryUI, "SpriteDisplays", new List<BackpackSpriteDisplay> { backpackSprites });

        VictoryComicSequenceController comic = Make("VictoryComic", canvas, 0f, 0f).AddComponent<VictoryComicSequenceController>();
        comic.FadeBlack = Make("FadeBlack", comic.gameObject, 0f, 0f).AddComponent<Image>();
        comic.FadeBlack.color = new Color(0f, 0f, 0f);
        comic.Panel1 = Make("Panel1", comic.gameObject, 0f, 0f).AddComponent<Image>();
        comic.Panel2 = Make("Panel2", comic.gameObject, 0f, 0f).AddComponent<Image>();
        comic.Panel3 = Make("Panel3", comic.gameObject, 0f, 0f).AddComponent<Image>();
        comic.panel1Text = Text(comic.gameObject, "Panel1Text", "The summit at last.");
        comic.panel2Text = Text(comic.gameObject, "Panel2Text", "The whole valley below.");
        comic.panel3Text = Text(comic.gameObject, "Panel3Text", "Time to climb down.");

        Host.Load(roots.ToArray());
    }

    /// <summary>
    /// A prefab, not loaded: the hazard shows its sprite only once it moves, after its warning.
    /// </summary>
    private static GameObject Hazard(string name, bool vertical)
    {
        GameObject hazard = Make(name, null, 0f, 0f);
        hazard.AddComponent<SpriteRenderer>();
        Collide(hazard, 0, 0.3f).isTrigger = true;
        FallingDangerScript danger = hazard.AddComponent<FallingDangerScript>();
        danger.IsVertical = vertical;
        danger.sprite = Art(name, 0.6f);
        danger.SpawnOffsetProb = AnimationCurve.Linear(0f, -1f, 1f, 1f);

        danger.WarningEffectPrefab = Make(name + "Warning", null, 0f, 0f);
        List<GameObject> arrows = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            GameObject arrow = Make("Arrow_" + i, danger.WarningEffectPrefab, vertical ? 0f : -0.5f * i, vertical ? -0.5f * i : 0f);
            Draw(arrow, "WarningArrow");
            arrows.Add(arrow);
        }
        Set(danger.WarningEffectPrefab.AddComponent<FlashingDanger>(), "_flashObjects", arrows);
        return hazard;
    }

    private static void Pickup(GameObject level, string name, ItemType type, float x, float y)
    {
        GameObject item = Make(name, level, x, y);
        Draw(item, name);
        Collide(item, ItemLayer, 0.2f);
        item.AddComponent<WorldItemPickup>().ItemType = type;
    }

    private static void Limb(GameObject player, string name, Transform start, Transform end)
    {
        GameObject segment = Make(name, player, 0f, 0f);
        Draw(segment, "Arm");
        LimbSegmentVisual limb = segment.AddComponent<LimbSegmentVisual>();
        limb.startPoint = start;
        limb.endPoint = end;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name, string text)
    {
        TextMeshProUGUI label = Make(name, parent, 0f, 0f).AddComponent<TextMeshProUGUI>();
        label.text = text;
        label.color = new Color(1f, 1f, 1f, 0f);
        return label;
    }

    private static GameObject Make(string name, GameObject parent, float x, float y, List<GameObject> roots = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent != null ? parent.transform : null;
        go.transform.localPosition = new Vector3(x, y, 0f);
        roots?.Add(go);
        return go;
    }

    private static SpriteRenderer Draw(GameObject go, string sprite)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = Art(sprite, 0.5f);
        return renderer;
    }

    private static CircleCollider2D Collide(GameObject go, int layer, float radius)
    {
        go.layer = layer;
        CircleCollider2D collider = go.AddComponent<CircleCollider2D>();
        collider.radius = radius;
        return collider;
    }

    /// <summary>
    /// A blank placeholder sprite, size units square.
    /// </summary>
    private static Sprite Art(string name, float size)
    {
        Sprite sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f / size);
        sprite.name = name;
        return sprite;
    }

    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    private static InputActionReference Bind(string binding) => InputActionReference.Create(new InputAction(binding: binding));

    /// <summary>
    /// Sets a private [SerializeField] field by name, as Unity's loader does.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
