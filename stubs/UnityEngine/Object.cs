// Stand-in for the Unity engine's object model: objects, game objects, components, transforms and
// MonoBehaviour. Engine.cs runs their lifecycle; there is no renderer and no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] string _name;

        public virtual string name { get => _name; set => _name = value; }

        static bool Gone(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Gone(o);
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
        /// <summary>
        /// Keeps the root of the given object's tree at any depth, whereas Unity only keeps root
        /// objects and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) =>
            ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject._keep = true;
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object => Engine.Clone(original, parent);
        public static Object FindObjectOfType(Type type) => Engine.Find(type, false).FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
            (T)(Object)Engine.Find(typeof(T), includeInactive).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => Engine.Find(type, false).ToArray();
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _active = true, _inScene, _keep;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform as its first component, where Unity gives a plain
            // Transform to objects outside a UI.
            _components.Add(new RectTransform { _gameObject = this });
            Engine.AddRoot(this);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _active;
        public bool activeInHierarchy =>
            _active && (transform.parent == null ? _inScene : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            _active = value;
            if (activeInHierarchy != was) Engine.Activation(this, !was);
        }

        public T GetComponent<T>() => (T)(object)_components.FirstOrDefault(c => c is T);

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T));
            component._gameObject = this;
            _components.Add(component);
            if (activeInHierarchy) Engine.Wake(component);
            return component;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }
        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform _parent;
        [NonSerialized] internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        List<Transform> Siblings => _parent == null ? Engine.Roots : _parent._children;

        public void SetParent(Transform parent)
        {
            bool was = gameObject.activeInHierarchy;
            Siblings.Remove(this);
            _parent = parent;
            Siblings.Add(this);
            if (gameObject.activeInHierarchy != was) Engine.Activation(gameObject, !was);
        }

        public void SetSiblingIndex(int index)
        {
            Siblings.Remove(this);
            Siblings.Insert(Math.Min(index, Siblings.Count), this);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        /// <summary>
        /// No rotation here, so a local point maps to the position plus the point scaled by
        /// lossyScale, whereas Unity also applies the rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) => position + Vector3.Scale(lossyScale, point);
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale, offset = point - position;
            return new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
        }
        public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        /// <summary>
        /// Anchors are left out and sizeDelta is taken as the full size, so the default pivot (0.5,
        /// 0.5) and size (100, 100) give a rect from (-50, -50) to (50, 50); in Unity the size also
        /// grows with the anchor span.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }
    }

    public class MonoBehaviour : Component
    {
        [NonSerialized] internal bool _awake, _enabled, _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(this);
        /// <summary>
        /// Runs as a coroutine, so StopAllCoroutines or disabling the behaviour cancels it, which
        /// neither does for Unity's Invoke.
        /// </summary>
        public void Invoke(string methodName, float time) => StartCoroutine(InvokeLater(methodName, time));

        IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Engine.Send(this, methodName);
        }
    }
}
