// Stand-in for the Unity engine: physics queries answered from colliders' positions and sizes (no simulation), layers, Rigidbody.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct LayerMask
    {
        static readonly string[] s_names = new string[32];
        static LayerMask()
        {
            s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
        }

        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        /// <summary>Host entry (not Unity): names a user layer.</summary>
        public static void SetLayerName(int layer, string name) { s_names[layer] = name; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(s_names, layerName); }
    }

    public struct Ray
    {
        Vector3 m_origin, m_direction;
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }
        public Vector3 origin { get { return m_origin; } }
        public Vector3 direction { get { return m_direction; } }
        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This always gives the hit collider's own transform, unlike Unity, which gives the
        /// transform of the collider's attached Rigidbody when it has one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>Queries test the collider's local box in its transform's space, so position, rotation and scale count.</summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        internal abstract Vector3 LocalCenter { get; }
        internal abstract Vector3 LocalHalfSize { get; }

        internal Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position), lc = LocalCenter, lh = LocalHalfSize;
            p = new Vector3(Mathf.Clamp(p.x, lc.x - lh.x, lc.x + lh.x), Mathf.Clamp(p.y, lc.y - lh.y, lc.y + lh.y), Mathf.Clamp(p.z, lc.z - lh.z, lc.z + lh.z));
            return transform.TransformPoint(p);
        }

        /// <summary>Slab test in local space (the parameter along the ray is the same in both spaces); a ray starting inside reports no hit, as in Unity.</summary>
        internal bool Hit(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 lo = LocalCenter - LocalHalfSize, hi = LocalCenter + LocalHalfSize;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int iAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                }
                if (t1 > tMin)
                {
                    tMin = t1; iAxis = i;
                }
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (tMin < 0 || iAxis < 0 || tMin > maxDistance)
            {
                return false;
            }
            hitInfo.point = ray.GetPoint(tMin);
            hitInfo.distance = tMin;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalHalfSize { get { return size * 0.5f; } }
    }

    /// <summary>Its capsule is answered as the box around it.</summary>
    public class CharacterController : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 LocalCenter { get { return Vector3.zero; } }
        internal override Vector3 LocalHalfSize { get { return new Vector3(radius, Math.Max(height * 0.5f, radius), radius); } }
    }

    /// <summary>Nothing is simulated: MovePosition/MoveRotation move the transform at once.</summary>
    public class Rigidbody : Component
    {
        public Vector3 position { get { return transform.position; } }
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
    }

    /// <summary>Contact data of OnCollisionEnter; with no simulation no contact is reported.</summary>
    public class Collision
    {
    }

    public static class Physics
    {
        public const int AllLayers = -1;

        /// <summary>Enabled colliders on active objects in the layer mask.</summary>
        static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (GameObject go in Engine.s_objects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Component c in go.m_components)
                {
                    var col = c as Collider;
                    if (col != null && col.enabled && !col.m_bDestroyed)
                    {
                        yield return col;
                    }
                }
            }
        }

        /// <summary>The closest hit along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool bHit = false;
            foreach (Collider col in Colliders(layerMask))
            {
                RaycastHit h;
                if (col.Hit(ray, maxDistance, out h) && (!bHit || h.distance < hitInfo.distance))
                {
                    hitInfo = h;
                    bHit = true;
                }
            }
            return bHit;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            RaycastHit hit;
            return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
        }

        /// <summary>Colliders whose box comes within the radius of the position (no collider is a trigger, so queryTriggerInteraction changes nothing).</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var res = new List<Collider>();
            foreach (Collider col in Colliders(layerMask))
            {
                if ((col.ClosestPoint(position) - position).sqrMagnitude <= radius * radius)
                {
                    res.Add(col);
                }
            }
            return res.ToArray();
        }
    }
}
