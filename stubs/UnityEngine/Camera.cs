// Stand-in for UnityEngine.Camera, Physics, Ray, RaycastHit, Collider and BoxCollider
// (Unity is not here): the screen/world mapping of an orthographic (or perspective) camera, Render
// drawing nothing, and rays hitting the oriented boxes of active BoxColliders.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public RenderTexture targetTexture;

        // The first active, enabled camera tagged MainCamera; else the first active, enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Behaviour b in Engine.behaviours)
                    if (b is Camera c && c.isActiveAndEnabled && !Engine.IsPrefab(c.go))
                    {
                        if (c.CompareTag("MainCamera")) return c;
                        first ??= c;
                    }
                // With no camera tagged MainCamera, this stub falls back to the first active
                // camera, unlike Unity, which then gives null.
                return first;
            }
        }

        public float aspect => (float)Screen.width / Screen.height;
        float HalfHeight(float z) => orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = HalfHeight(p.z);
            var local = new Vector3((p.x / Screen.width - 0.5f) * 2 * h * aspect, (p.y / Screen.height - 0.5f) * 2 * h, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = HalfHeight(local.z);
            if (h == 0) h = 1e-6f;
            return new Vector3((local.x / (2 * h * aspect) + 0.5f) * Screen.width, (local.y / (2 * h) + 0.5f) * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        /// <summary>
        /// The body is empty in this stub, while Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }
    }

    public struct Ray
    {
        Vector3 dir;
        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
        public override string ToString() => "Origin: " + origin + ", Dir: " + dir;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // Distance along a unit ray to where it enters the box, or -1.
        internal float Hit(Vector3 origin, Vector3 dir)
        {
            Vector3 o = transform.InverseTransformPoint(origin);
            Vector3 d = transform.InverseTransformPoint(origin + dir) - o;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float lo = center[i] - Math.Abs(size[i]) / 2, hi = center[i] + Math.Abs(size[i]) / 2;
                if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo || o[i] > hi) return -1; continue; }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return -1;
            }
            return tmin >= 0 ? tmin : -1; // a ray that starts inside the box does not hit it
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        // The nearest BoxCollider (enabled, on an active, live object) that the ray enters.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            // Only BoxColliders are tested in this stub, unlike Unity, where a ray can hit a
            // collider of any shape.
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy && !Engine.IsPrefab(go))
                    foreach (Component c in go.components)
                        if (c is BoxCollider box && box.enabled && !box.destroyed)
                        {
                            float t = box.Hit(origin, dir);
                            if (t >= 0 && t <= best) { best = t; hitInfo = new RaycastHit { collider = box, point = origin + dir * t, distance = t }; }
                        }
            return hitInfo.collider != null;
        }
    }
}
