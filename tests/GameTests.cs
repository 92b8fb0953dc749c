/*
 * Plays the game's scenes without a screen through Host and checks positions, velocities, sounds,
 * overlay alphas, HUD text and scene names. Each test passes Host.Play lines such as "30 right
 * Jump", a count followed by input names, then asserts. Level and Load bring a test to a settled
 * first scene. WaitFor and Apex step the game one line at a time while sampling state. The helper
 * properties look objects up by name on each read, so after a scene reload they find the new
 * objects.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The stand-in's engine is static: one test at a time, each from a clean engine (Host.Boot).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static Transform Player => GameObject.Find("Player").transform;
    private static TestMovement Movement => Object.FindObjectOfType<TestMovement>();
    private static Transform Platform => GameObject.Find("Moving Platform").transform;
    private static string Scene => SceneManager.GetActiveScene().name;

    /// <summary>From the start screen into the first level, faded in and landed.</summary>
    private static void Level()
    {
        Host.Boot();
        Host.Play("1 Submit");
        Host.Play("60");
    }

    /// <summary>
    /// Starts straight in the named scene, skipping the start screen, then idles 60 lines so its
    /// start-up settles before the test acts.
    /// </summary>
    private static void Load(string scene)
    {
        Host.Boot();
        SceneManager.LoadScene(scene);
        Host.Play("60");
    }

    /// <summary>
    /// Checks the condition before each of at most lines plays of line and stops as soon as it
    /// holds, so the game is left right after the change; the closing assert fails the test if it
    /// still does not hold after all of them.
    /// </summary>
    private static void WaitFor(Func<bool> condition, string line = "1", int lines = 600)
    {
        for (int i = 0; i < lines && !condition(); i++)
        {
            Host.Play(line);
        }
        Assert.True(condition());
    }

    /// <summary>
    /// The height right after the jump line counts too, and the 90 idle lines give the body time to
    /// rise and come back down. Callers subtract 1, the resting centre height, to get the jump
    /// height: a body 2 tall standing on y 0 has its centre at 1.
    /// </summary>
    private static float Apex(Transform body, string jump)
    {
        Host.Play(jump);
        float top = body.position.y;
        for (int i = 0; i < 90; i++)
        {
            Host.Play("1");
            top = Math.Max(top, body.position.y);
        }
        return top;
    }

    /// <summary>
    /// The ?. only covers a missing object, and then the result is null; callers that read
    /// isPlaying or volume on that null throw instead of failing an assert.
    /// </summary>
    private static AudioSource Sound(string name) => GameObject.Find(name)?.GetComponent<AudioSource>();
    /// <summary>
    /// The MeshRenderer stub makes a white material on its first read, so a renderer that was never
    /// tinted reads alpha 1 here.
    /// </summary>
    private static float Alpha(string name) => GameObject.Find(name).GetComponent<MeshRenderer>().material.color.a;
    private static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void StartScreenSubmitLoadsTheFirstLevel()
    {
        Host.Boot();
        // Five idle lines without Submit must leave the start screen in place.
        Host.Play("5");
        Assert.Equal("StartScreen", Scene);
        Host.Play("1 Submit");
        Assert.Equal("Level Really 1", Scene);
    }

    [Fact]
    public void WalkingMovesAndFacesThePlayerWithTheWalkingSound()
    {
        Level();
        Host.Play("30 right");
        Assert.InRange(Player.position.x, 2, 3);
        Assert.Equal(-1, GameObject.Find("Sprite").transform.localScale.x);
        Assert.True(Sound("walking").isPlaying && Sound("walking").volume > 0.5f);
        Host.Play("5 left");
        Assert.Equal(1, GameObject.Find("Sprite").transform.localScale.x);
    }

    [Fact]
    public void HoldingJumpJumpsHigherOnceAndLandsWithASound()
    {
        Level();
        float tapped = Apex(Player, "1 Jump") - 1;
        // Holding Jump for 20 lines must rise more than a unit above a one-line tap, which stays
        // between 1 and 2.5.
        float held = Apex(Player, "20 Jump") - 1;
        Assert.InRange(tapped, 1, 2.5);
        Assert.True(held > tapped + 1);

        Host.Play("1 Jump");
        Host.Play("15");
        // A second Jump 15 lines into the air must not start a new full jump, so the upward speed
        // stays below 5.
        Host.Play("1 Jump");
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y < 5);
        WaitFor(() => Movement.isGrounded);
        // The landing sound is checked two lines after isGrounded turns true, which gives it time
        // to start.
        Host.Play("2");
        Assert.True(Sound("landing").isPlaying);
    }

    [Fact]
    public void CoyoteTimeAllowsAJumpJustAfterLeavingTheLedge()
    {
        Level();
        Host.Play("55 right");
        // Riding until the platform is past 11.5, then walking right until the player is no longer
        // grounded, puts the player just off the ledge; the Jump 5 lines later must still give an
        // upward speed above 5.
        WaitFor(() => Platform.position.x > 11.5);
        WaitFor(() => !Movement.isGrounded, "1 right");
        Host.Play("5 right");
        Host.Play("1 right Jump");
        Assert.True(Player.GetComponent<Rigidbody2D>().velocity.y > 5);
    }

    [Fact]
    public void WallSlidesSlowlyAndWallJumpsAway()
    {
        Level();
        Host.Play("150 left");
        // After 150 lines left the player is against the left wall, and jumping into it must leave
        // isWalled set.
        Host.Play("20 left Jump");
        Assert.True(Movement.isWalled);
        WaitFor(() => Player.GetComponent<Rigidbody2D>().velocity.y < 0, "1 left");
        Vector3 sliding = Player.position;
        Host.Play("30 left");
        // Over the 30 lines of sliding the drop must be more than 0.01 and less than 0.3, so the
        // player moves down slowly but is not stuck.
        Assert.InRange(sliding.y - Player.position.y, 0.01, 0.3);
        Host.Play("1 left");
        Host.Play("10 left Jump");
        // The wall jump must move the player more than 0.5 away from the wall and end above where
        // the slide was measured.
        Assert.True(Player.position.x > sliding.x + 0.5 && Player.position.y > sliding.y);
    }

    [Fact]
    public void PlatformGoesBackAndForthCarryingThePlayer()
    {
        Level();
        Host.Play("58 right");
        WaitFor(() => Platform.position.x > 11.5);
        // Waiting for the platform to go out past 11.5 and back below 8.6 times the measurement so
        // that the platform is heading right again, which the 1 to 2 gain below asserts.
        WaitFor(() => Platform.position.x < 8.6);
        WaitFor(() => Player.position.x > Platform.position.x - 0.5, "1 right", 60);
        float player = Player.position.x, platform = Platform.position.x;
        Host.Play("40");
        Assert.True(Movement.isGrounded);
        Assert.InRange(Platform.position.x - platform, 1, 2);
        // The player's own shift minus the platform's shift must stay within 0.1, so a standing
        // player is carried with the platform.
        Assert.InRange(Player.position.x - player - (Platform.position.x - platform), -0.1, 0.1);
    }

    [Fact]
    public void SwitchMovesThePlayerBetweenErasWithCamerasAndSongs()
    {
        Level();
        Host.Play("1 Switch");
        // The future era lies 200 below the past one: the player rests at y 1 in the past and at
        // -199 after switching.
        Assert.Equal(-199, Player.position.y, 1);
        Assert.Equal(1, GameObject.Find("Future Camera").GetComponent<Camera>().depth);
        Host.Play("60");
        Assert.Equal(1, Sound("song-2").volume);
        Assert.Equal(0, Sound("song-1").volume);

        Host.Play("1 Switch");
        Assert.Equal(1, Player.position.y, 1);
        Assert.Equal(1, GameObject.Find("Past Camera").GetComponent<Camera>().depth);
        Host.Play("60");
        Assert.Equal(0, Sound("song-2").volume);
    }

    [Fact]
    public void SwitchIsRefusedWhereTheOtherEraIsBlockedAndTheEraStays()
    {
        Level();
        // 54 lines right reach a spot where the other era is blocked; the 54 lines left at the end
        // go back to a free spot where switching works.
        Host.Play("54 right");
        Host.Play("1 Switch");
        Host.Play("3");
        Assert.Equal(1, Player.position.y, 1);
        Assert.True(Sound("fail-to-switch").isPlaying);
        Assert.True(Alpha("Overlay") > 0);
        Host.Play("60");
        Assert.Equal(0, Alpha("Overlay"));

        Host.Play("54 left");
        Host.Play("1 Switch");
        Assert.Equal(-199, Player.position.y, 1);
    }

    [Fact]
    public void PeekFadesTheOverlayInWhileStandingStill()
    {
        Level();
        Host.Play("30 right Peek");
        // Peek held while walking leaves the overlay clear; only Peek held while standing still
        // fades it to 0.3.
        Assert.Equal(0, Alpha("Overlay"));
        Host.Play("30 Peek");
        Assert.Equal(0.3f, Alpha("Overlay"), 3);
        Assert.NotNull(GameObject.Find("Peek Frame"));
        Assert.True(Sound("peek mode").volume > 0);
        Host.Play("30");
        Assert.Equal(0, Alpha("Overlay"));
        Assert.Null(GameObject.Find("Peek Frame"));
    }

    [Fact]
    public void FutureSandShowsOnlyWhileThePastEmitterIsFree()
    {
        Level();
        ParticleSystem pastSand = GameObject.Find("Sand Emitter").GetComponent<ParticleSystem>();
        Assert.NotNull(GameObject.Find("Future Sand"));
        Assert.True(pastSand.isPlaying);
        // Once the platform is past 11.5 the future sand is gone and the past emitter has stopped,
        // and both come back when the platform returns below 10.
        WaitFor(() => Platform.position.x > 11.5);
        Assert.Null(GameObject.Find("Future Sand"));
        Assert.False(pastSand.isPlaying);
        WaitFor(() => Platform.position.x < 10);
        Assert.NotNull(GameObject.Find("Future Sand"));
    }

    [Fact]
    public void CollectableIsPickedUpCountedAndGone()
    {
        Level();
        // The extra idle line gives the collectable time to be removed after it is counted.
        WaitFor(() => GameData.Instance.collectables == 1, "1 right", 60);
        Host.Play("1");
        Assert.Null(GameObject.Find("Collectable"));
        Assert.True(Sound("pickup-sure").isPlaying);
        Host.Play("60 right");
        // Walking on for 60 more lines must not count the collectable a second time.
        Assert.Equal(1, GameData.Instance.collectables);
    }

    [Fact]
    public void HudShowsTotalsAndTheTimerStopsOnTheEndScreen()
    {
        Level();
        Host.Play("40 right");
        Host.Play("100");
        Assert.Equal("Collectables: 1", Text("CollectableText"));
        // The HUD shows the time cut down to whole seconds, and the collectable passed while
        // walking right is already counted.
        Assert.Equal("Time: " + (int)GameData.Instance.time, Text("TimeText"));
        Assert.Equal("Time: 3", Text("TimeText"));
        Assert.Equal("Deaths: 0", Text("DeathText"));

        SceneManager.LoadScene("endScreen");
        Host.Play("2");
        Assert.Equal("Time: 3", Text("TimeText"));
        Host.Play("120");
        // On the end screen the time text must stay at 3 through 120 more lines, so the timer has
        // stopped.
        Assert.Equal("Time: 3", Text("TimeText"));
        Assert.Equal("Collectables: 1", Text("CollectableText"));
    }

    [Fact]
    public void DeathCountsOnceFreezesFadesAndReloadsKeepingTotals()
    {
        Level();
        GameData kept = GameData.Instance;
        WaitFor(() => kept.deaths == 1, "1 right");
        // At the death, time is frozen by setting the timeScale to 0.
        Assert.Equal(0, Time.timeScale);
        Host.Play("60");
        Assert.Equal(1, kept.deaths);
        Assert.True(Alpha("Fade") > 0.2f);
        // The respawned player stands exactly at x 0, which marks the reloaded level.
        WaitFor(() => Player.position.x == 0, "1", 200);
        Host.Play("1");
        Assert.Equal("Level Really 1", Scene);
        Assert.Equal(1, Time.timeScale);
        // The reload must keep the one GameData object with its totals, and must not add a second
        // one.
        Assert.Single(Object.FindObjectsOfType<GameData>());
        Assert.Same(kept, GameData.Instance);
        Assert.Equal(1, kept.collectables);
        Assert.Equal(1, kept.deaths);
    }

    [Fact]
    public void DoorSlidesOpenFadesAndLoadsTheNextLevel()
    {
        Load("Level 4");
        Host.Play("1 Switch");
        // In Level 4, switching and then walking left reaches the door, which stops all movement.
        WaitFor(() => Movement.stopAllMovement, "1 left");
        Host.Play("60");
        Assert.True(GameObject.Find("Door Panel").transform.localPosition.x < -0.5f);
        Assert.True(Alpha("Fade") > 0);
        WaitFor(() => Scene != "Level 4", "1", 300);
        Assert.Equal("endScreen", Scene);
    }

    [Fact]
    public void TitleButtonGoesBackToTheStartScreen()
    {
        Load("endScreen");
        Host.Play("click");
        Assert.Equal("StartScreen", Scene);
    }

    [Fact]
    public void EveryLevelFadesInWithTimeRestored()
    {
        Host.Boot();
        // Time is frozen before the first level loads, to show that loading a level sets the
        // timeScale back to 1.
        Time.timeScale = 0;
        Host.Play("1 Submit");
        Host.Play("1");
        Assert.Equal(1, Time.timeScale);
        // The fade starts fully opaque and is clear after 90 lines.
        Assert.Equal(1, Alpha("Fade"));
        Host.Play("90");
        Assert.Equal(0, Alpha("Fade"));
    }

    [Fact]
    public void BackgroundFollowsAtHalfSpeedBehindTheLevel()
    {
        Level();
        Host.Play("30 right");
        Vector3 background = GameObject.Find("Background").transform.position;
        // The background moves at half the player's x and sits at z 100.
        Assert.Equal(Player.position.x * 0.5f, background.x, 3);
        Assert.Equal(100, background.z);
    }

    [Fact]
    public void TintIsEnabledOnAwakeAndFadesToItsAmount()
    {
        Level();
        Assert.Equal(0.6f, Alpha("Tint"), 3);
    }

    [Fact]
    public void OneShotsAreCleanedUpAndSongsFade()
    {
        Level();
        Host.Play("1 Jump");
        Host.Play("1");
        Assert.True(Sound("bloop").isPlaying);
        Host.Play("30");
        // The "bloop" object made for the jump sound is removed within 30 lines after it plays.
        Assert.Null(GameObject.Find("bloop"));

        Host.Play("1 Switch");
        Host.Play("10");
        // Ten lines after a switch, the new song is still part way through its fade-in, while the
        // old one is already silent.
        Assert.InRange(Sound("song-2").volume, 0.1, 0.9);
        Assert.Equal(0, Sound("song-1").volume);
    }

    [Fact]
    public void PlayerMovementWalksJumpsBonksAndRides()
    {
        Host.Boot();
        Rigidbody2D floor = Scenes.Box("Floor", null, 0, -0.5f, 40, 1, 0).AddComponent<Rigidbody2D>();
        // As a kinematic body, Step moves the floor by its velocity with no gravity, so setting
        // its velocity later turns it into a moving platform.
        floor.isKinematic = true;
        Scenes.Box("Ceiling", null, 0, 3.5f, 4, 1, 0);
        GameObject body = new GameObject("Body");
        // NameToLayer looks in Engine.layerNames, so the Player layer must be one of the host's
        // layer names.
        body.layer = LayerMask.NameToLayer("Player");
        body.transform.position = new Vector3(0, 1, 0);
        body.AddComponent<Rigidbody2D>();
        // A capsule 2 tall, centred at y 1, starts with its bottom on y 0.
        body.AddComponent<CapsuleCollider2D>().size = new Vector2(1, 2);
        PlayerMovement movement = body.AddComponent<PlayerMovement>();
        movement.gravity = 40;
        Host.Play("10");

        Host.Play("30 Jump");
        // After 30 lines of holding Jump under the ceiling, the body is back at rest near y 1.
        Assert.Equal(1, body.transform.position.y, 1);
        Host.Play("30 right");
        Assert.InRange(body.transform.position.x, 4, 6);
        Host.Play("1 Jump");
        // Jumping plays its sound on a new object named "One shot audio".
        Assert.True(Sound("One shot audio").isPlaying);
        Host.Play("90");
        float tapped = Apex(body.transform, "1 Jump") - 1;
        float held = Apex(body.transform, "12 Jump") - 1;
        Assert.True(held > tapped + 1);

        floor.velocity = new Vector2(2, 0);
        float x = body.transform.position.x;
        Host.Play("30");
        // The floor moves at 2 units per second, so the body riding it must be carried about 1
        // unit over the 30 lines.
        Assert.Equal(1, body.transform.position.x - x, 1);

        // Off the platform, in the air, its speed is no longer added.
        Host.Play("2 Jump");
        Host.Play("5");
        x = body.transform.position.x;
        Host.Play("5");
        Assert.Equal(x, body.transform.position.x, 2);
    }
}
