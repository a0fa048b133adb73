// Stand-in for the Unity engine API (UnityEngine.UI): selectables keep their state and raise their events; no colour transitions.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color disabledColor { get; set; }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock {
                    normalColor = new Color(1f, 1f, 1f, 1f), highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        protected override void Awake()
        {
            if (m_TargetGraphic == null)
                m_TargetGraphic = GetComponent<Graphic>();
        }

        /// <summary>Interactable, and no enabled CanvasGroup above (or on) this object forbids interaction.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                // Unity stops climbing at a group that has ignoreParentGroups set; this stub
                // checks the group on every ancestor.
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.interactable) return false;
            }
            return true;
        }

        /// <summary>Makes this the event system's selected object, which Submit presses; no highlight is drawn.</summary>
        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.m_CurrentSelected = gameObject; }

        /// <summary>
        /// Unity selects the object on a left press and tracks press and hover to tint the target
        /// graphic; here these four handlers do nothing.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A left click on an active, interactable button raises onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
                return;
            Press();
        }

        /// <summary>Submit on the selected button presses it as a click does.</summary>
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }

        void Press()
        {
            if (!IsActive() || !IsInteractable())
                return;
            m_OnClick.Invoke();
        }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Like the engine: ignored while there are no options or when unchanged; otherwise clamped and announced.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); RefreshShownValue(); }
        // Would show the chosen option's caption; nothing is drawn.
        public void RefreshShownValue() { }

        /// <summary>Like the engine: a click opens the child "Dropdown List" with an object "Item i: caption" per option.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || transform.Find("Dropdown List") != null) return;
            // Unity also lays a Blocker over the root canvas that closes the list on a click
            // outside it; none is made here, so only an item click closes the list.
            var list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < m_Options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + m_Options[i].text);
                item.transform.SetParent(list.transform, false);
                item.AddComponent<DropdownItem>().m_Index = i;
            }
        }

        /// <summary>Clicking an item chooses its option and closes the list.</summary>
        public class DropdownItem : MonoBehaviour, IPointerClickHandler
        {
            internal int m_Index;

            public void OnPointerClick(PointerEventData eventData)
            {
                Dropdown dropdown = GetComponentInParent<Dropdown>();
                dropdown.value = m_Index;
                Destroy(transform.parent.gameObject);
            }
        }
    }

    public class Scrollbar : Selectable, IDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField] Direction m_Direction;
        [SerializeField] float m_Value;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        /// <summary>Kept within 0..1; a change is announced.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == m_Value) return;
                m_Value = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        /// <summary>
        /// Unity, when the bar is pressed off its handle, steps the value toward the pointer by the
        /// bar's size while held; here the value jumps straight to the pointer's place.
        /// </summary>
        public override void OnPointerDown(PointerEventData eventData) { SetValueAt(eventData); }
        public virtual void OnDrag(PointerEventData eventData) { SetValueAt(eventData); }

        /// <summary>Like the engine: a left press or drag on an active, interactable bar takes the pointer's place along its rect.</summary>
        void SetValueAt(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            var rt = (RectTransform)transform;
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, null, out local);
            Rect r = rt.rect;
            bool horizontal = m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
            float along = horizontal ? (local.x - r.x) / r.width : (local.y - r.y) / r.height;
            value = m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom ? 1f - along : along;
        }
    }
}
