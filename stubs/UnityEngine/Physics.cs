// Stand-in for the Unity engine API: colliders, rays, layers. No physics world: a raycast tests the ray against each box collider.
namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box collider of an active object on a layer in the mask that the ray meets within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            foreach (GameObject go in Engine.LiveObjects.ToArray())
            {
                if (!Object.IsAlive(go) || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (BoxCollider box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled) continue;
                    // In the box's own space the ray stays a line with the same parameter: a slab test per axis.
                    Transform t = box.transform;
                    Vector3 lo = t.InverseTransformPoint(ray.origin), ld = t.InverseTransformPoint(ray.origin + ray.direction) - lo;
                    Vector3 lmin = box.center - box.size * 0.5f, lmax = box.center + box.size * 0.5f;
                    float[] o = { lo.x, lo.y, lo.z }, d = { ld.x, ld.y, ld.z }, min = { lmin.x, lmin.y, lmin.z }, max = { lmax.x, lmax.y, lmax.z };
                    float near = 0f, far = maxDistance;
                    for (int i = 0; i < 3 && near <= far; i++)
                    {
                        if (Mathf.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) far = -1f; continue; }
                        float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                        near = System.Math.Max(near, System.Math.Min(a, b));
                        far = System.Math.Min(far, System.Math.Max(a, b));
                    }
                    if (near > far || (hitInfo.collider != null && near >= hitInfo.distance)) continue;
                    hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        static readonly System.Collections.Generic.List<string> s_Layers = new System.Collections.Generic.List<string>
            { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Built-in layers by Unity's numbers; any other name gets the next user layer (8, 9, ...).</summary>
        public static int NameToLayer(string layerName)
        {
            int i = s_Layers.IndexOf(layerName);
            if (i >= 0 && layerName != "") return i;
            s_Layers.Add(layerName);
            return s_Layers.Count - 1;
        }
    }
}
