// Stand-in for the Unity engine's physics, plain: every Collider is a sphere of the given radius
// around its object. Casts ignore colliders that they start inside, as Unity's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;

        public Transform transform => collider.transform;
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Vector3.Distance(position, c.transform.position) <= radius + c.radius).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            // On a miss this leaves distance at maxDistance, while Unity leaves the hit at its
            // default values.
            hitInfo = new RaycastHit { distance = maxDistance };
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Colliders(layerMask))
            {
                Vector3 to = collider.transform.position - origin;
                float along = Vector3.Dot(to, dir);
                float miss = (to - dir * along).magnitude;
                if (to.magnitude <= collider.radius || along <= 0f || miss > collider.radius || dir == Vector3.zero)
                {
                    continue;
                }
                float distance = along - MathF.Sqrt(collider.radius * collider.radius - miss * miss);
                if (distance <= hitInfo.distance)
                {
                    hitInfo = new RaycastHit { collider = collider, distance = distance };
                }
            }
            return hitInfo.collider != null;
        }

        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance)
        {
            Vector3 dir = direction.normalized;
            foreach (Collider collider in Colliders(DefaultRaycastLayers))
            {
                Vector3 center = collider.transform.position;
                float reach = radius + collider.radius;
                Func<float, float> gap = moved => Gap(point1 + dir * moved, point2 + dir * moved, center);
                if (gap(0f) <= reach)
                {
                    continue;
                }
                // The gap to a moving segment is convex in the distance moved, so a ternary
                // search finds its least value.
                float low = 0f;
                float high = maxDistance;
                for (int i = 0; i < 40; i++)
                {
                    float a = low + (high - low) / 3f;
                    float b = high - (high - low) / 3f;
                    if (gap(a) < gap(b))
                    {
                        high = b;
                    }
                    else
                    {
                        low = a;
                    }
                }
                if (gap(low) <= reach)
                {
                    return true;
                }
            }
            return false;
        }

        private static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.Live().SelectMany(g => g.components).OfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0);

        private static float Gap(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 ab = b - a;
            float t = Mathf.Clamp01(Vector3.Dot(point - a, ab) / Vector3.Dot(ab, ab));
            return Vector3.Distance(point, a + ab * t);
        }
    }
}
