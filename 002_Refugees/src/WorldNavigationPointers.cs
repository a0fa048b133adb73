/*
 * Shows screen-space pointers for world Transforms, each an Image inside m_viewRT with an optional
 * arrow child. AddPointer builds the images, stores them by target and starts a coroutine that
 * scales the pointer up from zero. Each frame Update moves every pointer to its target's screen
 * position clamped to the view edges and turns it toward the target, then hides any active pointer
 * that lies within distanceThreshold of another active one. Hidden pointers are switched back on
 * by the next frame's UpdatePointer, so the overlap check is redone every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WorldNavigationPointers : MonoBehaviour
{
    private class _Pointer
    {
        public Color color;
        public UnityEngine.UI.Image mainIMG;
        public UnityEngine.UI.Image arrowIMG;
        public RectTransform mainRT;
        public RectTransform arrowRT;

        public GameObject gameObject
        {
            get
            {
                return mainRT.gameObject;
            }
        }

        /// <summary>
        /// Tracks visibility separately from the GameObject so the overlap and hide checks read the
        /// pointer's own state.
        /// </summary>
        private bool m_active = true;
        public void SetActive(bool active)
        {
            m_active = active;

            mainRT.gameObject.SetActive(active);

            if (arrowRT != null)
            {
                arrowRT.gameObject.SetActive(active);
            }
        }

        public bool IsActive()
        {
            return m_active;
        }
    }

    /// <summary>
    /// One pointer per target; targets are the keys, so a Transform can only be added once.
    /// </summary>
    Dictionary<Transform, _Pointer> m_pointers = new Dictionary<Transform, _Pointer>();

    public float distanceThreshold = 10f;
    public float apearTime = 1f;
    public float pointerScale = 1f;

    public RectTransform m_screenRT;
    public RectTransform m_viewRT;

    public Sprite pointerSprite;
    public bool hideShown = false;
    public Sprite arrowSprite;

    /// <summary>
    /// Dictionary.Add throws for a target that already has a pointer, so HasTarget can be checked
    /// first.
    /// </summary>
    public void AddPointer(Transform target, Sprite sprite, Color color, bool hideArrow)
    {
        var imgTarget = new GameObject(string.Format("_ptr_{0}", m_pointers.Count));
        RectTransform ptrRT = imgTarget.AddComponent< RectTransform>();
        ptrRT.SetParent(m_viewRT, false);
        ptrRT.sizeDelta = new Vector2(50f, 50f);

        UnityEngine.UI.Image ptrIMG = imgTarget.AddComponent<UnityEngine.UI.Image>();
        ptrIMG.sprite = (sprite == null) ? pointerSprite : sprite;
        ptrIMG.color = color;
        ptrIMG.raycastTarget = false;

        RectTransform arrowRT = null;
        UnityEngine.UI.Image arrowIMG = null;
        if (arrowSprite != null && !hideArrow)
        {
            //create arrow on top 
            var imgArrow = new GameObject("_arrow_");
            arrowRT = imgArrow.AddComponent<RectTransform>();
            arrowRT.SetParent(ptrRT, false);
            // The arrow is a quarter of the pointer, e.g. 12.5 by 12.5 for the 50 by 50 pointer.
            arrowRT.sizeDelta = new Vector2(ptrRT.sizeDelta.x / 4f, ptrRT.sizeDelta.y / 4f);
            // A pivot 1.5 heights below the arrow puts it about 18.75 units from the pointer
            // centre, so turning arrowRT.up swings it around the pointer.
            arrowRT.pivot = new Vector2(0.5f, -1.5f);
            arrowRT.anchoredPosition = Vector2.zero;

            arrowIMG = imgArrow.AddComponent<UnityEngine.UI.Image>();
            arrowIMG.sprite = arrowSprite;
            arrowIMG.color = color;
            arrowIMG.raycastTarget = false;
        }

        var ptr = new _Pointer
        {
            mainRT = ptrRT,
            mainIMG = ptrIMG,
            arrowRT = arrowRT,
            arrowIMG = arrowIMG,
            color = color
        };

        m_pointers.Add(target, ptr);

        StartCoroutine(ApearPointer(ptr));
    }

    public bool HasTarget(Transform target)
    {
        return m_pointers.ContainsKey(target);
    }

    public void RemovePointer(Transform target)
    {
        var ttp = m_pointers[target];

        m_pointers.Remove(target);

        // Destroying the pointer object also removes its arrow, which is a child of it.
        DestroyObject(ttp.mainRT.gameObject);
    }

    public List<Transform> GetAllTargets()
    {
        return new List<Transform>(m_pointers.Keys);
    }

    public void ClearAll()
    {
        // Keys are copied first because removing entries while enumerating the dictionary would
        // break the enumeration.
        var keys = new List<Transform>(m_pointers.Keys);
        foreach (var k in keys)
        {
            RemovePointer(k);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshing every pointer first also switches back on any pointer the overlap pass hid
        // last frame.
        foreach (var ptr in m_pointers)
        {
            UpdatePointer(ptr.Value, ptr.Key);
        }

        foreach (var me in m_pointers)
        {
            foreach (var you in m_pointers)
            {
                if (me.Value.mainRT == you.Value.mainRT)
                    continue;

                if (!me.Value.IsActive() || !you.Value.IsActive())
                    continue;

                Vector2 meRtPos = me.Value.mainRT.anchoredPosition;
                Vector2 youRtPos = you.Value.mainRT.anchoredPosition;

                // Each ordered pair is checked, and once the later pointer is hidden it is skipped
                // as "me", so the pointer reached first in iteration stays visible.
                if (Vector2.Distance(meRtPos, youRtPos) < distanceThreshold)
                {
                    you.Value.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Grows the scale from zero to pointerScale over apearTime, e.g. halfway through a 1 second
    /// appear the scale is 0.5 × pointerScale.
    /// </summary>
    private IEnumerator ApearPointer(_Pointer ptr)
    {
        var time = apearTime;
        var timer = 0f;

        Vector3 startScale = Vector3.zero;
        Vector3 endScale = Vector3.one * pointerScale;

        // The loop stops early if the pointer is hidden, and a zero apearTime skips it entirely.
        while (ptr.IsActive() && timer < time)
        {
            ptr.mainRT.localScale = Vector3.Lerp(startScale, endScale, timer / time);
            timer += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        // Snaps to the final scale because the last lerp step stops short of 1.
        ptr.mainRT.localScale = endScale;

        yield break;
    }

    void UpdatePointer(_Pointer pointer, Transform target)
    {
        var targetPoint = target.position;

        // The target is projected with the main camera, while the pointer's own screen point below
        // uses a null camera, as for an overlay canvas.
        var uiPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, targetPoint);

        //try to hide if target pointer in inside the world screen, and UI screen pointer is overlapping it
        if (hideShown)
        {
            bool wsOver = RectTransformUtility.RectangleContainsScreenPoint(m_screenRT, uiPoint);
            bool wsIsShown = pointer.IsActive();

            // When the target is on screen the pointer is hidden; once it leaves, the pointer is
            // shown again but only placed on the next frame because of the return.
            if (wsOver && wsIsShown)
            {
                pointer.SetActive(false);
                return;
            }
            else if (!wsOver && !wsIsShown)
            {
                pointer.SetActive(true);
                return;
            }
        }
        else if (!pointer.IsActive())
        {
            pointer.SetActive(true);
        }

        var ptrPoint = RectTransformUtility.WorldToScreenPoint(null, pointer.mainRT.position);
        // Direction on screen from the pointer toward its target.
        var dir = (uiPoint - ptrPoint).normalized;

        //arrows
        if (pointer.arrowRT != null)
        {
            // With an arrow the pointer stays upright and only the arrow turns; without one the
            // whole image turns.
            pointer.mainRT.up = Vector2.up;
            pointer.arrowRT.up = dir;
        }
        else
        {
            pointer.mainRT.up = dir;
        }

        Vector2 res;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_viewRT, uiPoint, null, out res))
        {
            float viewWidth = m_viewRT.rect.width;
            float viewHeight = m_viewRT.rect.height;

            // Keeps the pointer on the view's edge when the target is off it, e.g. a local point
            // of (1000, 50) in an 800 by 600 view becomes (400, 50).
            res.x = Mathf.Clamp(res.x, -viewWidth / 2f, viewWidth / 2f);
            res.y = Mathf.Clamp(res.y, -viewHeight / 2f, viewHeight / 2f);

            pointer.mainRT.anchoredPosition = res;
        }
    }
}
