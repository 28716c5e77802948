// Stand-in for UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI and TextMeshPro: the state of
// each widget and its events; no drawing. host/ clicks, types and drags through these members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        /// <summary>Listeners set in the scene, which copies of a prefab point at their own objects.</summary>
        [NonSerialized] internal List<(Object target, MethodInfo method, object[] arguments)> _persistent =
            new List<(Object, MethodInfo, object[])>();

        internal void InvokePersistent()
        {
            foreach (var (target, method, arguments) in _persistent.ToList())
                if (target != null) Engine.Call(() => method.Invoke(target, arguments));
        }

        internal UnityEventBase Clone(Dictionary<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy._persistent = _persistent.Select(p =>
                (map.TryGetValue(p.target, out var mapped) ? (Object)mapped : p.target, p.method, p.arguments)).ToList();
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<Action> _calls = new List<Action>();

        public void AddListener(Action call) => _calls.Add(call);
        public void RemoveListener(Action call) => _calls.Remove(call);
        public void RemoveAllListeners() => _calls.Clear();
        public void AddPersistentListener(Action call) => _persistent.Add(((Object)call.Target, call.Method, null));
        public void AddPersistentListener(Action<string> call, string argument) =>
            _persistent.Add(((Object)call.Target, call.Method, new object[] { argument }));

        public void Invoke()
        {
            InvokePersistent();
            foreach (var call in _calls.ToList()) Engine.Call(call);
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<Action<T0>> _calls = new List<Action<T0>>();

        public void AddListener(Action<T0> call) => _calls.Add(call);
        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (var call in _calls.ToList()) Engine.Call(() => call(arg0));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class EventSystem
    {
        /// <summary>
        /// Always the same instance in this stub; in Unity it is null until a scene has an active
        /// EventSystem.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        public GameObject currentSelectedGameObject { get; internal set; }
    }

    public enum EventTriggerType { PointerDown = 2, PointerUp = 3, BeginDrag = 13, EndDrag = 14 }

    public class EventTrigger : MonoBehaviour
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.Where(e => e.eventID == id).ToList()) entry.callback.Invoke(eventData);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Component
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public class Selectable : Component
    {
        public bool interactable = true;

        public Image image => GetComponent<Image>();
        public void Select() => EventSystems.EventSystem.current.currentSelectedGameObject = gameObject;
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class Toggle : Selectable
    {
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public float minValue, maxValue = 1;
        public Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();
        float _value;

        public float value
        {
            get => _value;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }
    }

    public class ScrollRect : Component
    {
        public RectTransform viewport;
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Does nothing in this stub, while Unity recalculates the layout under layoutRoot at once,
        /// so sizes and positions stay as they were set.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public enum ContentType { Standard, Password = 7 }

        public ContentType contentType;
        public string text = "";
        public bool isFocused => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == gameObject;
        /// <summary>
        /// Does nothing here; in TextMeshPro it refreshes the shown label from text straight away.
        /// </summary>
        public void ForceLabelUpdate() { }
    }
}
