// Stand-in for the Unity engine, the host of the scripts in src/, which is not rebuilt here: objects,
// components, the frame loop and coroutines, with only the members that the scripts and the host use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Copies the object with its children and components into the scene.</summary>
        public static GameObject Instantiate(GameObject original) => original.Copy(null);

        /// <summary>Removes the object and its children from the scene.</summary>
        public static void Destroy(GameObject obj)
        {
            // Removal happens at once, unlike Unity, which destroys the object only after the
            // current frame's updates.
            obj.transform.parent = null;
            obj.Remove();
        }

        /// <summary>For the host: the components of that type on the scene's objects.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component =>
            GameObject.scene.SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public string tag = "Untagged";
        public Transform transform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Add(new Transform());
            foreach (Type type in components)
            {
                Add((Component)Activator.CreateInstance(type));
            }
            scene.Add(this);
        }

        T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        public static GameObject FindGameObjectWithTag(string tag) => scene.FirstOrDefault(o => o.tag == tag);

        /// <summary>Calls the method on every MonoBehaviour of the object, as the host reports a contact.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A behaviour with no method of that name is skipped without error, unlike Unity,
            // where SendMessage by default logs an error when nothing receives it.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
            {
                behaviour.Call(methodName, value);
            }
        }

        /// <summary>For the host: takes the object and its children out of the scene, as an asset to copy.</summary>
        public GameObject ToPrefab()
        {
            Remove();
            return this;
        }

        internal void Remove()
        {
            scene.Remove(this);
            transform.children.ForEach(child => child.gameObject.Remove());
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = new GameObject(name) { tag = tag };
            copy.transform.parent = parent;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;
            foreach (Component component in components.Skip(1))
            {
                copy.Add(component.Copy());
            }
            transform.children.ForEach(child => child.gameObject.Copy(copy.transform));
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        /// <summary>
        /// A shallow copy: array and other reference fields stay shared with the original, and
        /// references into the copied hierarchy are not redirected to the copies, unlike Unity's
        /// Instantiate.
        /// </summary>
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.routine == routine);

        internal override Component Copy()
        {
            MonoBehaviour copy = (MonoBehaviour)base.Copy();
            copy.started = false;
            return copy;
        }

        /// <summary>
        /// Arguments must match the parameters exactly, so an OnCollisionEnter declared without its
        /// Collision makes Invoke throw here, though Unity accepts it. An IEnumerator Start is also
        /// not run as a coroutine, unlike Unity.
        /// </summary>
        internal void Call(string message, params object[] args) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    /// <summary>The host's frame loop: Start, FixedUpdate, rigidbody motion, Update, coroutines, scene load.</summary>
    public static class Engine
    {
        internal static List<(MonoBehaviour owner, IEnumerator routine, float wake)> routines = new();

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                routines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.frame++;
            List<MonoBehaviour> behaviours = Object.FindObjectsOfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            // Runs once per frame, unlike Unity, where FixedUpdate runs on its own fixed timestep,
            // zero or more times per frame.
            Each(behaviours, "FixedUpdate");
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => !b.isKinematic))
            {
                body.transform.position += Time.deltaTime * body.velocity;
            }
            Each(behaviours, "Update");
            routines.RemoveAll(r => !GameObject.scene.Contains(r.owner.gameObject));
            foreach (var r in routines.ToList().Where(r => r.wake <= Time.time))
            {
                if (routines.Remove(r))
                {
                    Resume(r.owner, r.routine);
                }
            }
            Input.EndFrame();
            SceneManagement.SceneManager.EndFrame();
        }

        static void Each(List<MonoBehaviour> behaviours, string message)
        {
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.enabled && behaviour.started && GameObject.scene.Contains(behaviour.gameObject))
                {
                    behaviour.Call(message);
                }
            }
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>Keeps the world position and rotation when set.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation.Rotate(localPosition);
            set => localPosition = parent == null ? value : parent.rotation.Inverse().Rotate(value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation.Multiply(localRotation);
            set => localRotation = parent == null ? value : parent.rotation.Inverse().Multiply(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Moves in the object's own axes.</summary>
        public void Translate(float x, float y, float z) => position += rotation.Rotate(new Vector3(x, y, z));

        /// <summary>Turns the forward (z) axis toward the target, keeping the world's up.</summary>
        public void LookAt(Transform target)
        {
            Vector3 d = target.position - position;
            float pitch = -MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z));
            rotation = Quaternion.Euler(pitch / Mathf.Deg2Rad, MathF.Atan2(d.x, d.z) / Mathf.Deg2Rad, 0);
        }
    }
}
