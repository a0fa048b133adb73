/*
 * Forwards pointer enter, exit and click on a UI element as C# events that pass the trigger itself
 * along with the event data.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;
public class UITrigger : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler,  IPointerEnterHandler, IPointerExitHandler
{
    public delegate void UITRIGGER_POINTER_EVENT(UITrigger trigger, PointerEventData data);

    public event UITRIGGER_POINTER_EVENT onPointerEnter;
    public event UITRIGGER_POINTER_EVENT onPointerExit;

    public event UITRIGGER_POINTER_EVENT onPointerClick;

    RectTransform m_rectTransform;
    public RectTransform transform
    {
        get
        {
            // The cached cast throws InvalidCastException if the object has a plain Transform.
            if (m_rectTransform == null)
                m_rectTransform = (RectTransform)base.transform;

            return m_rectTransform;
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only enter checks enabled; exit and click still fire on a disabled component.
        if (!enabled)
            return;

        if (onPointerEnter!=null)
            onPointerEnter(this, eventData);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if (onPointerExit != null)
            onPointerExit(this, eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onPointerClick!= null)
            onPointerClick(this, eventData);
    }
}
