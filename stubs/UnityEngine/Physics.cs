// Stand-in for the Unity engine: colliders, rigidbodies and trigger checks in the x-y plane.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>
        /// Every enabled collider acts as a trigger here: nothing is pushed apart, and only
        /// OnTriggerEnter is sent, never Exit or Stay. Unity, by contrast, makes solid colliders
        /// collide and needs isTrigger for trigger messages.
        /// </summary>
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        internal Vector3 velocity;

        public void AddForce(Vector3 force) { velocity += force * 0.02f; }
    }

    static class Physics
    {
        internal static List<Collider[]> touching = new List<Collider[]>();

        internal static void Step()
        {
            foreach (Rigidbody body in Engine.objects.Where(g => g.live).Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic))
            {
                if (body.useGravity)
                    body.velocity += new Vector3(0, -9.81f, 0) * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
            var all = Engine.objects.Where(g => g.live).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new List<Collider[]>();
            foreach (Collider a in all.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (Collider b in all.Where(b => b != a && !Has(now, b, a) && Touch(a, b)))
                {
                    now.Add(new[] { a, b });
                    if (!Has(touching, a, b) && !Has(touching, b, a))
                    {
                        Enter(a, b);
                        Enter(b, a);
                    }
                }
            touching = now;
        }

        static bool Has(List<Collider[]> pairs, Collider a, Collider b) { return pairs.Any(p => p[0] == a && p[1] == b); }

        static void Enter(Collider c, Collider other)
        {
            foreach (MonoBehaviour b in c.gameObject.components.OfType<MonoBehaviour>().ToList())
                Engine.Send(b, "OnTriggerEnter", other);
        }

        /// <summary>
        /// Shapes are tested in the x-y plane only, and two mesh colliders never touch, unlike
        /// Unity's 3D tests.
        /// </summary>
        static bool Touch(Collider a, Collider b)
        {
            var circle = a as SphereCollider ?? b as SphereCollider;
            Collider other = circle == a ? b : a;
            if (circle == null)
                return false;
            Vector2 c = circle.transform.position;
            if (other is SphereCollider)
                return Vector2.Distance(c, other.transform.position) < circle.radius + ((SphereCollider)other).radius;
            Mesh mesh = ((MeshCollider)other).sharedMesh;
            if (mesh == null)
                return false;
            Vector2[] v = mesh.vertices.Select(p => (Vector2)other.transform.TransformPoint(p)).ToArray();
            int[] t = mesh.triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
                if (Touch(c, circle.radius, v[t[i]], v[t[i + 1]], v[t[i + 2]]))
                    return true;
            return false;
        }

        // A circle touches a triangle when its centre lies inside it or nearer than the radius to an edge.
        static bool Touch(Vector2 c, float r, Vector2 p, Vector2 q, Vector2 s)
        {
            float d1 = Cross(q - p, c - p), d2 = Cross(s - q, c - q), d3 = Cross(p - s, c - s);
            if (d1 > 0 && d2 > 0 && d3 > 0 || d1 < 0 && d2 < 0 && d3 < 0)
                return true;
            return Near(c, r, p, q) || Near(c, r, q, s) || Near(c, r, s, p);
        }

        static bool Near(Vector2 c, float r, Vector2 p, Vector2 q)
        {
            Vector2 edge = q - p;
            float t = edge.sqrMagnitude == 0 ? 0 : Mathf.Clamp(Dot(c - p, edge) / edge.sqrMagnitude, 0, 1);
            return (c - p - edge * t).sqrMagnitude < r * r;
        }

        static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

        static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    }
}
