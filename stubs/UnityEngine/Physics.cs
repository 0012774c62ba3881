// Stand-in for the Unity engine (no registry serves it): plain physics. Colliders are axis-aligned boxes that
// ignore rotation; bodies and character controllers are stopped by solid colliders that they did not
// already overlap; triggers send enter and exit messages. Rays pass through triggers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        internal virtual Vector3 Center => Vector3.zero;
        internal virtual Vector3 Half => Vector3.zero;
        internal Vector3 Lo => transform.position + Center - Half;
        internal Vector3 Hi => transform.position + Center + Half;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => center;
        internal override Vector3 Half => size / 2;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal override Vector3 Center => center;
        internal override Vector3 Half => Vector3.one * radius;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        internal override Vector3 Center => center;
        internal override Vector3 Half => new Vector3(radius, Math.Max(height / 2, radius), radius);
        /// <summary>
        /// Move returns nothing in this stub, unlike Unity, where it returns CollisionFlags.
        /// </summary>
        public void Move(Vector3 motion) => Physics.Sweep(this, motion);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;

        // ForceMode.Force over one 0.02 s step, with a mass of 1.
        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
            {
                velocity += force * 0.02f;
            }
        }
    }

    /// <summary>
    /// This stub's hit carries only the transform, unlike Unity's, which also gives the point,
    /// normal, distance and collider.
    /// </summary>
    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static List<Collider> Colliders() => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static bool Overlap(Vector3 aLo, Vector3 aHi, Vector3 bLo, Vector3 bHi)
        {
            for (int i = 0; i < 3; i++)
            {
                if (aLo[i] >= bHi[i] - 1e-4f || bLo[i] >= aHi[i] - 1e-4f)
                {
                    return false;
                }
            }
            return true;
        }

        public static bool CheckSphere(Vector3 position, float radius, LayerMask layerMask) => Colliders().Any(c =>
        {
            Vector3 lo = c.Lo, hi = c.Hi, gap = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                gap[i] = Math.Max(Math.Max(lo[i] - position[i], position[i] - hi[i]), 0);
            }
            return (layerMask.value >> c.gameObject.layer & 1) == 1 && gap.magnitude <= radius;
        });

        // A ray ignores a collider that it starts inside.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (var c in Colliders().Where(c => !c.isTrigger))
            {
                Vector3 lo = c.Lo, hi = c.Hi;
                float near = 0, far = maxDistance;
                bool inside = true;
                for (int i = 0; i < 3; i++)
                {
                    inside &= lo[i] < origin[i] && origin[i] < hi[i];
                    if (direction[i] == 0)
                    {
                        far = origin[i] < lo[i] || origin[i] > hi[i] ? -1 : far;
                        continue;
                    }
                    float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far)
                {
                    maxDistance = near;
                    hitInfo.transform = c.transform;
                }
            }
            return hitInfo.transform != null;
        }

        // Moves one axis at a time and stops at the face of a solid collider that the mover did not
        // already overlap; returns how far it went.
        internal static Vector3 Sweep(Collider mover, Vector3 motion)
        {
            var solids = Colliders().Where(c => !c.isTrigger && c.gameObject != mover.gameObject).ToList();
            Vector3 start = mover.transform.position;
            for (int i = 0; i < 3; i++)
            {
                Vector3 lo = mover.Lo, hi = mover.Hi, step = Vector3.zero, position = mover.transform.position;
                float d = step[i] = motion[i];
                foreach (var c in solids)
                {
                    if (!Overlap(lo, hi, c.Lo, c.Hi) && Overlap(lo + step, hi + step, c.Lo, c.Hi))
                    {
                        d = d > 0 ? Math.Min(d, c.Lo[i] - hi[i]) : Math.Max(d, c.Hi[i] - lo[i]);
                    }
                }
                position[i] += d;
                mover.transform.position = position;
            }
            return mover.transform.position - start;
        }

        internal static void Step()
        {
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).Where(b => !b.isKinematic).ToList())
            {
                body.velocity += gravity * Time.deltaTime;
                Vector3 motion = body.velocity * Time.deltaTime;
                var solid = body.gameObject.components.OfType<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger);
                if (solid == null)
                {
                    body.transform.position += motion;
                    continue;
                }
                Vector3 moved = Sweep(solid, motion);
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(moved[i] - motion[i]) > 1e-6f)
                    {
                        body.velocity[i] = 0;
                    }
                }
                if (motion.y < 0 && body.velocity.y == 0)
                {
                    // Landed: friction slows it to a stop.
                    body.velocity *= 0.9f;
                }
            }

            var colliders = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    // Any overlapping pair with a trigger gets messages here, with no Rigidbody
                    // needed, unlike Unity, which needs a Rigidbody or CharacterController on one
                    // of the two.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a.Lo, a.Hi, b.Lo, b.Hi))
                    {
                        now.Add((a, b));
                    }
                }
            }
            var was = touching;
            touching = now;
            foreach (var (a, b) in now.Where(p => !was.Contains(p)))
            {
                Tell(a, b, "OnTriggerEnter");
            }
            foreach (var (a, b) in was.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)))
            {
                Tell(a, b, "OnTriggerExit");
            }
        }

        static void Tell(Collider a, Collider b, string message)
        {
            foreach (var (to, other) in new[] { (a, b), (b, a) })
            {
                if (to.gameObject.activeInHierarchy)
                {
                    to.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(m => Engine.Call(m, message, other));
                }
            }
        }
    }
}
