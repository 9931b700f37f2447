// Stand-in for Unity's player (UnityEngine): game objects, components and the messages, coroutines,
// invokes and scene loads that the game's scripts rely on, run frame by frame by a host through
// Engine and SceneManager.sceneBuilder. Nothing is drawn. UnityEngine.Modules.cs holds the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Engine keeps the lists of objects, coroutines, invokes and pending destroys that Object,
    /// GameObject, Component and MonoBehaviour add to; each change of activity calls Refresh, which
    /// sends Awake and OnEnable, and Frame runs Step, Start, Update, coroutines, invokes,
    /// LateUpdate and destruction in that order. SceneManager.LoadScene clears all objects that
    /// were not kept and calls the host's sceneBuilder.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        internal virtual bool Gone => destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => a is null || a.Gone ? b is null || b.Gone : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var source = original as GameObject;
            // Only a GameObject can be copied, with its own components but not its children or
            // parent, and each component is a shallow copy whose references still point at the
            // originals; Unity copies the whole hierarchy and redirects references inside it.
            var copy = new GameObject(source.name + "(Clone)") { tag = source.tag, activeSelf = source.activeSelf };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in source.components)
            {
                var clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                clone.awoken = clone.live = clone.started = false;
                copy.components.Add(clone);
            }
            Engine.Refresh();
            return copy as T;
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.pending.Add((obj, Time.time + t));
        public static void DestroyObject(Object obj, float t = 0f) => Destroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => (target is Component c ? c.gameObject : (GameObject)target).keep = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Engine.Refresh();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Refresh();
            return c;
        }

        public T GetComponent<T>() => transform is T t ? t : components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Matches the bare name only, unlike Unity, which also accepts a path such as
        /// parent/child.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
    }

    public class Component : Object
    {
        internal bool awoken, live, started;
        public GameObject gameObject { get; internal set; }
        internal override bool Gone => destroyed || gameObject.destroyed;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal virtual void Step(float seconds) { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Engine.Routine { owner = this, it = routine };
            Engine.routines.Add(r);
            Engine.Resume(r);
        }

        public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.it == routine);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Transform parent;

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        public void Translate(Vector3 translation) => position += rotation * translation;
        public Vector3 TransformVector(Vector3 vector) => rotation * vector;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1, time, deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key) => ints.TryGetValue(key, out int value) ? value : 0;
        public static void SetInt(string key, int value) => ints[key] = value;
        public static void DeleteAll() => ints.Clear();
    }

    public class HideInInspector : Attribute { }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    /// <summary>The host's side of the player: it runs frames and taps the screen.</summary>
    public static class Engine
    {
        internal class Routine { public MonoBehaviour owner; public IEnumerator it; public float due; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string name, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly List<(Object obj, float due)> pending = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static bool loading, refreshing, dirty;

        /// <summary>A tap on the field at world (x, z), seen by the next frame only.</summary>
        public static void Tap(float x, float z)
        {
            Input.mousePosition = new Vector3(x, z, 0);
            Input.tapped = true;
        }

        /// <summary>One frame: movement, Start, Update, coroutines, invokes, LateUpdate, then destruction.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            var running = routines.ToArray();
            var live = objects.SelectMany(o => o.components).Where(c => c.live).ToArray();
            foreach (var c in live) if (c.live) c.Step(Time.deltaTime);
            foreach (var c in live)
                if (c.live && Enabled(c) && !c.started)
                {
                    c.started = true;
                    Send(c, "Start");
                }
            foreach (var c in live) if (c.live && Enabled(c)) Send(c, "Update");
            foreach (var r in running)
                if (r.owner == null) routines.Remove(r);
                else if (r.due <= Time.time && routines.Contains(r)) Resume(r);
            foreach (var i in invokes.ToArray())
                if (i.owner == null) invokes.Remove(i);
                else if (i.due <= Time.time)
                {
                    invokes.Remove(i);
                    Send(i.owner, i.name);
                }
            foreach (var c in live) if (c.live && Enabled(c)) Send(c, "LateUpdate");
            foreach (var p in pending.ToArray())
                if (p.due <= Time.time)
                {
                    pending.Remove(p);
                    Remove(p.obj);
                }
            Input.tapped = false;
        }

        static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        internal static void Load(Action build)
        {
            foreach (var o in objects.ToArray()) if (!o.keep) Remove(o);
            loading = true;
            try { build(); }
            finally { loading = false; }
            Refresh();
        }

        /// <summary>
        /// Nothing is sent on removal and children are not destroyed, only falling inactive; Unity
        /// sends OnDisable and OnDestroy and destroys the children too.
        /// </summary>
        static void Remove(Object obj)
        {
            if (obj is GameObject o) objects.Remove(o);
            else if (obj is Component c) c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        /// <summary>Awake and OnEnable for components that have become active; stops the coroutines of those that have not.</summary>
        internal static void Refresh()
        {
            if (loading) return;
            if (refreshing)
            {
                dirty = true;
                return;
            }
            refreshing = true;
            do
            {
                dirty = false;
                foreach (var o in objects.ToArray())
                    foreach (var c in o.components.ToArray())
                    {
                        bool on = o.activeInHierarchy;
                        if (on == c.live) continue;
                        c.live = on;
                        if (!on) routines.RemoveAll(r => r.owner == c);
                        else
                        {
                            if (!c.awoken)
                            {
                                c.awoken = true;
                                Send(c, "Awake");
                            }
                            // Sent even to a disabled Behaviour, and OnDisable is never sent,
                            // whereas Unity calls OnEnable only on enabled behaviours and calls
                            // OnDisable when one is switched off or deactivated.
                            Send(c, "OnEnable");
                        }
                    }
            } while (dirty);
            refreshing = false;
        }

        internal static void Resume(Routine r)
        {
            try
            {
                if (!r.it.MoveNext())
                {
                    routines.Remove(r);
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                routines.Remove(r);
                return;
            }
            r.due = Time.time + (r.it.Current is WaitForSeconds w ? w.seconds : 0);
        }

        internal static void SendAll(GameObject o, string message, params object[] args)
        {
            foreach (var c in o.components.ToArray()) Send(c, message, args);
        }

        /// <summary>Calls the component's method of that name, private ones too, as Unity's messages do.</summary>
        static void Send(Component c, string message, params object[] args)
        {
            var key = (c.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(c, args); }
            catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); }
        }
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
        /// <summary>Set by the host: builds the scene of that build index.</summary>
        public static Action<int> sceneBuilder;
        static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        public static void LoadScene(int sceneBuildIndex)
        {
            active = sceneBuildIndex;
            // The new scene is built at once, inside this call, whereas Unity loads it in the next
            // frame.
            Engine.Load(() => sceneBuilder(sceneBuildIndex));
        }
    }
}
