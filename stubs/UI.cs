// Stand-in for the engine's events, event system and UI widgets, written for this project; not
// the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        /// <summary>
        /// The behaviour enabled last becomes current, and disabling it leaves it current; Unity
        /// instead keeps a list of enabled event systems, makes the first one current and drops an
        /// event system from that list when it is disabled.
        /// </summary>
        protected override void OnEnable() { current = this; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public bool raycastTarget = true;
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>Without a material of its own a graphic gets a default one, made on first use.</summary>
        public virtual Material material
        {
            // Makes and keeps a new material for each graphic, whereas Unity returns a shared
            // default material and leaves the field null.
            get { return m_Material ?? (m_Material = new Material(Shader.Find("UI/Default"))); }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }

    public class Text : MaskableGraphic
    {
        public string text = string.Empty;
    }

    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>The active graphics under this canvas whose screen rectangle holds the position.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            // Tests the pointer position against world-space corners with no camera and appends
            // hits in hierarchy order, whereas Unity's raycaster works in screen space and sorts
            // hits by depth, topmost first.
            var corners = new Vector3[4];
            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                if (!g.raycastTarget || !g.enabled || g.rectTransform == null) continue;
                g.rectTransform.GetWorldCorners(corners);
                float minX = corners.Min(c => c.x), maxX = corners.Max(c => c.x);
                float minY = corners.Min(c => c.y), maxY = corners.Max(c => c.y);
                var p = eventData.position;
                if (p.x >= minX && p.x <= maxX && p.y >= minY && p.y <= maxY)
                    resultAppendList.Add(new RaycastResult { gameObject = g.gameObject, module = this });
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        /// <summary>
        /// No pointer click in this stub invokes onClick, whereas Unity's Button fires it on a
        /// click; here it fires only when Invoke is called directly.
        /// </summary>
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null) m_Group.toggles.Remove(this);
                m_Group = value;
                if (m_Group != null && isActiveAndEnabled) Register();
            }
        }
        void Register()
        {
            if (!m_Group.toggles.Contains(this)) m_Group.toggles.Add(this);
            if (m_IsOn) m_Group.NotifyToggleOn(this);
        }
        protected override void OnEnable() { if (m_Group != null) Register(); }
        protected override void OnDisable() { if (m_Group != null) m_Group.toggles.Remove(this); }

        /// <summary>A change fires onValueChanged; one turned on turns the others of its group off.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.toggles.Contains(this))
                {
                    if (!m_IsOn && !m_Group.allowSwitchOff && !m_Group.AnyTogglesOn()) m_IsOn = true;
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
                if (m_IsOn == value) onValueChanged.Invoke(m_IsOn);
            }
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal List<Toggle> toggles = new List<Toggle>();
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in toggles.ToArray())
                if (t != toggle) SwitchOff(t);
        }
        void SwitchOff(Toggle t)
        {
            bool keep = allowSwitchOff;
            allowSwitchOff = true;
            t.isOn = false;
            allowSwitchOff = keep;
        }
        public IEnumerable<Toggle> ActiveToggles() { return toggles.Where(t => t.isOn); }
        public bool AnyTogglesOn() { return toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public float minValue = 0f;
        public float maxValue = 1f;
        [SerializeField] float m_Value;
        public RectTransform handleRect;
        public SliderEvent onValueChanged = new SliderEvent();
        public float value
        {
            get { return m_Value; }
            set
            {
                var v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [SerializeField] string m_Text = string.Empty;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        /// <summary>Set by the host while the field is being edited.</summary>
        public bool isFocused { get; set; }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } }
        public OnChangeEvent onValueChange { get { return m_OnValueChanged; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } }
        public string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? string.Empty;
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }
    }
}
