/*
 * Eases a RectTransform's anchored position toward an offset and its scale toward a target scale
 * while the pointer is over it, and back again afterwards. The pointer handlers only set a flag,
 * and Update does the per-frame interpolation. Start records the resting position and scale used
 * as return targets, and the component also runs in edit mode.
 */
using UnityEngine;
using Refugees.EditorAttributes;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class UIElementAnimator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private RectTransform m_rectTransform;
    public new RectTransform transform
    {
        get
        {
            if (m_rectTransform == null)
                m_rectTransform = (RectTransform)base.transform;
            return m_rectTransform;
        }
    }

    bool mouseOver = false;

    public bool moveOnMouseOver;
    /// <summary>
    /// Not serialized and can be set from code to move the element regardless of the pointer, but
    /// Update overwrites it every frame when moveOnMouseOver is set.
    /// </summary>
    [System.NonSerialized]
    public bool moveToOffset = false;

    Vector3 originalPosition;

    public float onMouseOverSpeed;
    public Vector3 onMouseOverOffset;

    public bool scaleOnMouseOver;

    Vector3 originalScale;

    public Vector3 onMouseOverScale;

    // Use this for initialization
    void Start()
    {
        originalPosition = transform.anchoredPosition3D;
        originalScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {
        if (moveOnMouseOver)
            moveToOffset = mouseOver;

        // The Lerp factor is speed times frame time; with a speed of 10 and a 0.016 s frame, each
        // frame closes 16% of the remaining gap, and Vector3.Lerp clamps factors above 1 so it
        // snaps.
        if (moveToOffset)
            transform.anchoredPosition3D = Vector3.Lerp(transform.anchoredPosition3D, originalPosition + onMouseOverOffset, onMouseOverSpeed*Time.deltaTime);
        else
            transform.anchoredPosition3D = Vector3.Lerp(transform.anchoredPosition3D, originalPosition, onMouseOverSpeed * Time.deltaTime);

        // Scaling uses the same speed as movement but depends only on the pointer flag, not on
        // moveToOffset.
        if (scaleOnMouseOver)
        {
            if (mouseOver)
                transform.localScale = Vector3.Lerp(transform.localScale, onMouseOverScale, onMouseOverSpeed * Time.deltaTime);
            else
                transform.localScale = Vector3.Lerp(transform.localScale, originalScale, onMouseOverSpeed * Time.deltaTime);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        mouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        mouseOver = false;
    }
}
