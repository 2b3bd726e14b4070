// Stand-in for the game engine's 2D physics and camera (UnityEngine): box colliders, gravity, triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        /// <summary>
        /// Each body rests at the height it had on its first step, a floor Unity does not have;
        /// there a body falls until a collider stops it.
        /// </summary>
        internal float? ground;
    }

    // a box of the given size around its object
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);

        internal bool holds(Vector2 point) =>
            Math.Abs(point.x - this.transform.position.x) <= this.size.x / 2 && Math.Abs(point.y - this.transform.position.y) <= this.size.y / 2;

        internal bool meets(Collider2D other) =>
            Math.Abs(other.transform.position.x - this.transform.position.x) < (this.size.x + other.size.x) / 2
            && Math.Abs(other.transform.position.y - this.transform.position.y) < (this.size.y + other.size.y) / 2;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static Collider2D OverlapPoint(Vector2 point) => Engine.live<Collider2D>().FirstOrDefault(collider => collider.holds(point));

        // the first collider the ray meets
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (Collider2D collider in Engine.live<Collider2D>())
            {
                Vector3 center = collider.transform.position;
                float near = 0;
                float far = float.MaxValue;
                if (slab(origin.x, direction.x, center.x, collider.size.x, ref near, ref far)
                    && slab(origin.y, direction.y, center.y, collider.size.y, ref near, ref far)
                    && near < nearest)
                {
                    nearest = near;
                    hit.collider = collider;
                }
            }
            return hit;
        }

        // narrows the ray's span [near, far] to where it lies within the box along one axis
        private static bool slab(float origin, float direction, float center, float size, ref float near, ref float far)
        {
            float min = center - size / 2;
            float max = center + size / 2;
            if (direction == 0)
            {
                return min <= origin && origin <= max;
            }
            float a = (min - origin) / direction;
            float b = (max - origin) / direction;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }

        // gravity moves each body, which rests at its ground; colliders that start to overlap get OnTriggerEnter2D
        internal static void step(float dt)
        {
            foreach (Rigidbody2D body in Engine.live<Rigidbody2D>())
            {
                Transform transform = body.transform;
                body.ground ??= transform.position.y;
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                transform.position += (Vector3)body.velocity * dt;
                if (transform.position.y <= body.ground)
                {
                    transform.position = new Vector3(transform.position.x, body.ground.Value, transform.position.z);
                    body.velocity.y = 0;
                }
            }

            List<Collider2D> colliders = Engine.live<Collider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    // Every pair that starts to overlap gets OnTriggerEnter2D here, while Unity
                    // sends it only when a trigger collider and a rigidbody take part.
                    if (a.meets(b) && now.Add((a, b)) && !touching.Contains((a, b)))
                    {
                        enter(a, b);
                        enter(b, a);
                    }
                }
            }
            touching = now;
        }

        private static void enter(Collider2D collider, Collider2D other)
        {
            foreach (MonoBehaviour behaviour in collider.gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.send(behaviour, "OnTriggerEnter2D", other);
            }
        }
    }

    public class Camera : Component
    {
        /// <summary>
        /// The first live camera, where Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.live<Camera>().FirstOrDefault();

        // the screen is 1920 x 1080 pixels; the view is 5 units high from its middle
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 5f / 540;
            return this.transform.position + new Vector3((position.x - 960) * unit, (position.y - 540) * unit, 0);
        }
    }
}
