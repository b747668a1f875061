// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and TextMeshPro's
// TextMeshProUGUI: graphics with their colour, sprite and text, buttons, sliders, event triggers and
// the UI raycast; no layout and no drawing.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D tex;
        public Texture2D texture => tex ?? (tex = new Texture2D(1, 1) { name = name });
    }

    public class Font : Object { }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public static class RectTransformUtility
    {
        /// <summary>With no camera, a screen point is the canvas's world point.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera argument is ignored and the call always returns true. Unity casts a ray
            // through cam for a camera-space canvas and returns false when the ray misses the
            // rectangle's plane.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        static Material defaultMaterial;
        public Color color = Color.white;
        public bool raycastTarget = true;
        [SerializeField] Material m_Material;
        public Material material
        {
            get => m_Material ?? (defaultMaterial ?? (defaultMaterial = new Material(Shader.Find("UI/Default"))));
            set => m_Material = value;
        }
        public RectTransform rectTransform => gameObject.MakeRect();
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

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        [SerializeField] Image m_Image;
        public Image image { get => m_Image ?? GetComponent<Image>(); set => m_Image = value; }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A pointer click: only an interactable button that is active in the hierarchy answers.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && isActiveAndEnabled) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Values are clamped to 0..1, and the stub has no minValue, maxValue or onValueChanged.
        /// Unity's Slider clamps to its own range and fires onValueChanged when the value changes.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    /// <summary>Runtime listeners plus the persistent ones a prefab names; Invoke calls both.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string method, string argument) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = method, argument = argument });

        protected void InvokePersistent(object arg)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (!call.target) continue;
                var m = call.target.GetType().GetMethod(call.methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                var ps = m.GetParameters();
                if (ps.Length == 1 && call.argument != null) arg = Convert.ChangeType(call.argument, ps[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture);
                StandIn.Engine.Guard(() => m.Invoke(call.target, ps.Length == 0 ? null : new[] { arg }));
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var l in listeners.ToArray()) l();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg)
        {
            InvokePersistent(arg);
            foreach (var l in listeners.ToArray()) l(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentEventSystem = eventSystem; }
        public EventSystem currentEventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position;
        public bool dragging;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, BeginDrag, EndDrag }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable] public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get => m_Delegates; set => m_Delegates = value; }

        public void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(data);
        }

        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem current_;
        public static EventSystem current { get => current_ ? current_ : null; set => current_ = value; }

        void Awake() => current_ = this;

        /// <summary>Active raycast-target graphics whose rectangle holds the pointer, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<RaycastResult>();
            foreach (var root in StandIn.Engine.Roots()) Collect(root.transform, eventData.position, hits);
            hits.Reverse();
            raycastResults.AddRange(hits);
        }

        static void Collect(Transform t, Vector2 p, List<RaycastResult> hits)
        {
            if (!t.gameObject.activeSelf) return;
            if (t is RectTransform rt)
            {
                var g = t.GetComponent<UI.Graphic>();
                if (g != null && g.enabled && g.raycastTarget && Contains(rt, p))
                    hits.Add(new RaycastResult { gameObject = t.gameObject });
            }
            foreach (var ch in t.children) Collect(ch, p, hits);
        }

        public static bool Contains(RectTransform rt, Vector2 p)
        {
            // The position is taken as the rectangle's centre, and rotation is ignored. Unity
            // places the rectangle by its pivot, so a pivot away from the middle gives a different
            // hit area there.
            var c = rt.position; var s = rt.lossyScale;
            float hw = Mathf.Abs(rt.sizeDelta.x * s.x) / 2, hh = Mathf.Abs(rt.sizeDelta.y * s.y) / 2;
            return p.x >= c.x - hw && p.x <= c.x + hw && p.y >= c.y - hh && p.y <= c.y + hh;
        }
    }
}
