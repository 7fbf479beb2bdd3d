// The host's part, done as the engine and its editor would do it. It builds each scene in code,
// hands the builders to the stand-in by build index, and plays the game through with scripted input,
// reporting a contact only where the scripted move meets that object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Scenes
{
    /// <summary>The objects of the scenes built last, by name.</summary>
    public static Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
    /// <summary>The contacts that the host reported and that last, each object with the other one.</summary>
    public static List<(GameObject obj, GameObject other)> contacts = new List<(GameObject, GameObject)>();

    /// <summary>
    /// Wraps each builder so that a load first empties the name table and the contact list, then
    /// builds; SceneManager.EndFrame runs the wrapper after clearing the engine's object list. Only
    /// indices 0, 1, 3, 4 and 5 get a builder.
    /// </summary>
    public static void Register()
    {
        // Scene 0's camera starts at size 10, which Main lowers to 7. The keys are build indices,
        // so the order of the entries does not matter.
        Dictionary<int, Action> builds = new Dictionary<int, Action>
        {
            [0] = () => Make("Camera", "MainCamera", 0, 0, -10, null, typeof(Camera), typeof(IntroController)).GetComponent<Camera>().orthographicSize = 10,
            [1] = () => Make("Camera", "MainCamera", 0, 0, -10, null, typeof(Camera), typeof(MenuController)),
            [4] = FirstLevel,
            [5] = Swimming,
            [3] = BossStage,
        };
        foreach ((int index, Action build) in builds)
        {
            SceneManager.builders[index] = () =>
            {
                // Without this, Get could return an object of the last scene, and Step would keep
                // sending OnCollisionStay for pairs of objects that are gone.
                objects.Clear();
                contacts.Clear();
                build();
            };
        }
    }

    /// <summary>
    /// The parent is set while the object still sits at the origin, so the coordinates that follow
    /// are local to that parent. The object is then listed under its name, replacing any earlier
    /// one of that name.
    /// </summary>
    static GameObject Make(string name, string tag, float x, float y, float z, GameObject parent, params Type[] components)
    {
        GameObject obj = new GameObject(name, components) { tag = tag };
        obj.transform.parent = parent?.transform;
        obj.transform.localPosition = new Vector3(x, y, z);
        return objects[name] = obj;
    }

    /// <summary>A trigger with its light as child 0.</summary>
    static GameObject Lit(string name, string tag, float x, float y, GameObject parent, params Type[] components)
    {
        GameObject obj = Make(name, tag, x, y, 0, parent, components.Append(typeof(Collider)).ToArray());
        // The light is made right after its owner and parented to it, so it is child 0, at local
        // (0, 1, 0). BossStage reads it by GetChild(0) even after Pieces adds more children.
        Make(name + "Light", "Untagged", 0, 1, 0, obj, typeof(Light));
        return obj;
    }

    /// <summary>
    /// Makes three rigidbody children at local x -1, 0 and 1, named after the parent plus Piece0 to
    /// Piece2. Engine.Step never moves kinematic ones, and Show counts the rest as falling.
    /// </summary>
    static GameObject Pieces(GameObject parent, bool isKinematic)
    {
        for (int i = 0; i < 3; i++)
        {
            Make(parent.name + "Piece" + i, "Untagged", i - 1, 0, 0, parent, typeof(Rigidbody)).GetComponent<Rigidbody>().isKinematic = isKinematic;
        }
        return parent;
    }

    static void Player(params GameObject[] gameObjectsToCheck)
    {
        // When called with no objects, as in BossStage, the checkpoint script gets an empty array,
        // not null.
        GameObject camera = Make("Camera", "MainCamera", -3, 4, -6, null, typeof(Camera), typeof(CheckpointController));
        camera.GetComponent<CheckpointController>().gameObjectsToCheck = gameObjectsToCheck;
        GameObject player = Make("Player", "Player", 0, 0, 0, null, typeof(Rigidbody), typeof(Animator), typeof(Collider), typeof(PlayerController), typeof(SlingshotController));
        // The stone is taken out of the scene at once, so FindGameObjectWithTag("Rock") in Main
        // finds only a copy placed in the scene, never this original.
        player.GetComponent<SlingshotController>().stone = Make("Stone", "Rock", 0, 0, 0, null, typeof(Rigidbody), typeof(Collider), typeof(DestroyStone)).ToPrefab();
        Make("Ground", "Ground", 200, -1, 0, null, typeof(Collider));
    }

    static void FirstLevel()
    {
        GameObject tsunami = Make("Tsunami", "Tsunami", 20, 0, 0, null, typeof(MeshCollider), typeof(TsunamiController));
        tsunami.transform.rotation = Quaternion.Euler(0, 0, 90);
        // Engine.Step starts and updates only enabled behaviours, so the tsunami stays put until
        // something enables it.
        tsunami.GetComponent<TsunamiController>().enabled = false;
        GameObject breakable = Pieces(Make("Breakable", "Breakable", 30, 3, 0, null, typeof(Collider)), true);
        Player(tsunami, breakable.transform.GetChild(0).gameObject);
        Lit("Checkpoint", "Checkpoint", 10, 0, null);
        Lit("PowerUp", "PowerUp", 20, 1, null);
        Lit("TsunamiEvent", "Event", 40, 0, null, typeof(EventController));
        Make("Wall", "Wall", 50, 2, 0, null, typeof(Collider));
        Make("Platform", "Ground", 60, 0, 0, null, typeof(Collider), typeof(PlatformMover));
        GameObject water = Make("Water", "Water", 0, -3, 0, null, typeof(MeshFilter), typeof(MeshCollider), typeof(WaveController));
        water.GetComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(-1, 0, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0) };
        GameObject prop = Make("Prop", "Untagged", 0, 0, 0, null, typeof(PropMover), typeof(PropDestroyer)).ToPrefab();
        // This must follow Player, which made the Camera. As the camera's child at local (0, 0,
        // 0), the spawner takes the camera's position wherever the camera goes.
        Make("PropSpawner", "Untagged", 0, 0, 0, objects["Camera"], typeof(PropSpawner)).GetComponent<PropSpawner>().props = new[] { prop };
    }

    static void Swimming()
    {
        // The Swimmer is the Player here, so Body and Show follow it; with no PlayerController on
        // it, Show skips that part.
        Make("Camera", "MainCamera", -3, 4, -6, null, typeof(Camera));
        Make("Swimmer", "Player", 0, 0, 0, null, typeof(Rigidbody), typeof(Animator), typeof(SwimmerController));
        Lit("Stage2Event", "Event", 20, -5, null, typeof(EventController)).GetComponent<EventController>().customEventType = EventController.CustomEventType.Stage2;
    }

    static void BossStage()
    {
        Player();
        GameObject boss = Make("Boss", "Boss", 40, 0, 10, null, typeof(Animator), typeof(BossController));
        // Copies keep the name Heart, which Program.Hearts counts. Their pieces are not kinematic,
        // so they move with their velocity.
        boss.GetComponent<BossController>().heart = Pieces(Make("Heart", "Untagged", 0, 0, 0, null), false).ToPrefab();
        // Core is the boss's child at local (0, 6, 0), so it moves with the boss.
        GameObject core = Lit("Core", "Untagged", 0, 6, boss, typeof(CoreDestroyer));
        Light light = core.transform.GetChild(0).GetComponent<Light>();
        light.enabled = false;
        light.color = new Color(1, 0, 0, 1);
        Pieces(core, true);
    }
}

