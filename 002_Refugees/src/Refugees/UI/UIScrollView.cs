/*
 * Scrolls a content rect inside a view rect, either by pointer drag or from a normalized position,
 * and keeps the content's vertical anchored position between bounds derived from both heights.
 * OnBeginDrag records where the content and the pointer started, and each OnDrag measures the
 * pointer's offset from that start in view-local coordinates and eases the content toward the
 * resulting target. Both paths clamp through GetWithinBoundsPosition, which changes only y.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Refugees.UI
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class UIScrollView : UIBehaviour, IEventSystemHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler
    {
        public RectTransform transform
        {
            get { return (RectTransform)base.transform; }
        }
        public RectTransform m_view;
        public RectTransform m_content;

        public bool m_allowHorizontal = true;
        public bool m_allowVertical = true;

        public bool m_fitHorizontal = true;
        public bool m_fitVertical = true;


        Vector2 m_contentStartDragPosition;
        Vector2 m_startDragCursorPosition;


        /// <summary>
        /// Clamps y so the content edge never pulls inside the view: with a view 100 high, content
        /// 300 high and pivot.y 1, y stays between 0 and 200.
        /// </summary>
        private void GetWithinBoundsPosition(ref Vector2 pos, RectTransform rt)
        {
            Vector2 size = new Vector2(m_view.rect.width, m_view.rect.height);
            float bottom = -size.y;
            
            pos.y = Mathf.Clamp(pos.y, bottom - rt.rect.height * (1f-rt.pivot.y) + size.y, bottom + rt.rect.height * rt.pivot.y);
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            m_contentStartDragPosition = m_content.anchoredPosition;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(m_view, eventData.position, eventData.pressEventCamera, out m_startDragCursorPosition);
        }
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 currentLocalCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(m_view, eventData.position, eventData.pressEventCamera, out currentLocalCursor))
                return;

            // The target is the start position shifted by the pointer's travel, so dragging 30
            // units up moves the content 30 units up.
            Vector2 pointerDelta = m_startDragCursorPosition - currentLocalCursor;
            Vector2 position = m_contentStartDragPosition - pointerDelta;

            // Adding the gap to the current position once more puts the target at 2·position −
            // current, so a position of 100 with a current value of 80 becomes 120.
            Vector2 correctDelta = position - m_content.anchoredPosition;
            
            position += correctDelta;

            // x is held at the drag start, so drags move the content only vertically.
            position.x = m_contentStartDragPosition.x;
            GetWithinBoundsPosition(ref position, m_content);


            // Each frame eases a fraction of 20·deltaTime of the way, about a third at 60 frames
            // per second; Lerp clamps the fraction to 1 on slow frames.
            m_content.anchoredPosition = Vector3.Lerp(m_content.anchoredPosition, position, 20f * Time.deltaTime);



        }


        /// <summary>
        /// normalizedPosition x is scaled by view width and y by the scrollable range, so that
        /// positive y scrolls down. The result is then clamped, so values above 1 pin to the end.
        /// </summary>
        public void SetNormalizedPosition(Vector2 normalizedPosition)
        {
            Vector2 pos = normalizedPosition;
            Vector2 size = new Vector2(m_view.rect.width, m_view.rect.height);
            pos.x *= size.x;
            // With pivot.y 1, content 300 and view 100, an input of 0 gives y 0 and an input of 1
            // gives y 200, which are the two bounds.
            pos.y = pos.y * (m_content.rect.height - size.y) - m_content.rect.height * (1f - m_content.pivot.y);


            GetWithinBoundsPosition(ref pos, m_content);
            

            m_content.anchoredPosition = pos;
        }


        public void OnEndDrag(PointerEventData eventData)
        {

        }

        public void LayoutComplete()
        {
        }

        public void GraphicUpdateComplete()
        {
        }
    }

}
