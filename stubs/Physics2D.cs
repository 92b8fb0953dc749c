// Stand-in for Unity's 2D physics: bodies, box-shaped colliders, contact messages and queries.
// Unity is the host and is not rebuilt: every shape is an axis-aligned box at its transform's world
// position, and one push-out pass a fixed step keeps dynamic bodies out of solid colliders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public bool simulated = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal virtual Vector2 localSize => Vector2.zero;

        /// <summary>
        /// The centre is the transform's position alone, with no collider offset, unlike Unity,
        /// where Collider2D.offset shifts the shape from the transform.
        /// </summary>
        internal Vector2 center => transform.position;

        /// <summary>Half the size × |world scale|.</summary>
        internal Vector2 half
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(localSize.x * Math.Abs(scale.x), localSize.y * Math.Abs(scale.y)) / 2;
            }
        }

        /// <summary>The body on this object or the nearest parent.</summary>
        internal Rigidbody2D body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.GetComponent<Rigidbody2D>();
                    if (rb != null)
                    {
                        return rb;
                    }
                }
                return null;
            }
        }

        public bool IsTouchingLayers(int layerMask = -1) =>
            Physics2D.Active().Any(other => Physics2D.InMask(layerMask, other) && Physics2D.Touching(this, other));
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 localSize => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 localSize => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 localSize => new Vector2(radius * 2, radius * 2);
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D other)
        {
            collider = other;
        }

        public Collider2D collider { get; }
        public Transform transform => collider.transform;
        public GameObject gameObject => collider.gameObject;
    }

    public struct ContactFilter2D
    {
        private bool _useLayerMask;
        private int _layerMask;

        public void SetLayerMask(LayerMask layerMask)
        {
            _layerMask = layerMask;
            _useLayerMask = true;
        }

        internal bool Allows(Collider2D c) => !_useLayerMask || Physics2D.InMask(_layerMask, c);
    }

    public enum CapsuleDirection2D
    {
        Vertical,
        Horizontal
    }

    /// <summary>
    /// Only the hit collider is carried, unlike Unity's RaycastHit2D, which also reports the point,
    /// normal, distance and fraction of the hit.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        private const float Contact = 0.01f;
        private static readonly Vector2 Gravity = new Vector2(0, -9.81f);

        internal static readonly HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static bool InMask(int layerMask, Collider2D c) => (layerMask & (1 << c.gameObject.layer)) != 0;

        internal static List<Collider2D> Active() =>
            Engine.components.OfType<Collider2D>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToList();

        /// <summary>Overlapping or within 0.01, with a simulated body on at least one side and not the same body.</summary>
        internal static bool Touching(Collider2D a, Collider2D b)
        {
            Rigidbody2D ba = a.body, bb = b.body;
            if (a == b || (ba == null && bb == null) || ba == bb || (ba != null && !ba.simulated) || (bb != null && !bb.simulated))
            {
                return false;
            }
            Vector2 gap = Gap(a, b);
            return gap.x <= Contact && gap.y <= Contact;
        }

        /// <summary>Distance between the two boxes on each axis; negative where they overlap.</summary>
        private static Vector2 Gap(Collider2D a, Collider2D b)
        {
            Vector2 d = a.center - b.center;
            Vector2 h = a.half + b.half;
            return new Vector2(Math.Abs(d.x) - h.x, Math.Abs(d.y) - h.y);
        }

        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = Engine.components.OfType<Rigidbody2D>()
                .Where(b => b.simulated && !b.destroyed && b.gameObject.activeInHierarchy).ToList();
            foreach (Rigidbody2D b in bodies)
            {
                if (!b.isKinematic)
                {
                    // Every dynamic body gets the same fixed gravity with no gravityScale, mass or
                    // drag, unlike Unity, where each Rigidbody2D scales gravity by its own
                    // gravityScale.
                    b.velocity += Gravity * dt;
                }
                b.transform.position += (Vector3)(b.velocity * dt);
            }

            List<Collider2D> colliders = Active();
            foreach (Rigidbody2D b in bodies.Where(b => !b.isKinematic))
            {
                foreach (Collider2D own in colliders.Where(c => !c.isTrigger && c.body == b))
                {
                    foreach (Collider2D other in colliders)
                    {
                        Rigidbody2D ob = other.body;
                        if (!other.isTrigger && ob != b && (ob == null || ob.simulated))
                        {
                            PushOut(b, own, other);
                        }
                    }
                }
            }

            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (Touching(colliders[i], colliders[j]))
                    {
                        now.Add((colliders[i], colliders[j]));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now)
            {
                Report(a, b, contacts.Contains((a, b)) ? "Stay" : "Enter");
            }
            foreach ((Collider2D a, Collider2D b) in contacts.Where(pair => !now.Contains(pair)).ToList())
            {
                Report(a, b, "Exit");
            }
            contacts.Clear();
            contacts.UnionWith(now);
        }

        /// <summary>Moves the body out along the shallower axis and zeroes its velocity into the other.</summary>
        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Vector2 gap = Gap(own, other);
            if (gap.x >= 0 || gap.y >= 0)
            {
                return;
            }
            Vector2 d = own.center - other.center;
            if (-gap.x < -gap.y)
            {
                float side = d.x >= 0 ? 1 : -1;
                body.transform.position += new Vector3(-gap.x * side, 0, 0);
                if (body.velocity.x * side < 0)
                {
                    body.velocity.x = 0;
                }
            }
            else
            {
                float side = d.y >= 0 ? 1 : -1;
                body.transform.position += new Vector3(0, -gap.y * side, 0);
                if (body.velocity.y * side < 0)
                {
                    body.velocity.y = 0;
                }
            }
        }

        private static void Report(Collider2D a, Collider2D b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                Send(a, "OnTrigger" + phase + "2D", b);
                Send(b, "OnTrigger" + phase + "2D", a);
            }
            else if (phase == "Enter")
            {
                // Solid contacts send only OnCollisionEnter2D, unlike Unity, which also sends
                // OnCollisionStay2D while they touch and OnCollisionExit2D when they part; a solid
                // pair reported with Stay or Exit sends nothing here.
                Send(a, "OnCollisionEnter2D", new Collision2D(b));
                Send(b, "OnCollisionEnter2D", new Collision2D(a));
            }
        }

        private static void Send(Collider2D to, string message, object argument)
        {
            if (to.destroyed || !to.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in to.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.awoken && !b.destroyed)
                {
                    Engine.Send(b, message, argument);
                }
            }
        }

        public static int OverlapCircle(Vector2 point, float radius, ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            foreach (Collider2D c in Active())
            {
                if (count < results.Length && contactFilter.Allows(c) && CircleMeets(c, point, radius))
                {
                    results[count++] = c;
                }
            }
            return count;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Active().FirstOrDefault(c => InMask(layerMask, c) && CircleMeets(c, point, radius));

        private static bool CircleMeets(Collider2D c, Vector2 point, float radius)
        {
            Vector2 d = point - c.center;
            float dx = Math.Max(Math.Abs(d.x) - c.half.x, 0);
            float dy = Math.Max(Math.Abs(d.y) - c.half.y, 0);
            return dx * dx + dy * dy <= radius * radius;
        }

        /// <summary>The first collider that a box of this size meets moving along direction, one it
        /// starts in included; the capsule's shape and angle are taken as that box.</summary>
        public static RaycastHit2D CapsuleCast(Vector2 origin, Vector2 size, CapsuleDirection2D capsuleDirection, float angle,
            Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            Collider2D first = null;
            float firstAt = float.MaxValue;
            foreach (Collider2D c in Active().Where(c => InMask(layerMask, c)))
            {
                Vector2 h = c.half + size / 2;
                float enter = 0, exit = float.MaxValue;
                if (Slab(origin.x, dir.x, c.center.x, h.x, ref enter, ref exit)
                    && Slab(origin.y, dir.y, c.center.y, h.y, ref enter, ref exit)
                    && enter <= exit && exit > 0 && enter <= distance && enter < firstAt)
                {
                    first = c;
                    firstAt = enter;
                }
            }
            return new RaycastHit2D { collider = first };
        }

        /// <summary>Narrows [enter, exit] to where the moving centre lies within half of the other's centre on one axis.</summary>
        private static bool Slab(float from, float dir, float center, float half, ref float enter, ref float exit)
        {
            if (dir == 0)
            {
                return Math.Abs(from - center) < half;
            }
            float t1 = (center - half - from) / dir;
            float t2 = (center + half - from) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return true;
        }
    }
}
