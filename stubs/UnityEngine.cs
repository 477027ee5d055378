// Stand-in for the Unity engine: objects, components and the frame loop, in plain C#.
// Unity can't run here; EngineHost is the hook through which the example host drives frames,
// taps, keys and scene builds the way the engine would.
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
        internal bool destroyed;

        /// <summary>
        /// Only this conversion treats a destroyed object as false. This stub does not overload ==,
        /// so a destroyed object still differs from null, unlike Unity, where it compares equal.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// Copies a GameObject with its children and components; references that led inside the
        /// original lead to the copy's own objects, and each copy gets its own materials.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            // This stub can copy only a GameObject, and a Component throws at this cast. Unity's
            // Instantiate also takes a component, copies its object and returns the copied
            // component.
            GameObject copy = ((GameObject)original).Copy(copies);
            copy.name = original.name + "(Clone)";
            foreach (Component component in copies.Values.OfType<Component>())
            {
                component.Relink(copies);
            }
            // This stub ignores the rotation argument, whereas Unity gives the copy that rotation.
            copy.transform.position = position;
            copy.Wake();
            return copy;
        }

        public static void Destroy(Object obj)
        {
            EngineHost.toDestroy.Add(obj);
        }

        public static void Destroy(Object obj, float seconds)
        {
            EngineHost.delayed.Add((obj, seconds));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            ((target as Component)?.gameObject ?? (GameObject)target).kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        internal bool prefab, kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public Renderer renderer => GetComponent<Renderer>();

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// In the running scene: alive, active and not part of a prefab.
        /// </summary>
        internal bool Live => !destroyed && activeInHierarchy && !Root.prefab;

        internal GameObject Root => transform.parent == null ? this : transform.parent.gameObject.Root;

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag gives null in this stub, unlike Unity, which throws.
            return EngineHost.Objects.FirstOrDefault(obj => obj.tag == tag);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent here. Unity sends them to the object's enabled
            // scripts when it becomes active or inactive.
            activeSelf = value;
            Wake();
        }

        /// <summary>
        /// Calls the named method, with the value where it takes one, on each script of this object.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
            {
                // A method that no script has is skipped silently here. Unity's SendMessage, by
                // default, logs an error when nothing receives the message.
                EngineHost.Send(component, methodName, value);
            }
        }

        /// <summary>
        /// Awake runs once on each component as soon as its object is in the running scene.
        /// </summary>
        internal void Wake()
        {
            if (!Live)
            {
                return;
            }
            foreach (Component component in components.Where(c => !c.awoken).ToList())
            {
                component.awoken = true;
                EngineHost.Send(component, "Awake");
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.Wake();
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copies[this] = copy;
            copies[transform] = copy.transform;
            copy.transform.position = transform.position;
            foreach (Component component in components.Where(c => c != transform))
            {
                Component clone = component.Clone();
                copies[component] = clone;
                copy.components.Add(clone);
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(copies).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public Renderer renderer => gameObject.renderer;
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component Clone()
        {
            // Every field is copied, private and non-serialized ones included. Unity's Instantiate
            // copies only serialized fields.
            var clone = (Component)MemberwiseClone();
            clone.awoken = clone.started = false;
            return clone;
        }

        /// <summary>
        /// Points each field that leads inside the copied original at its copy.
        /// </summary>
        internal void Relink(Dictionary<Object, Object> copies)
        {
            for (Type type = GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(this);
                    if (value is Material material)
                    {
                        // Unity's Instantiate keeps materials shared between original and copy,
                        // while this stub gives the copy new ones.
                        field.SetValue(this, new Material(material));
                    }
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            copy[i] = copy[i] != null && copies.ContainsKey(copy[i]) ? copies[copy[i]] : copy[i];
                        }
                        field.SetValue(this, copy);
                    }
                    else if (value is Object obj && copies.ContainsKey(obj))
                    {
                        field.SetValue(this, copies[obj]);
                    }
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            EngineHost.StartCoroutine(this, routine);
        }
    }

    public sealed class Transform : Component
    {
        /// <summary>
        /// A plain world position that the parent's does not move, unlike Unity, where moving a
        /// parent moves its children.
        /// </summary>
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    /// <summary>
    /// The host's side of the engine: the scene builders it registers, its prefabs, and the frames,
    /// taps and keys it feeds.
    /// </summary>
    public static class EngineHost
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<Object> toDestroy = new HashSet<Object>();
        internal static List<(Object target, float time)> delayed = new List<(Object, float)>();
        internal static string sceneToLoad;
        private static readonly List<Vector3> taps = new List<Vector3>();
        private static List<Routine> routines = new List<Routine>();
        private static readonly List<Routine> newRoutines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public float wait;
        }

        /// <summary>
        /// The objects of the running scene.
        /// </summary>
        public static IEnumerable<GameObject> Objects => objects.Where(obj => obj.Live);

        /// <summary>
        /// An object kept out of the running scene, to be copied by Instantiate.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        public static void Hold(KeyCode key)
        {
            Input.held.Add(key);
        }

        /// <summary>
        /// A tap for the next frame, after Start: OnMouseDown goes to the object whose enabled circle
        /// collider holds the point, the nearest where several do.
        /// </summary>
        public static void Tap(Vector3 point)
        {
            taps.Add(point);
        }

        private static void SendTap(Vector3 point)
        {
            Func<GameObject, float> distance = obj => (float)Math.Sqrt(Math.Pow(obj.transform.position.x - point.x, 2) + Math.Pow(obj.transform.position.y - point.y, 2));
            Objects.Where(obj => obj.GetComponent<CircleCollider2D>() is CircleCollider2D collider && collider.enabled && distance(obj) <= collider.radius)
                .OrderBy(distance).FirstOrDefault()?.SendMessage("OnMouseDown", null);
        }

        /// <summary>
        /// Runs one frame: Start, taps, Update, coroutines, delayed and pending destroys, then a pending
        /// scene load. Returns whether a scene was loaded.
        /// </summary>
        public static bool Frame(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.timeSinceLevelLoad += Time.deltaTime;

            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            taps.ForEach(SendTap);
            taps.Clear();
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started))
            {
                if (behaviour.gameObject.Live)
                {
                    Send(behaviour, "Update");
                }
            }

            foreach (Routine routine in routines.ToList())
            {
                if (!routine.owner || (routine.wait -= Time.deltaTime) <= 0 && !Advance(routine))
                {
                    routines.Remove(routine);
                }
            }
            routines.AddRange(newRoutines);
            newRoutines.Clear();

            delayed = delayed.Select(d => (d.target, d.time - Time.deltaTime)).ToList();
            toDestroy.UnionWith(delayed.Where(d => d.time <= 0).Select(d => d.target));
            delayed.RemoveAll(d => d.time <= 0);
            foreach (Object target in toDestroy.ToList())
            {
                Kill(target);
            }
            toDestroy.Clear();
            Input.held.Clear();

            if (sceneToLoad == null)
            {
                return false;
            }
            string scene = sceneToLoad;
            sceneToLoad = null;
            objects.Where(obj => obj.transform.parent == null && !obj.kept).ToList().ForEach(Kill);
            Time.timeSinceLevelLoad = 0;
            Application.loadedLevelName = scene;
            Debug.Log("[scene] " + scene);
            scenes[scene]();
            return true;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            if (Advance(routine))
            {
                newRoutines.Add(routine);
            }
        }

        /// <summary>
        /// Calls a script's message method by name, as the engine does; what it throws is logged.
        /// </summary>
        internal static void Send(Component target, string message, object value = null)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                methods[key] = method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return Objects.SelectMany(obj => obj.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
        }

        private static bool Advance(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                return false;
            }
            routine.wait = (routine.steps.Current as WaitForSeconds)?.seconds ?? 0;
            return true;
        }

        private static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is Component component)
            {
                Send(component, "OnDestroy");
                component.gameObject.components.Remove(component);
            }
            if (target is GameObject obj)
            {
                objects.Remove(obj);
                // OnDestroy goes to every script, even one whose Awake never ran. Unity sends it
                // only to objects that have been active.
                obj.components.ForEach(c => { Send(c, "OnDestroy"); c.destroyed = true; });
                obj.transform.children.ToList().ForEach(child => Kill(child.gameObject));
            }
        }
    }
}
