// Stand-in for Unity's physics and cameras (Collider, BoxCollider, Physics.Raycast, Camera,
// RectTransformUtility): axis-aligned boxes, and orthographic cameras looking straight down.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger { get; set; }

        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);

        internal bool Overlaps(Collider other)
        {
            (Vector3 min, Vector3 max) a = Bounds, b = other.Bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x
                && a.min.y <= b.max.y && b.min.y <= a.max.y
                && a.min.z <= b.max.z && b.min.z <= a.max.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 middle = transform.position + Vector3.Scale(scale, center);
                Vector3 half = Vector3.Scale(scale, size) / 2;
                half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
                return (middle - half, middle + half);
            }
        }
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest box that the ray enters, triggers included, as in Unity's default.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float nearest = float.MaxValue;
            foreach (Collider collider in Engine.LiveColliders)
            {
                (Vector3 min, Vector3 max) = collider.Bounds;
                float enter = 0, exit = float.MaxValue;
                float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
                float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
                float[] low = { min.x, min.y, min.z };
                float[] high = { max.x, max.y, max.z };
                for (int axis = 0; axis < 3 && enter <= exit; axis++)
                {
                    if (Math.Abs(direction[axis]) < 1e-9f)
                    {
                        if (origin[axis] < low[axis] || origin[axis] > high[axis])
                        {
                            exit = -1;
                        }
                        continue;
                    }
                    float t1 = (low[axis] - origin[axis]) / direction[axis];
                    float t2 = (high[axis] - origin[axis]) / direction[axis];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter > 0 && enter < nearest)
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * enter };
                }
            }
            return nearest < float.MaxValue;
        }
    }

    /// <summary>
    /// Orthographic, looking straight down world -y: screen x is world x, screen y is world z.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5;
        /// <summary>
        /// These are set by hand here and are 0 until set. In Unity both are read-only and come
        /// from the screen and viewport size.
        /// </summary>
        public int pixelWidth { get; set; }
        public int pixelHeight { get; set; }

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.s_cameras.FirstOrDefault(c => !c.m_destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera"));

        private float PixelsPerUnit => pixelHeight / (2 * orthographicSize);

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 eye = transform.position;
            Vector3 origin = new Vector3(eye.x + (position.x - pixelWidth / 2f) / PixelsPerUnit, eye.y, eye.z + (position.y - pixelHeight / 2f) / PixelsPerUnit);
            return new Ray(origin, new Vector3(0, -1, 0));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + pixelWidth / 2f, (position.z - eye.z) * PixelsPerUnit + pixelHeight / 2f, eye.y - position.y);
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point relative to the rectangle's centre, in its own scale.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored and the result is measured from the rectangle's position. Unity
            // measures from the pivot and uses cam for camera-space canvases, so the two agree
            // only for an overlay canvas with a centred pivot.
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 middle = rect.position;
            // sizeDelta is taken as the full size and scale is ignored. In Unity the rectangle
            // also depends on the anchors and the object's scale.
            return Math.Abs(screenPoint.x - middle.x) <= rect.sizeDelta.x / 2 && Math.Abs(screenPoint.y - middle.y) <= rect.sizeDelta.y / 2;
        }
    }
}
