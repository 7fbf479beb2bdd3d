// Stand-in for the Unity engine's physics, lights, cameras, animation, meshes, input, time, prefs and
// scenes, as the scripts in src/ call them. No gravity, no contact detection and no rendering: the
// host reports contacts, sets input and builds each scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Impulse }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
        public bool isKinematic;

        /// <summary>An impulse on a mass of 1.</summary>
        public void AddForce(float x, float y, float z, ForceMode mode) => velocity += new Vector3(x, y, z);
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider { }

    public class Collision
    {
        public Collider collider;

        public Collision(Collider collider) => this.collider = collider;
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.GetValueOrDefault(name);
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh mesh = new Mesh();
    }

    public enum KeyCode { Escape }

    /// <summary>Set by the host, a key under its name; a button's down and up are true in the one frame where it changed.</summary>
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => up.Contains(buttonName);
        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(axisName);

        public static void SetButton(string buttonName, bool pressed)
        {
            if (pressed ? held.Add(buttonName) : held.Remove(buttonName))
            {
                (pressed ? down : up).Add(buttonName);
            }
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }
    }

    /// <summary>50 frames a second.</summary>
    public static class Time
    {
        internal static int frame;

        public static float deltaTime => 1 / 50f;
        public static float time => frame / 50f;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => ints.GetValueOrDefault(key, defaultValue);
        public static void SetInt(string key, int value) => ints[key] = value;
    }

    public static class Application
    {
        /// <summary>Recorded, for the host; nothing quits.</summary>
        public static bool quitRequested;

        public static void Quit() => quitRequested = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        /// <summary>The host's builder of each scene, by build index.</summary>
        public static Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int active = -1, pending = -1;

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        internal static void EndFrame()
        {
            if (pending < 0)
            {
                return;
            }
            active = pending;
            pending = -1;
            GameObject.scene.Clear();
            builders[active]();
        }
    }
}
