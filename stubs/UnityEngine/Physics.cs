// Stand-in for the Unity engine API (UnityEngine): colliders with world bounds, 2D trigger messages from box overlaps, and rays against the colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, new Vector3()); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
        public override Bounds bounds { get { return transform.WorldBounds(center, size); } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 center { get; set; }
        public Vector2 size { get; set; } = new Vector2(1, 1);
    }

    // After each frame's updates, box colliders that begin or stop overlapping, one of them a trigger,
    // get OnTriggerEnter2D or OnTriggerExit2D on both objects, each with the other's collider.
    internal static class Triggers
    {
        internal static HashSet<(BoxCollider2D, BoxCollider2D)> touching = new HashSet<(BoxCollider2D, BoxCollider2D)>();

        internal static void Step()
        {
            List<BoxCollider2D> boxes = EngineHost.ActiveComponents<BoxCollider2D>().FindAll(box => box.enabled);
            Rect[] areas = boxes.ConvertAll(Area).ToArray();
            var now = new HashSet<(BoxCollider2D, BoxCollider2D)>();
            // Only box colliders are tested and no Rigidbody2D is needed, unlike Unity, which
            // sends trigger messages only when one of the two objects has a Rigidbody2D.
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if ((boxes[i].isTrigger || boxes[j].isTrigger) && Overlap(areas[i], areas[j]))
                        now.Add((boxes[i], boxes[j]));
            foreach (var pair in now)
                if (!touching.Contains(pair))
                    Send(pair, "OnTriggerEnter2D");
            foreach (var pair in touching)
                if (!now.Contains(pair) && boxes.Contains(pair.Item1) && boxes.Contains(pair.Item2))
                    Send(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Send((BoxCollider2D a, BoxCollider2D b) pair, string message)
        {
            EngineHost.SendMessage(pair.a.gameObject, message, pair.b);
            EngineHost.SendMessage(pair.b.gameObject, message, pair.a);
        }

        // The world-space rectangle around the turned box.
        static Rect Area(BoxCollider2D box)
        {
            // A turned box is tested as the upright rectangle around its corners, which is larger
            // than the box, unlike Unity, which tests the turned shape itself.
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (var (sx, sy) in new[] { (-1, -1), (-1, 1), (1, -1), (1, 1) })
            {
                Vector3 p = box.transform.TransformPoint(new Vector3(box.center.x + sx * box.size.x / 2, box.center.y + sy * box.size.y / 2, 0));
                minX = Math.Min(minX, p.x);
                minY = Math.Min(minY, p.y);
                maxX = Math.Max(maxX, p.x);
                maxY = Math.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }

        static bool Overlap(Rect a, Rect b)
        {
            return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        internal Collider hit;

        public Collider collider { get { return hit; } }
    }

    // Rays hit the enabled colliders of active objects whose world box they cross within the distance.
    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray, float distance)
        {
            return RaycastAll(ray.origin, ray.direction, distance);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance)
        {
            return EngineHost.ActiveComponents<Collider>().FindAll(col => col.enabled && Crosses(col.bounds, origin, direction, distance))
                .ConvertAll(col => new RaycastHit { hit = col }).ToArray();
        }

        // The slab test: the ray's stretch inside the box along each axis must overlap on all three.
        static bool Crosses(Bounds box, Vector3 origin, Vector3 direction, float distance)
        {
            // near starts at 0, so a ray starting inside a box hits it, unlike Unity, whose
            // raycasts ignore colliders that contain the ray's origin.
            float near = 0, far = distance;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] min = { box.min.x, box.min.y, box.min.z }, max = { box.max.x, box.max.y, box.max.z };
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < min[i] || o[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near <= far;
        }
    }
}
