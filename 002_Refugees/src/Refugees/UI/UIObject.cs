/*
 * Caches the component's transform as a RectTransform, so UI scripts read it through a property
 * without casting on every access.
 */
using UnityEngine;

using Refugees.Game;

namespace Refugees.UI
{
    public class UIObject : MonoBehaviour
    {
        private RectTransform m_transform;
        public new RectTransform transform
        {
            get
            {
                if (m_transform == null)
                    m_transform = (RectTransform)base.transform;
                return m_transform;
            }
        }
    }
}
