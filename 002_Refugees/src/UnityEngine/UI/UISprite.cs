/*
 * Graphic that renders with its material alone: one material slot set from m_Material and no
 * texture.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class UISprite : Graphic
    {
        protected override void UpdateMaterial()
        {
            canvasRenderer.materialCount = 1;
            canvasRenderer.SetMaterial(m_Material, 0);
            canvasRenderer.SetTexture(null);
        }

    }
}
