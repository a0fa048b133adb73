// Stand-in for the Unity engine API (UnityEngine.EventSystems): event system, input modules and raycaster bases; no raycasting.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current { get { return s_Systems.Count > 0 ? s_Systems[0] : null; } }

        /// <summary>The selected object (Selectable.Select).</summary>
        internal GameObject m_CurrentSelected;

        /// <summary>As the current input module does each frame: Submit pressed sends OnSubmit to the selected object.</summary>
        protected virtual void Update()
        {
            if (current != this || m_CurrentSelected == null || !Input.GetButtonDown("Submit")) return;
            var data = new BaseEventData(this);
            foreach (ISubmitHandler h in m_CurrentSelected.GetComponents<ISubmitHandler>()) h.OnSubmit(data);
        }

        protected override void OnEnable() { base.OnEnable(); s_Systems.Add(this); }
        protected override void OnDisable() { s_Systems.Remove(this); base.OnDisable(); }

        /// <summary>True when the mouse pointer's last event data has an object under it.</summary>
        public bool IsPointerOverGameObject()
        {
            BaseInputModule module = GetComponent<BaseInputModule>();
            return module != null && module.IsPointerOverGameObject(-1);
        }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected internal Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected PointerEventData GetLastPointerEventData(int id)
        {
            PointerEventData data;
            m_PointerData.TryGetValue(id, out data);
            return data;
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData data = GetLastPointerEventData(pointerId);
            return data != null && data.pointerEnter != null;
        }
    }

    public class StandaloneInputModule : PointerInputModule { }

    public abstract class BaseRaycaster : UIBehaviour { }
}
