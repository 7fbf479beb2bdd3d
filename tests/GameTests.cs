// Tests of the scripts in src/, each run as the example's host joins them: its scenes,
// input set, frames stepped and contacts reported. The engine's state is shared, so none run in parallel.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Program;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts with Load, which clears held input and sets the saved double jump before the
/// scene loads, so no test depends on input or saves left by an earlier one.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The static constructor runs before the first test uses the class, so the scenes are
    /// registered before any Load call asks for a scene index.
    /// </summary>
    static GameTests() => Scenes.Register();

    /// <summary>
    /// The component is looked up again on each use, so after a Load it reads the new scene's
    /// player and not one from an earlier scene.
    /// </summary>
    static PlayerController Controller => Player.GetComponent<PlayerController>();
    /// <summary>
    /// Reads a named bool parameter from the object's Animator, such as IsRunning or IsSinking.
    /// </summary>
    static bool Flag(GameObject obj, string name) => obj.GetComponent<Animator>().GetBool(name);
    /// <summary>
    /// The tests treat a green light on the trigger's first child as the sign that the trigger
    /// fired.
    /// </summary>
    static bool Green(string trigger) => Get(trigger).transform.GetChild(0).GetComponent<Light>().color == Color.green;
    /// <summary>
    /// True only when all three consecutive children starting at index from have non-kinematic
    /// rigidbodies; for example, from 1 checks children 1, 2 and 3 and leaves child 0 out.
    /// </summary>
    static bool Dropped(string parent, int from) => Enumerable.Range(from, 3).All(i => !Get(parent).transform.GetChild(i).GetComponent<Rigidbody>().isKinematic);

    /// <summary>Loads the scene with no input held and runs its first frame.</summary>
    static void Load(int index, int savedDoubleJump = 0)
    {
        // Buttons and axes are cleared before loading so that a value set by a previous test does
        // not reach the new scene's first frames.
        foreach (string button in new[] { "Jump", "Interact", "Escape" })
        {
            Input.SetButton(button, false);
        }
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        // The saved value is written before LoadScene, so the scene's scripts can read it as they
        // start; 1 grants the double jump.
        PlayerPrefs.SetInt("doublejump", savedDoubleJump);
        UnityEngine.SceneManagement.SceneManager.LoadScene(index);
        Step(2);
    }

    [Fact]
    public void IntroLoadsTheMenuOnceTheCameraIsSevenOrLess()
    {
        Load(0);
        // A size of 7.1 keeps the intro, while exactly 7 loads the menu, so the test pins the
        // comparison as seven or less rather than strictly less.
        Camera.main.orthographicSize = 7.1f;
        Step();
        Assert.Equal(0, Scene);
        Camera.main.orthographicSize = 7;
        Step();
        Assert.Equal(1, Scene);
    }

    [Theory]
    [InlineData("Jump", 4)]
    [InlineData("Interact", 4)]
    [InlineData("Escape", 1)]
    public void MenuStartsTheLevelWithoutTheSavedDoubleJumpOrQuits(string button, int scene)
    {
        Load(1, 1);
        // The flag is reset so that only the Escape case can set it; Jump and Interact must leave
        // it false.
        Application.quitRequested = false;
        Input.SetButton(button, true);
        Step();
        Assert.Equal(scene, Scene);
        Assert.Equal(scene == 1, Application.quitRequested);
        // The default of -1 tells a stored 0 apart from a missing key: starting the level
        // overwrites the saved 1 with 0, and quitting leaves the 1 in place.
        Assert.Equal(scene == 1 ? 1 : 0, PlayerPrefs.GetInt("doublejump", -1));
    }

    [Fact]
    public void RunningMovesEitherWayTurnsThePlayerAndTheCameraFollows()
    {
        Load(4);
        Input.SetAxis("Horizontal", 1);
        Step(60);
        Assert.Equal(new Vector3(6, 0, 0), Body.velocity);
        Assert.True(Flag(Player, "IsRunning"));
        Assert.Equal(90, Player.transform.rotation.eulerAngles.y, 0);
        // The camera sits 3 behind the player on x, at height 4 and at z -6.
        Assert.Equal(new Vector3(Player.transform.position.x - 3, 4, -6), Camera.main.transform.position);
        Player.transform.position += new Vector3(0, 10, 0);
        Step();
        // Raising the player by 10 moves the camera up by only 10 × 0.12 = 1.2 in one frame, to
        // 5.2, so the camera does not snap to the new height.
        Assert.Equal(4 + 10 * 0.12f, Camera.main.transform.position.y, 3);
        Input.SetAxis("Horizontal", -1);
        Step(60);
        Assert.Equal(-6, Body.velocity.x);
        Assert.Equal(270, Player.transform.rotation.eulerAngles.y, 0);
        Input.SetAxis("Horizontal", 0);
        Step();
        // One frame with no input brings horizontal velocity to 0 and clears IsRunning.
        Assert.Equal(0, Body.velocity.x);
        Assert.False(Flag(Player, "IsRunning"));
    }

    [Theory]
    [InlineData(10, -6)]
    [InlineData(25, -12)]
    public void CameraPullsBackOnlyNearTheBoss(float x, float distance)
    {
        Load(3);
        Player.transform.position = new Vector3(x, 5, 0);
        Step(200);
        // At x 10 the camera stays at z -6, and at x 25 it has pulled back to -12; the 200 frames
        // give it time to settle within one decimal.
        Assert.Equal(distance, Camera.main.transform.position.z, 1);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void JumpsFromTheGroundAndOnceInTheAirOnlyWithTheDoubleJump(int savedDoubleJump)
    {
        Load(4, savedDoubleJump);
        // This is the expected result of the first airborne press: 18 with the double jump, or the
        // untouched falling -5 without it.
        float doubleJump = savedDoubleJump == 1 ? 18 : -5;
        // The ground contact is reported directly, so the first jump depends only on the grounded
        // state the controller tracks.
        Touch(Player, "OnCollisionEnter", Get("Ground"));
        Press("Jump");
        Assert.Equal(18, Body.velocity.y);
        Assert.True(Flag(Player, "IsJumping"));
        Touch(Player, "OnCollisionExit", Get("Ground"));
        // The first airborne press tests the double jump, and the second must change nothing even
        // with it, so only one air jump is allowed per time off the ground.
        for (int jump = 0; jump < 2; jump++)
        {
            // Velocity is set to a falling -5 before each press, so an unchanged value proves that
            // the press was ignored.
            Body.velocity = new Vector3(0, -5, 0);
            Press("Jump");
            Assert.Equal(jump == 0 ? doubleJump : -5, Body.velocity.y);
        }
        // Landing clears IsJumping, and the final press shows that it also restores the air jump.
        Touch(Player, "OnCollisionEnter", Get("Ground"));
        Assert.False(Flag(Player, "IsJumping"));
        Touch(Player, "OnCollisionExit", Get("Ground"));
        Body.velocity = new Vector3(0, -5, 0);
        Press("Jump");
        Assert.Equal(doubleJump, Body.velocity.y);
    }

    [Fact]
    public void PowerUpTurnsGreenAndGivesTheDoubleJumpAsDoesASavedOne()
    {
        Load(4);
        Assert.False(Controller.doubleJumpOptained);
        Touch(Player, "OnTriggerEnter", Get("PowerUp"));
        Assert.True(Green("PowerUp"));
        Assert.True(Controller.doubleJumpOptained);
        // Reloading with a saved 1 grants the double jump without touching the power-up.
        Load(4, 1);
        Assert.True(Controller.doubleJumpOptained);
    }

    /// <summary>The tsunami has no Rigidbody and the piece no Collider: those parts are skipped.</summary>
    [Fact]
    public void CheckpointTurnsGreenAndSavesThePointTheDoubleJumpAndTheListedObjects()
    {
        Load(3, 1);
        Camera.main.GetComponent<CheckpointController>().LoadCheckpoint();
        Assert.True(Controller.doubleJumpOptained);
        Load(4);
        // These values are changed before the checkpoint is taken and reset after it, so the
        // restore can be checked value by value.
        Rigidbody piece = Get("BreakablePiece0").GetComponent<Rigidbody>();
        Collider wave = Get("Tsunami").GetComponent<Collider>();
        piece.isKinematic = false;
        piece.velocity = new Vector3(1, 2, 3);
        Controller.doubleJumpOptained = true;
        // The snapshot is taken here, capturing the non-kinematic piece moving at (1, 2, 3) and
        // the double jump set to true.
        Touch(Player, "OnTriggerEnter", Get("Checkpoint"));
        Assert.True(Green("Checkpoint"));
        // Every captured value is undone here, so anything asserted after LoadCheckpoint can only
        // come from the snapshot.
        piece.isKinematic = true;
        piece.velocity = new Vector3(0, 0, 0);
        piece.transform.position = new Vector3(0, 0, 0);
        wave.enabled = false;
        wave.transform.position = new Vector3(0, 0, 0);
        Controller.doubleJumpOptained = false;
        Camera.main.GetComponent<CheckpointController>().LoadCheckpoint();
        Assert.Equal(new Vector3(10, 1, 0), Player.transform.position);
        Assert.True(Controller.doubleJumpOptained);
        Assert.False(piece.isKinematic);
        Assert.Equal(new Vector3(1, 2, 3), piece.velocity);
        // The test never sets the piece to (29, 3, 0), so this is the position it held when the
        // checkpoint was taken.
        Assert.Equal(new Vector3(29, 3, 0), piece.transform.position);
        Assert.True(wave.enabled);
        Assert.Equal(new Vector3(20, 0, 0), wave.transform.position);
    }

    [Theory]
    [InlineData("a fall below y -10")]
    [InlineData("the tsunami")]
    public void DeathSinksStopsInputAndRespawnsAtTheCheckpointAfterThreeSeconds(string cause)
    {
        Load(4);
        // The checkpoint is touched first to give the respawn a point, and then the event starts
        // the tsunami.
        Touch(Player, "OnTriggerEnter", Get("Checkpoint"));
        Touch(Player, "OnTriggerEnter", Get("TsunamiEvent"));
        // At x 30 the player is past the checkpoint; y -11 lies just below the -10 fall limit,
        // while y 0 relies on the tsunami contact instead.
        Player.transform.position = new Vector3(30, cause == "the tsunami" ? 0 : -11, 0);
        if (cause == "the tsunami")
        {
            Touch(Player, "OnCollisionEnter", Get("Tsunami"));
        }
        Input.SetAxis("Horizontal", 1);
        // Horizontal input is held during the sinking, yet velocity x stays 0, which shows that
        // input is ignored while drowning.
        Step(145);
        Assert.True(Controller.drown);
        Assert.True(Flag(Player, "IsSinking"));
        Assert.Equal(0, Body.velocity.x);
        Input.SetAxis("Horizontal", 0);
        Step(10);
        Assert.False(Controller.drown);
        Assert.False(Flag(Player, "IsSinking"));
        Assert.Equal(new Vector3(10, 1, 0), Player.transform.position);
        // The respawned camera at (7, 5, -6) keeps the offsets of 3 back and 4 up from the respawn
        // point at (10, 1).
        Assert.Equal(new Vector3(7, 5, -6), Camera.main.transform.position);
        Assert.False(Get("Tsunami").GetComponent<TsunamiController>().enabled);
        Assert.Equal(new Vector3(20, 0, 0), Get("Tsunami").transform.position);
    }

    [Theory]
    [InlineData(389.9f, 4)]
    [InlineData(390, 5)]
    public void WaterDrownsBeforeX390AndFromThereLeavesWithTheDoubleJumpSaved(float x, int scene)
    {
        Load(4);
        Player.transform.position = new Vector3(x, -3, 0);
        Touch(Player, "OnCollisionEnter", Get("Water"));
        Assert.Equal(scene == 4, Controller.drown);
        Step();
        Assert.Equal(scene, Scene);
        Assert.Equal(scene == 5 ? 1 : 0, PlayerPrefs.GetInt("doublejump", -1));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void TsunamiMovesDownItsOwnYOnceStartedAndASurvivorsBackIsOnAWall(bool backOnWall)
    {
        Load(4);
        GameObject tsunami = Get("Tsunami");
        // Before the event fires, the tsunami stays at x 20 through ten frames.
        Step(10);
        Assert.Equal(20, tsunami.transform.position.x);
        Touch(Player, "OnTriggerEnter", Get("TsunamiEvent"));
        Step(50);
        // Fifty frames after the event, the tsunami has moved 5 on world x while its y stays at 0.
        Assert.Equal(25, tsunami.transform.position.x, 3);
        Assert.Equal(0, tsunami.transform.position.y, 3);
        if (backOnWall)
        {
            // A wall contact before the tsunami's contact saves the player and turns off the
            // tsunami's collider; without it the player drowns and the collider stays on.
            Touch(Player, "OnCollisionEnter", Get("Wall"));
        }
        Touch(Player, "OnCollisionEnter", tsunami);
        Assert.Equal(!backOnWall, Controller.drown);
        Assert.Equal(!backOnWall, tsunami.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void EventsTurnGreenAndStartTheTsunamiForThePlayerOrLoadStage2ForTheSwimmer()
    {
        Load(4);
        Touch(Player, "OnTriggerEnter", Get("TsunamiEvent"));
        Assert.True(Green("TsunamiEvent"));
        Assert.True(Get("Tsunami").GetComponent<TsunamiController>().enabled);
        Load(5);
        Touch(Player, "OnTriggerEnter", Get("Stage2Event"));
        Assert.True(Green("Stage2Event"));
        // The load of scene 3 shows only after a frame is stepped.
        Step();
        Assert.Equal(3, Scene);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SlingshotChargesToTwentyAndThrowsAStoneAheadButNotWhileDrowning(bool drowning)
    {
        Load(4);
        SlingshotController slingshot = Player.GetComponent<SlingshotController>();
        Step(60);
        Controller.drown = drowning;
        Input.SetButton("Interact", true);
        Step(10);
        // Holding the button gives a charge of 6 after ten frames and a charge capped at 20 after
        // forty; while drowning it stays at 0 and IsThrowing stays off.
        Assert.Equal(drowning ? 0 : 6, slingshot.charge, 3);
        Assert.Equal(!drowning, Flag(Player, "IsThrowing"));
        Step(30);
        Assert.Equal(drowning ? 0 : 20, slingshot.charge);
        Input.SetButton("Interact", false);
        Step();
        // The stone is found by its Rock tag, and none exists when the throw happened while
        // drowning.
        GameObject stone = GameObject.FindGameObjectWithTag("Rock");
        Assert.Equal(drowning, stone == null);
        if (!drowning)
        {
            // The stone appears at (0.75, 1) with velocity (20, 20), so both components equal the
            // full charge; the charge then resets to 0.
            Assert.Equal(0.75f, stone.transform.position.x, 2);
            Assert.Equal(1, stone.transform.position.y, 2);
            Assert.Equal(20, stone.GetComponent<Rigidbody>().velocity.x, 1);
            Assert.Equal(20, stone.GetComponent<Rigidbody>().velocity.y);
            Assert.Equal(0, slingshot.charge);
            Assert.False(Flag(Player, "IsThrowing"));
        }
    }

    [Fact]
    public void StoneDropsABreakablesPiecesAndBreaksOnAnythingButThePlayer()
    {
        Load(4);
        // The stone is cloned straight from the slingshot's prefab field, which skips charging and
        // throwing.
        GameObject stone = Object.Instantiate(Player.GetComponent<SlingshotController>().stone);
        Touch(stone, "OnTriggerEnter", Get("Breakable"));
        Assert.True(Dropped("Breakable", 0));
        // Hitting the player leaves the stone in place, while hitting the wall removes it.
        Touch(stone, "OnCollisionEnter", Player);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Rock"));
        Touch(stone, "OnCollisionEnter", Get("Wall"));
        Assert.Null(GameObject.FindGameObjectWithTag("Rock"));
    }

    [Fact]
    public void BossTurnsOnlyItsYawAndOncePassedAttacksWithHeartsEveryFiveSecondsUntilStopped()
    {
        Load(3);
        GameObject boss = Get("Boss");
        Player.transform.position = new Vector3(0, 30, 0);
        Step();
        // With the player at y 30 the boss turns only on y, to a yaw of 256, and the core stays at
        // (40, 6, 10).
        Assert.Equal(256, boss.transform.rotation.eulerAngles.y, 0);
        // The vectors are compared through their text form, which is rounded, rather than as exact
        // floats.
        Assert.Equal(new Vector3(40, 6, 10).ToString(), Get("Core").transform.position.ToString());
        Player.transform.position = new Vector3(41, 0, 0);
        Step();
        Assert.True(Flag(boss, "IsAttacking"));
        float start = Time.time;
        // The first heart appears about 1 second after the attack starts, and the second about 5
        // seconds after that, at 6.
        Until(() => Hearts == 1);
        Assert.Equal(1, Time.time - start, 1);
        Transform heart = Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == "Heart");
        // The heart spawns at height 11 and 2.5 from the boss horizontally, and each of its three
        // children moves at (1, 0, -10).
        Assert.Equal(11, heart.position.y, 3);
        Vector3 ahead = heart.position - boss.transform.position;
        Assert.Equal(2.5f, MathF.Sqrt(ahead.x * ahead.x + ahead.z * ahead.z), 3);
        Assert.All(Enumerable.Range(0, 3), i => Assert.Equal(new Vector3(1, 0, -10), heart.GetChild(i).GetComponent<Rigidbody>().velocity));
        Until(() => Hearts == 2);
        Assert.Equal(6, Time.time - start, 1);
        boss.GetComponent<BossController>().StopAttacking();
        // After the attack stops, the scene stays 3 through 99 frames and changes to 0 within two
        // more.
        Step(99);
        Assert.Equal(3, Scene);
        Step(2);
        Assert.Equal(0, Scene);
    }

    [Fact]
    public void CoreLightsUpWhenReachedAndARockStopsTheBossAndThePlayerAndDropsItsPieces()
    {
        Load(3);
        Light light = Get("CoreLight").GetComponent<Light>();
        // At x 39 the light stays off, and at x 41 it turns on.
        Player.transform.position = new Vector3(39, 0, 0);
        Step();
        Assert.False(light.enabled);
        Player.transform.position = new Vector3(41, 0, 0);
        Step();
        Assert.True(light.enabled);
        // A stone hitting the core disables both player scripts, turns the light white, and drops
        // children 1 to 3.
        Touch(Get("Core"), "OnCollisionEnter", Object.Instantiate(Player.GetComponent<SlingshotController>().stone));
        Assert.False(Controller.enabled);
        Assert.False(Player.GetComponent<SlingshotController>().enabled);
        Assert.Equal(Color.white, light.color);
        Assert.True(Dropped("Core", 1));
        Step(60);
        Assert.Equal(0, Hearts);
    }

    [Fact]
    public void SwimmerMovesOnBothAxesFacesItsWayAndTheCameraFollows()
    {
        Load(5);
        Assert.True(Flag(Player, "IsSwimming"));
        Input.SetAxis("Horizontal", -1);
        Input.SetAxis("Vertical", 1);
        Step(60);
        // Each axis gives a speed of 6, and the left input turns the swimmer to a yaw of 270.
        Assert.Equal(new Vector3(-6, 6, 0), Body.velocity);
        Assert.Equal(270, Player.transform.rotation.eulerAngles.y, 0);
        Vector3 position = Player.transform.position;
        // The camera follows both x and y, keeping offsets of -3 and +4.
        Assert.Equal(new Vector3(position.x - 3, position.y + 4, -6), Camera.main.transform.position);
    }

    [Fact]
    public void WaterFollowsThePlayersXAndItsHeightsFollowTheSineEachFrame()
    {
        Load(4);
        Player.transform.position = new Vector3(12, 0, 0);
        // Two frames are checked so that the sine is tested at two different times, with each
        // vertex's phase shifted by 10 times its x.
        for (int frame = 0; frame < 2; frame++)
        {
            Step();
            Assert.Equal(12, Get("Water").transform.position.x);
            Assert.All(Get("Water").GetComponent<MeshFilter>().mesh.vertices, v => Assert.Equal(0.5f * Mathf.Sin(Mathf.Deg2Rad * Mathf.PI * 100 * Time.time + v.x * 10 + 12), v.y, 4));
        }
    }

    [Fact]
    public void PropsSpawnAheadEveryTwoSecondsMoveBackAndAreRemovedBehindTheCamera()
    {
        Load(4);
        // At load there is exactly one prop, at x 77, y between 5 and 30, and z 14; ten frames
        // later it has moved 2 back on x.
        Transform prop = Object.FindObjectsOfType<PropMover>().Single().transform;
        Assert.Equal(77, prop.position.x, 3);
        Assert.InRange(prop.position.y, 5, 30);
        Assert.Equal(14, prop.position.z);
        Step(10);
        Assert.Equal(75, prop.position.x, 3);
        // After 101 frames in total a second prop exists, and moving the first to x -34 removes it
        // on the next frame.
        Step(91);
        Assert.Equal(2, Object.FindObjectsOfType<PropMover>().Length);
        prop.position = new Vector3(-34, 10, 14);
        Step();
        Assert.Single(Object.FindObjectsOfType<PropMover>());
    }

    [Fact]
    public void PlatformSwaysOneAndAHalfEitherSideOfItsStartX()
    {
        Load(4);
        // Over 100 frames x stays within about 58.5 to 61.5, a sway of 1.5 either side of 60.
        float[] xs = Enumerable.Range(0, 100).Select(_ => { Step(); return Get("Platform").transform.position.x; }).ToArray();
        Assert.InRange(xs.Min(), 58.5f, 58.55f);
        Assert.InRange(xs.Max(), 61.45f, 61.5f);
    }
}