public static class Program
{
    public static int Scene => SceneManager.GetActiveScene().buildIndex;
    public static GameObject Get(string name) => Scenes.objects[name];
    /// <summary>
    /// Looked up on each use, so it follows the Swimmer and back, and it is null in scenes 0 and 1.
    /// </summary>
    public static GameObject Player => GameObject.FindGameObjectWithTag("Player");
    public static Rigidbody Body => Player.GetComponent<Rigidbody>();
    public static int Hearts => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == "Heart");

    /// <summary>Steps frames, each after the contacts that last are reported again, as the physics engine would.</summary>
    public static void Step(int frames = 1)
    {
        for (int frame = 0; frame < frames; frame++)
        {
            // A snapshot, so the list may change while the messages go out. A pair entered twice
            // gets Stay twice.
            foreach ((GameObject obj, GameObject other) in Scenes.contacts.ToList())
            {
                Touch(obj, "OnCollisionStay", other);
            }
            Engine.Step();
        }
    }

    /// <summary>Steps frames until the condition holds.</summary>
    public static void Until(Func<bool> done)
    {
        // The condition is checked before each frame, so one that already holds steps nothing. The
        // limit of 10000 frames is 200 seconds at 50 frames a second.
        for (int frame = 0; !done(); frame++)
        {
            if (frame == 10000)
            {
                throw new InvalidOperationException("the scripted move never got there");
            }
            Step();
        }
    }

    /// <summary>Reports a contact or a trigger to every script on the object, as the physics engine would.</summary>
    public static void Touch(GameObject obj, string message, GameObject other)
    {
        Collider collider = other.GetComponent<Collider>();
        // Triggers get the Collider itself and collisions get a Collision wrapping it. If other
        // has no Collider, that value is null.
        obj.SendMessage(message, message == "OnTriggerEnter" ? collider : new Collision(collider));
        // Pairs match by the same two objects in the same order, so (stone, core) and (core,
        // stone) are separate. An Exit for a pair that was never recorded only sends the message.
        if (message == "OnCollisionEnter")
        {
            Scenes.contacts.Add((obj, other));
        }
        else if (message == "OnCollisionExit")
        {
            Scenes.contacts.Remove((obj, other));
        }
    }

    public static void Press(string button)
    {
        // The button is down in the stepped frame and, once released, up in the next one, since
        // Input.EndFrame clears both at the end of each frame.
        Input.SetButton(button, true);
        Step();
        Input.SetButton(button, false);
    }

    /// <summary>Runs to x, meeting the named triggers on the way.</summary>
    static void RunTo(float x, params string[] triggers)
    {
        // The direction is set once from the sign of the distance. Triggers are awaited by x at or
        // past theirs, so they must be listed by increasing x on a rightward run. For RunTo(12,
        // "Checkpoint") from x 0: run to x 10, report the trigger, then run on to within 0.1 of
        // 12.
        Input.SetAxis("Horizontal", Math.Sign(x - Player.transform.position.x));
        foreach (string trigger in triggers)
        {
            Until(() => Player.transform.position.x >= Get(trigger).transform.position.x);
            Touch(Player, "OnTriggerEnter", Get(trigger));
        }
        Until(() => Math.Abs(Player.transform.position.x - x) < 0.1f);
        Input.SetAxis("Horizontal", 0);
    }

    /// <summary>Each jump rises for 10 frames and stops at its top, as gravity would; then the player comes down onto the ground.</summary>
    static void JumpAndLand(int jumps)
    {
        for (int jump = 0; jump < jumps; jump++)
        {
            Press("Jump");
            Show(jump == 0 ? "jumped" : "jumped again in the air");
            // The Exit is sent on every jump, though after the first the pair is already gone.
            // Zeroing the vertical speed leaves the next press in mid-air.
            Touch(Player, "OnCollisionExit", Get("Ground"));
            Step(10);
            Body.velocity = new Vector3(Body.velocity.x, 0, 0);
        }
        Fall("Ground", 0);
        Show("landed");
    }

    /// <summary>Leaves the ground and comes down, as gravity would, onto the named object at height y, which the host reports.</summary>
    static void Fall(string onto, float y)
    {
        Touch(Player, "OnCollisionExit", Get("Ground"));
        // 18 units a second is 0.36 a frame. So, if no script changes the velocity, a fall from y
        // 2 to 0 takes 6 frames and ends at -0.16 before the snap to y.
        Body.velocity = new Vector3(Body.velocity.x, -18, 0);
        Until(() => Player.transform.position.y <= y);
        Player.transform.position = new Vector3(Player.transform.position.x, y, 0);
        Body.velocity = new Vector3(Body.velocity.x, 0, 0);
        Touch(Player, "OnCollisionEnter", Get(onto));
    }

    static void Throw(int frames)
    {
        Input.SetButton("Interact", true);
        Step(frames);
        Input.SetButton("Interact", false);
        // One frame after the release, so that scripts see the button up.
        Step();
    }

    static void Show(string step)
    {
        List<string> parts = new List<string> { $"scene {Scene}", $"t {Time.time:F2}", step };
        Camera camera = Camera.main;
        parts.Add($"camera {camera?.transform.position} size {camera?.orthographicSize}");
        if (Player != null)
        {
            Animator animator = Player.GetComponent<Animator>();
            string[] flags = { "IsRunning", "IsJumping", "IsSinking", "IsThrowing", "IsSwimming" };
            parts.Add($"player {Player.transform.position} yaw {Player.transform.rotation.eulerAngles.y:F0} velocity {Body.velocity} [{string.Join(" ", flags.Where(animator.GetBool))}]");
            PlayerController controller = Player.GetComponent<PlayerController>();
            if (controller != null)
            {
                parts.Add($"double jump {controller.doubleJumpOptained} drown {controller.drown} charge {Player.GetComponent<SlingshotController>().charge:F1} stones {Object.FindObjectsOfType<DestroyStone>().Length}");
            }
        }
        Light[] lights = Object.FindObjectsOfType<Light>();
        parts.Add($"lights on {lights.Count(l => l.enabled)}/{lights.Length} green {lights.Count(l => l.color == Color.green)}");
        // Only the rigidbodies made by Pieces count, and only once they are no longer kinematic.
        parts.Add($"falling pieces {Object.FindObjectsOfType<Rigidbody>().Count(b => b.gameObject.name.Contains("Piece") && !b.isKinematic)}");
        foreach (TsunamiController tsunami in Object.FindObjectsOfType<TsunamiController>())
        {
            parts.Add($"tsunami {tsunami.transform.position} moving {tsunami.enabled} collider {tsunami.GetComponent<Collider>().enabled}");
        }
        foreach (PlatformMover platform in Object.FindObjectsOfType<PlatformMover>())
        {
            parts.Add($"platform x {platform.transform.position.x:F2}");
        }
        foreach (WaveController water in Object.FindObjectsOfType<WaveController>())
        {
            parts.Add($"water x {water.transform.position.x:F2} wave {string.Join(" ", water.GetComponent<MeshFilter>().mesh.vertices.Select(v => v.y.ToString("F2")))}");
        }
        PropMover[] props = Object.FindObjectsOfType<PropMover>();
        if (props.Length > 0)
        {
            parts.Add($"props {props.Length} first x {props[0].transform.position.x:F1}");
        }
        foreach (BossController boss in Object.FindObjectsOfType<BossController>())
        {
            parts.Add($"boss yaw {boss.transform.rotation.eulerAngles.y:F0} attacking {boss.GetComponent<Animator>().GetBool("IsAttacking")} hearts {Hearts}");
        }
        Console.WriteLine(string.Join(" | ", parts));
    }

    public static void Main()
    {
        Scenes.Register();
        // LoadScene only records the index. The Step below builds scene 0 at the end of its frame,
        // and the scene's scripts get Start in the next frame.
        SceneManager.LoadScene(0);
        Step();
        Show("intro");
        // The condition itself lowers the size by 0.05 on every check. From 10, it takes about 60
        // checks, with a frame between each two, to reach 7.
        Until(() => (Camera.main.orthographicSize -= 0.05f) <= 7);
        Show("the intro animation shrank the camera");
        Step();
        Show("menu");
        Press("Jump");
        Show("menu key");

        // Get below needs the first level built by here. This frame starts its scripts before any
        // contact is reported.
        Step();
        // The contact is recorded, so OnCollisionStay with Ground goes out each frame until an
        // Exit is reported.
        Touch(Player, "OnCollisionEnter", Get("Ground"));
        RunTo(12, "Checkpoint");
        Show("ran through the checkpoint");
        JumpAndLand(1);
        RunTo(22, "PowerUp");
        Show("took the power-up");
        JumpAndLand(2);
        Throw(10);
        GameObject stone = GameObject.FindGameObjectWithTag("Rock");
        Show("threw a stone");
        Until(() => stone.transform.position.x >= Get("Breakable").transform.position.x);
        // The stone is reported passing the breakable at x 30 as a trigger, then at once against
        // the wall.
        Touch(stone, "OnTriggerEnter", Get("Breakable"));
        Touch(stone, "OnCollisionEnter", Get("Wall"));
        Show("the stone broke the breakable and itself on the wall");
        RunTo(49, "TsunamiEvent");
        Show("started the tsunami");
        Touch(Player, "OnCollisionEnter", Get("Wall"));
        Until(() => Get("Tsunami").transform.position.x >= Player.transform.position.x);
        Touch(Player, "OnCollisionEnter", Get("Tsunami"));
        Show("survived the tsunami with the back on the wall");
        Touch(Player, "OnCollisionExit", Get("Wall"));
        RunTo(70);
        Show("ran past the moving platform");
        Fall("Water", -3);
        Show("fell into the water before x 390");
        Until(() => !Player.GetComponent<PlayerController>().drown);
        Show("respawned at the checkpoint");
        Fall("Ground", 0);
        // PowerUp at x 20, then TsunamiEvent at x 40: increasing x, as RunTo needs.
        RunTo(395, "PowerUp", "TsunamiEvent");
        Show("ran on past x 390");
        Fall("Water", -3);
        Step();
        Show("left through the water");

        Input.SetAxis("Horizontal", 1);
        Input.SetAxis("Vertical", -1);
        GameObject stage2 = Get("Stage2Event");
        // Swims right and down until the event's x of 20 or its y of -5 is reached, then keeps
        // right only until x 20.
        Until(() => Player.transform.position.x >= stage2.transform.position.x || Player.transform.position.y <= stage2.transform.position.y);
        Input.SetAxis("Vertical", 0);
        Show("swimming");
        Until(() => Player.transform.position.x >= stage2.transform.position.x);
        Input.SetAxis("Horizontal", 0);
        Touch(Player, "OnTriggerEnter", stage2);
        Step();
        Show("reached the Stage2 event");

        Step();
        Touch(Player, "OnCollisionEnter", Get("Ground"));
        RunTo(20);
        Show("ran toward the boss");
        RunTo(45);
        Show("passed the boss");
        Until(() => Hearts == 1);
        Show("the boss attacks with a heart");
        // A leftward run, allowed because no triggers are named.
        RunTo(43);
        Step(30);
        Throw(20);
        stone = GameObject.FindGameObjectWithTag("Rock");
        GameObject core = Get("Core");
        Until(() => stone.transform.position.x <= core.transform.position.x);
        // Both sides get Enter, so two pairs are recorded.
        Touch(core, "OnCollisionEnter", stone);
        Touch(stone, "OnCollisionEnter", core);
        Show("a stone hit the core");
        Until(() => Scene == 0);
        Show("back to the first scene");
    }
}
