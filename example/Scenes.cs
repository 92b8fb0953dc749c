// The host's part: the game's scenes, built in code because Unity's scene files are not part of this
// project. Serialised private fields are set by reflection, as Unity's scene loader does.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void StartScreen()
    {
        new GameObject("Start Screen").AddComponent<StartScreen>();
    }

    public static void EndScreen()
    {
        new GameObject("GameData").AddComponent<GameData>();
        Hud();
        new GameObject("Title Button").AddComponent<titleButton>();
    }

    /// <summary>One level serves every level name: the past and the future are built at the same place
    /// and TimeSwitchBehavior moves the future 200 down when it starts.</summary>
    public static void Level()
    {
        int ground = LayerMask.NameToLayer("Ground");
        new GameObject("GameData").AddComponent<GameData>();
        GameObject fade = new GameObject("Fade");
        fade.AddComponent<MeshRenderer>().material.color = new Color(0, 0, 0, 1);
        fade.AddComponent<CameraFade>();
        Hud();

        Transform past = new GameObject("Past").transform;
        Box("Ground", past, -3, -0.5f, 18, 1, ground);
        Box("Wall", past, -12.5f, 10, 1, 20, ground);
        GameObject collectable = Box("Collectable", past, 2.5f, 1, 1, 1, 0, true);
        collectable.AddComponent<Collectable>();
        Point("Gem", collectable.transform, 0, 0);
        Box("Spikes", past, 13, -5.5f, 14, 1, 0).AddComponent<DeathObject>();

        GameObject platform = Box("Moving Platform", past, 7.5f, -0.25f, 2.5f, 0.5f, ground);
        platform.AddComponent<Rigidbody2D>().isKinematic = true;
        MovingPlatform mover = platform.AddComponent<MovingPlatform>();
        Set(mover, "speed", 2f);
        Set(mover, "_startPoint", Point("Platform Start", past, 7.5f, -0.25f));
        Set(mover, "_endPoint", Point("Platform End", past, 12.5f, -0.25f));
        Box("Platform Trigger", platform.transform, 0, 0.5f, 2.5f, 0.5f, 0, true).AddComponent<MovingPlatformTrigger>();

        Transform future = new GameObject("Future").transform;
        Box("Ground", future, 4, -0.5f, 32, 1, ground);
        Box("Wall", future, -12.5f, 10, 1, 20, ground);
        Box("Block", future, 4.5f, 1.5f, 1, 3, ground);
        GameObject door = Box("Door", future, -9, 1, 1, 2, 0, true);
        Set(door.AddComponent<DoorTransition>(), "door", Point("Door Panel", door.transform, 0, 0));
        GameObject futureSand = Point("Future Sand", future, 13, 0.5f).gameObject;
        futureSand.AddComponent<MeshRenderer>();

        GameObject emitter = Box("Sand Emitter", past, 12.75f, -0.75f, 0.5f, 0.5f, 0, true);
        AudioSource sandSound = emitter.AddComponent<AudioSource>();
        sandSound.clip = (AudioClip)Resources.Load("sand");
        sandSound.loop = true;
        CrossTimeSand sand = emitter.AddComponent<CrossTimeSand>();
        Set(sand, "_futureSand", futureSand);
        Set(sand, "_sandEmitter", emitter.GetComponent<BoxCollider2D>());
        Set(sand, "_pastSand", emitter.AddComponent<ParticleSystem>());

        GameObject player = new GameObject("Player");
        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        player.transform.position = new Vector3(0, 1.2f, 0);
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<CapsuleCollider2D>().size = new Vector2(1, 2);
        TestMovement movement = player.AddComponent<TestMovement>();
        movement.speed = 5;
        movement.jumpForce = 6;
        movement.jumpTime = 0.25f;
        movement.wallJumpTime = 0.15f;
        movement.checkradius = 0.2f;
        movement.whatIsGround = LayerMask.GetMask("Ground");
        movement.feetPos = Point("Feet", player.transform, 0, -1);
        movement.rightPos = Point("Right", player.transform, 0.6f, 0);
        movement.leftPos = Point("Left", player.transform, -0.6f, 0);
        movement.animator = player.AddComponent<Animator>();
        Point("Sprite", player.transform, 0, 0).gameObject.AddComponent<CharacterDirection>();

        Camera pastCamera = Point("Past Camera", null, 0, 0).gameObject.AddComponent<Camera>();
        Camera futureCamera = Point("Future Camera", null, 0, 0).gameObject.AddComponent<Camera>();
        GameObject overlay = new GameObject("Overlay");
        overlay.AddComponent<MeshRenderer>().material.color = new Color(1, 1, 1, 0);
        Point("Peek Frame", overlay.transform, 0, 0).gameObject.SetActive(false);

        GameObject switcher = new GameObject("Time Switch");
        TimeSwitchBehavior timeSwitch = switcher.AddComponent<TimeSwitchBehavior>();
        Set(timeSwitch, "_futureWorld", future.gameObject);
        Set(timeSwitch, "_pastWorld", past.gameObject);
        Set(timeSwitch, "_character", player);
        Set(timeSwitch, "_pastCamera", pastCamera);
        Set(timeSwitch, "_futureCamera", futureCamera);
        Set(timeSwitch, "_overlayTexture", new RenderTexture(256, 256, 0));
        Set(timeSwitch, "_overlay", overlay.transform);
        Set(timeSwitch, "_futureSongClip", Resources.Load("song-2"));
        Set(timeSwitch, "_pastSongClip", Resources.Load("song-1"));
        Set(timeSwitch, "_switchParticles", switcher.AddComponent<ParticleSystem>());

        GameObject background = new GameObject("Background");
        background.layer = LayerMask.NameToLayer("Background");
        ParallaxFollow parallax = background.AddComponent<ParallaxFollow>();
        Set(parallax, "_toFollow", player.transform);
        Set(parallax, "_followSpeed", 0.5f);

        GameObject tint = new GameObject("Tint");
        tint.AddComponent<MeshRenderer>();
        Set(tint.AddComponent<FadeOnEnable>(), "_fadeAmount", 0.6f);
        tint.SetActive(false);
        new GameObject("Tint Enabler").AddComponent<EnableOnAwake>().toEnable = tint;
    }

    private static void Hud()
    {
        GameObject hud = new GameObject("HUD");
        hud.AddComponent<CollectableDisplay>();
        foreach (string text in new[] { "CollectableText", "TimeText", "DeathText" })
        {
            Point(text, hud.transform, 0, 0).gameObject.AddComponent<Text>();
        }
    }

    private static Transform Point(string name, Transform parent, float x, float y)
    {
        Transform point = new GameObject(name).transform;
        point.SetParent(parent, false);
        point.localPosition = new Vector3(x, y, 0);
        return point;
    }

    /// <summary>A box collider of the given centre and size, drawn by a renderer.</summary>
    public static GameObject Box(string name, Transform parent, float x, float y, float width, float height, int layer, bool trigger = false)
    {
        GameObject box = Point(name, parent, x, y).gameObject;
        box.layer = layer;
        BoxCollider2D collider = box.AddComponent<BoxCollider2D>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = trigger;
        box.AddComponent<MeshRenderer>();
        return box;
    }

    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
