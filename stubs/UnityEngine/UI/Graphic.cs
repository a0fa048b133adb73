// Stand-in for the Unity engine API (UnityEngine.UI): graphics keep their state; no mesh is built and nothing draws.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer)), RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        CanvasRenderer m_CanvasRenderer;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                // Unity returns the canvas default material with its UI shader; this stub's shared
                // default has no shader.
                if (s_DefaultUI == null) s_DefaultUI = new Material((Shader)null);
                return s_DefaultUI;
            }
            set { m_Material = value; }
        }
        public virtual Material materialForRendering { get { return material; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                if (m_CanvasRenderer == null) m_CanvasRenderer = GetComponent<CanvasRenderer>();
                if (m_CanvasRenderer == null) m_CanvasRenderer = gameObject.AddComponent<CanvasRenderer>();
                return m_CanvasRenderer;
            }
        }

        // The engine would rebuild the mesh and material here; nothing is drawn, so these do nothing.
        protected virtual void UpdateGeometry() { }
        protected virtual void UpdateMaterial() { }
        public virtual void GraphicUpdateComplete() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_PreserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Type type { get { return m_Type; } set { m_Type = value; } }
        public bool preserveAspect { get { return m_PreserveAspect; } set { m_PreserveAspect = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;
        TextGenerator m_TextCache;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        /// <summary>
        /// Always 1 here; Unity derives it from the canvas scale factor and the font size.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }
        // Text is not laid out, so the generator stays empty.
        public TextGenerator cachedTextGenerator { get { return m_TextCache ?? (m_TextCache = new TextGenerator()); } }
    }

    public class FontData { }

    public class VertexHelper
    {
        /// <summary>
        /// Nothing fills this list, so any index given below is out of range; Unity's VertexHelper
        /// holds the vertices of a built mesh.
        /// </summary>
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();

        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Vertices[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { m_Vertices[i] = vertex; }
    }
}
