// Stand-in for UnityEngine's Camera and physics queries (box colliders and raycasts, 2D point
// queries) and for Cinemachine (the brain copies the solo virtual camera's pose): exact geometry, no
// simulation.
using System;
using System.Collections.Generic;
using Cinemachine;
using StandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5;
        public float fieldOfView = 60;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects())
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy && go.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Math.PI / 360);

        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            var r = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + r * new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, 0), r * Vector3.forward);
            return new Ray(transform.position, r * new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1));
        }

        /// <summary>Screen x/y in pixels, z the distance along the camera's forward axis.</summary>
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var l = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float nx, ny;
            if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
            else { nx = l.x / (l.z * TanHalf * aspect); ny = l.y / (l.z * TanHalf); }
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, l.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float nx = p.x / Screen.width * 2 - 1, ny = p.y / Screen.height * 2 - 1;
            Vector3 l = orthographic
                ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, p.z)
                : new Vector3(nx * TanHalf * aspect * p.z, ny * TanHalf * p.z, p.z);
            return transform.position + transform.rotation * l;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1, 1);
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Vector2 textureCoord;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => Raycast(ray.origin, ray.direction, out hit, maxDistance, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) => Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);

        /// <summary>The nearest hit on an enabled box of an active object whose layer is in the mask.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
        {
            hit = default;
            var dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var go in Engine.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                // Only BoxCollider components are tested; Unity's raycast also hits sphere,
                // capsule, mesh and other colliders.
                foreach (var c in go.components)
                    if (c is BoxCollider box && box.enabled && Intersect(box, origin, dir, best, out var h))
                    {
                        best = h.distance; hit = h; found = true;
                    }
            }
            return found;
        }

        static bool Intersect(BoxCollider box, Vector3 o, Vector3 d, float maxDistance, out RaycastHit hit)
        {
            hit = default;
            var s = box.transform.lossyScale;
            var c = box.transform.position + box.transform.rotation * Vector3.Scale(s, box.center);
            var half = Vector3.Scale(s, box.size) * 0.5f;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            // The box is treated as axis-aligned in world space: the object's rotation moves the
            // centre but does not turn the faces, unlike Unity, whose box colliders turn with the
            // object.
            Vector3 min = c - half, max = c + half;
            float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
            int axis = -1; float sign = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                float entrySign = -Math.Sign(d[i]);
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                if (t1 > tNear) { tNear = t1; axis = i; sign = entrySign; }
                tFar = Math.Min(tFar, t2);
            }
            if (tNear > tFar || tNear < 0 || tNear > maxDistance || axis < 0) return false;
            var p = o + d * tNear;
            var n = Vector3.zero; n[axis] = sign;
            int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
            hit = new RaycastHit
            {
                point = p, normal = n, distance = tNear, collider = box,
                textureCoord = new Vector2(Frac(p[u], min[u], max[u]), Frac(p[v], min[v], max[v]))
            };
            return true;
        }

        static float Frac(float x, float min, float max) => max - min < 1e-9f ? 0 : (x - min) / (max - min);
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: every enabled 2D box of an active object in the mask that holds the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -5)
        {
            // The direction and distance are never read, so every call is a point test at origin
            // with point set to origin; Unity casts along the direction up to the distance.
            var hits = new List<RaycastHit2D>();
            foreach (var go in Engine.Objects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.components)
                {
                    if (!(c is BoxCollider2D box) || !box.enabled) continue;
                    var s = box.transform.lossyScale;
                    var center = (Vector2)box.transform.position + new Vector2(box.offset.x * s.x, box.offset.y * s.y);
                    float hw = Math.Abs(box.size.x * s.x) / 2, hh = Math.Abs(box.size.y * s.y) / 2;
                    if (Math.Abs(origin.x - center.x) <= hw && Math.Abs(origin.y - center.y) <= hh)
                        hits.Add(new RaycastHit2D { collider = box, point = origin });
                }
            }
            return hits.ToArray();
        }
    }
}

namespace Cinemachine
{
    using UnityEngine;

    public interface ICinemachineCamera
    {
        Transform Follow { get; set; }
    }

    public class CinemachineVirtualCamera : MonoBehaviour, ICinemachineCamera
    {
        [SerializeField] Transform m_Follow;
        public Transform Follow { get => m_Follow; set => m_Follow = value; }
    }

    public class CinemachineCameraOffset : MonoBehaviour
    {
        public Vector3 m_Offset;
    }

    /// <summary>Each LateUpdate the camera takes the solo virtual camera's pose, moved by its offset in
    /// the camera's own axes.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public static ICinemachineCamera SoloCamera { get; set; }

        void LateUpdate()
        {
            // Only the solo camera is followed, with no blending; if none is set the camera stays
            // where it is.
            if (!(SoloCamera is CinemachineVirtualCamera vc) || !vc) return;
            var rot = vc.transform.rotation;
            var offset = vc.GetComponent<CinemachineCameraOffset>();
            transform.rotation = rot;
            transform.position = vc.transform.position + (offset != null ? rot * offset.m_Offset : Vector3.zero);
        }
    }
}
