// Stand-in for the Unity player loop: scene membership, lifecycle messages by reflection, coroutines,
// Instantiate copies, Destroy at the end of the frame and scene reloads. host/ drives it through Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Objects made while this is set stay out of the scene (prefabs, a scene being built).</summary>
        public static bool Building;
        /// <summary>Builds the scene again when SceneManager.LoadScene asks for it.</summary>
        public static Action SceneBuilder;
        public static string CompanyName = "DefaultCompany", ProductName = "Launcher", Version = "1.0";
        public static bool Quitting { get; private set; }

        internal static readonly List<Transform> Roots = new List<Transform>();
        internal static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        internal static bool Reload;
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> s_destroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        public static List<GameObject> Scene =>
            Roots.Select(t => t.gameObject).Where(go => go._inScene && !go._destroyed).ToList();

        public static void Load(params GameObject[] roots)
        {
            foreach (var go in roots)
            {
                go._inScene = true;
                if (go.activeInHierarchy) Activation(go, true);
            }
        }

        public static void Press(KeyCode key) => Keys.Add(key);

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            var live = Behaviours().ToList();
            foreach (var b in live.Where(b => !b._started))
            {
                if (!b._enabled) continue;
                b._started = true;
                if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (var b in live)
                if (b._enabled && b._started) Send(b, "Update");
            foreach (var c in s_coroutines.ToList())
                if (c.Ready()) c.MoveNext();
            Keys.Clear();
            foreach (var d in s_destroys.Where(d => d.at <= Time.time).ToList())
            {
                s_destroys.Remove(d);
                Kill(d.obj);
            }
            if (!Reload) return;
            Reload = false;
            foreach (var go in Scene.Where(go => !go._keep)) Kill(go);
            SceneBuilder?.Invoke();
        }

        /// <summary>
        /// Only sets Quitting and sends OnApplicationQuit to enabled behaviours, so no object is
        /// destroyed and no OnDestroy is sent, whereas a quitting Unity player destroys its
        /// objects.
        /// </summary>
        public static void Quit()
        {
            Quitting = true;
            foreach (var b in Behaviours().ToList()) Send(b, "OnApplicationQuit");
        }

        /// <summary>Destroys every object, kept ones too, and ends the requests under way and their connections, so that a new scene starts clean.</summary>
        public static void Reset()
        {
            Networking.UnityWebRequest.CancelAll();
            foreach (var t in Roots.ToList()) Kill(t.gameObject);
            Roots.Clear();
            s_coroutines.Clear();
            s_destroys.Clear();
            Keys.Clear();
            Reload = Quitting = false;
        }

        internal static void AddRoot(GameObject go)
        {
            go._inScene = !Building;
            Roots.Add(go.transform);
        }

        static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform._children.ToList().SelectMany(t => Tree(t.gameObject)));

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Scene.SelectMany(Tree).SelectMany(go => go._components.OfType<MonoBehaviour>()).Where(b => b._enabled);

        internal static IEnumerable<Component> Find(Type type, bool includeInactive) =>
            Scene.SelectMany(Tree).Where(go => includeInactive || go.activeInHierarchy)
                .SelectMany(go => go._components).Where(type.IsInstanceOfType);

        internal static void Activation(GameObject go, bool on)
        {
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (on) Wake(b);
                else Disable(b);
            }
            foreach (var t in go.transform._children.ToList())
                if (t.gameObject._active) Activation(t.gameObject, on);
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour b) || b._enabled) return;
            if (!b._awake)
            {
                b._awake = true;
                Send(b, "Awake");
            }
            if (b._destroyed || !b.gameObject.activeInHierarchy) return;
            b._enabled = true;
            Send(b, "OnEnable");
        }

        static void Disable(MonoBehaviour b)
        {
            if (!b._enabled) return;
            b._enabled = false;
            Send(b, "OnDisable");
            StopCoroutines(b);
        }

        /// <summary>Calls a message on the most-derived class that declares it, private ones included.</summary>
        internal static object Send(MonoBehaviour b, string message)
        {
            var key = (b.GetType(), message);
            if (!s_methods.TryGetValue(key, out var method))
            {
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                        BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[key] = method;
            }
            object result = null;
            if (method != null) Call(() => result = method.Invoke(b, null));
            return result;
        }

        /// <summary>Runs a callback; what it throws is logged and the loop goes on.</summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            s_coroutines.Add(coroutine);
            coroutine.MoveNext();
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in s_coroutines.Where(c => c.owner == (object)owner).ToList()) c.Finish();
        }

        internal static void Finished(Coroutine coroutine) => s_coroutines.Remove(coroutine);

        internal static void Destroy(Object obj, float t) => s_destroys.Add((obj, Time.time + t));

        static void Kill(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Activation(go, false);
                foreach (var each in Tree(go).ToList())
                {
                    foreach (var c in each._components.ToList()) Kill(c);
                    each._destroyed = true;
                }
                (go.transform._parent == null ? Roots : go.transform._parent._children).Remove(go.transform);
                return;
            }
            if (obj is MonoBehaviour b)
            {
                Disable(b);
                if (b._awake) Send(b, "OnDestroy");
                StopCoroutines(b);
            }
            if (obj is Component component && !(obj is Transform)) component._gameObject._components.Remove(component);
            obj._destroyed = true;
        }

        /// <summary>
        /// Instantiate: copies the whole object tree; references inside it point at the copies, the
        /// ones outside it (other prefabs) stay. Scripts copy their serialized fields.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>();
            bool building = Building;
            Building = true;
            var copy = CopyTree(source, map);
            Building = building;
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent);
            else Load(copy);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { _active = source._active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var c in source._components.Skip(1))
            {
                var added = (Component)Activator.CreateInstance(c.GetType());
                added._gameObject = copy;
                copy._components.Add(added);
                map[c] = added;
            }
            foreach (var child in source.transform._children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            for (var type = source.GetType(); type != typeof(Object); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                             BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) && type.Assembly != typeof(Object).Assembly) continue;
                    var value = f.GetValue(source);
                    // Values that are neither mapped objects nor UnityEvents are assigned as the
                    // same instance, lists and arrays included, so the original and the copy share
                    // them; Unity's Instantiate gives the copy its own serialized data.
                    f.SetValue(copy, value is Object o && map.TryGetValue(o, out var mapped) ? mapped
                        : value is Events.UnityEventBase e ? e.Clone(map) : value);
                }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal System.Threading.Tasks.Task _task;
        public bool isDone => _task.IsCompleted;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        object _waiting;
        float _until;

        internal bool Ready()
        {
            bool ready = false;
            // A yielded IEnumerator falls to the last case, so the routine resumes next frame
            // without running it, whereas Unity runs such a value as a nested coroutine and waits
            // for it to end.
            Engine.Call(() => ready = !done && (_waiting switch
            {
                WaitForSeconds _ => Time.time >= _until,
                WaitUntil w => w.predicate(),
                AsyncOperation a => a.isDone,
                Coroutine c => c.done,
                _ => true
            }));
            return ready;
        }

        internal void MoveNext()
        {
            bool more = false;
            Engine.Call(() => more = routine.MoveNext());
            if (!more)
            {
                Finish();
                return;
            }
            _waiting = routine.Current;
            if (_waiting is WaitForSeconds wait) _until = Time.time + wait.seconds;
        }

        internal void Finish()
        {
            done = true;
            Engine.Finished(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex => 0;
    }

    public static class SceneManager
    {
        /// <summary>
        /// Always gives build index 0, and LoadScene ignores the index it is passed and reruns
        /// SceneBuilder after the frame, so every load rebuilds the same scene, unlike Unity, which
        /// loads the scene at that index.
        /// </summary>
        public static Scene GetActiveScene() => default;
        /// <summary>At the end of the frame the scene's objects, but kept ones, go and the scene is built again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.Reload = true;
    }
}
