// Stand-in for Unity's 2D physics (no physics engine is rebuilt): bodies fall and move by their
// velocity, a falling body stops on top of a solid box, overlapping triggers send their messages,
// and the two queries that src/ makes are answered over axis-aligned boxes.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineHost;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;
        public bool isKinematic;
        public float gravityScale = 1;

        /// <summary>Its transform's position.</summary>
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        /// <summary>The body on its object or on a parent.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body)
                        return body;
                }
                return null;
            }
        }

        /// <summary>
        /// Any collider other than a box has no extent here: its bounds are the single point of its
        /// transform, so queries and trigger checks treat it as a point, whereas Unity's colliders
        /// keep their own shape.
        /// </summary>
        internal virtual (Vector2 min, Vector2 max) Bounds => (transform.position, transform.position);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>Axis-aligned, scaled by its transform; rotation is left out.</summary>
        internal override (Vector2 min, Vector2 max) Bounds
        {
            get
            {
                Vector2 centre = transform.TransformPoint(offset);
                Vector3 scale = transform.lossyScale;
                var half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2;
                return (centre - half, centre + half);
            }
        }
    }

    public class PlatformEffector2D : Behaviour
    {
        /// <summary>At 180 the platform on this object lets bodies drop through.</summary>
        public float rotationalOffset;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
        public Vector2 point;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static Collider2D[] Colliders() => Engine.Active<Collider2D>().Where(c => c.enabled).ToArray();

        static bool OnLayers(Collider2D c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        /// <summary>A collider on those layers that the circle touches, else null.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in Colliders().Where(c => OnLayers(c, layerMask)))
            {
                (Vector2 min, Vector2 max) = c.Bounds;
                var nearest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
                if ((nearest - point).sqrMagnitude <= radius * radius)
                    return c;
            }
            return null;
        }

        /// <summary>The nearest hit on those layers within the depth (z) range; false when nothing is hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
        {
            Vector2 d = direction.normalized;
            var best = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D c in Colliders().Where(c => OnLayers(c, layerMask)))
            {
                float z = c.transform.position.z;
                (Vector2 min, Vector2 max) = c.Bounds;
                var span = Enter(origin.x, d.x, min.x, max.x, Enter(origin.y, d.y, min.y, max.y, (0f, distance)));
                if (z < minDepth || z > maxDepth || span is not (float near, float far) || near > far || near >= best.distance)
                    continue;
                best = new RaycastHit2D { collider = c, distance = near, point = origin + d * near };
            }
            return best.collider != null ? best : default;
        }

        // Narrows the span of the ray that lies inside one axis' slab; null once it is empty.
        static (float, float)? Enter(float o, float d, float min, float max, (float near, float far)? span)
        {
            if (span is not (float near, float far))
                return null;
            if (Math.Abs(d) < 1e-9f)
                return o < min || o > max ? null : span;
            float a = (min - o) / d, b = (max - o) / d;
            return (Math.Max(near, Math.Min(a, b)), Math.Min(far, Math.Max(a, b)));
        }

        /// <summary>One fixed step: gravity, motion, landing on solid boxes, then trigger messages.</summary>
        internal static void Step(float dt)
        {
            Collider2D[] colliders = Colliders();
            // A box whose PlatformEffector2D has a rotational offset of exactly 180 is never
            // landed on here, whatever the direction of approach; Unity's one-way effector still
            // decides by the side from which contact comes.
            Collider2D[] solid = colliders.Where(c => c is BoxCollider2D && !c.isTrigger && c.GetComponent<PlatformEffector2D>()?.rotationalOffset != 180).ToArray();
            foreach (Rigidbody2D body in Engine.Active<Rigidbody2D>())
            {
                if (!body.isKinematic)
                    body.velocity.y -= 9.81f * body.gravityScale * dt;
                if (body.velocity.sqrMagnitude == 0)
                    continue;
                Vector2 move = body.velocity * dt;
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                // Only a body that has its own enabled solid box and is moving down is stopped,
                // and only by a box's top. Sideways and upward motion pass through every box here,
                // unlike Unity, which resolves contacts in all directions.
                if (own != null && own.enabled && !own.isTrigger && move.y < 0)
                {
                    (Vector2 min, Vector2 max) = own.Bounds;
                    float top = float.MinValue;
                    foreach (Collider2D other in solid.Where(c => c.attachedRigidbody != body))
                    {
                        (Vector2 omin, Vector2 omax) = other.Bounds;
                        // A box rising under the body by less than a quarter unit still holds it.
                        if (min.y >= omax.y - 0.25f && min.y + move.y < omax.y && max.x + move.x > omin.x && min.x + move.x < omax.x)
                            top = Math.Max(top, omax.y);
                    }
                    if (top > float.MinValue)
                    {
                        move.y = top - min.y;
                        body.velocity.y = 0;
                    }
                }
                body.position += move;
            }
            SendTriggers(colliders);
        }

        static void SendTriggers(Collider2D[] colliders)
        {
            var bounds = colliders.Select(c => c.Bounds).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    // A pair here needs no Rigidbody2D and may even share one body. In Unity,
                    // trigger messages need a Rigidbody2D on at least one side, and colliders on
                    // the same body never touch each other.
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && bounds[i].max.x > bounds[j].min.x && bounds[i].min.x < bounds[j].max.x
                        && bounds[i].max.y > bounds[j].min.y && bounds[i].min.y < bounds[j].max.y)
                        now.Add((colliders[i], colliders[j]));
                }
            }
            HashSet<(Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach ((Collider2D a, Collider2D b) in before.Except(now))
            {
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }
            foreach ((Collider2D a, Collider2D b) in now.Except(before))
            {
                Send(a, b, "OnTriggerEnter2D");
                Send(b, a, "OnTriggerEnter2D");
            }
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (!to.Alive || !to.gameObject.activeInHierarchy)
                return;
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
                Engine.Call(b, message, other);
        }
    }
}
