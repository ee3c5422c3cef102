// Stand-in for the Unity engine, written from what the game's scripts call: colliders, bodies and
// joints keep their state; there is no physics simulation.
using System;

namespace UnityEngine
{
    public class PhysicMaterial : Object { }

    public class Collider : Component
    {
        public PhysicMaterial material { get; set; }
        /// <summary>
        /// Every collider other than a MeshCollider misses in this stub, unlike Unity, which tests
        /// the ray against the collider's shape.
        /// </summary>
        public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }

        // Casts against the mesh's triangles in world space and gives the nearest hit within distance.
        public override bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            if (sharedMesh == null) return false;
            Vector3[] v = sharedMesh.vertices;
            int[] t = sharedMesh.triangles;
            for (int i = 0; i < v.Length; i++) v[i] = transform.ToWorld(v[i]);
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                Vector3 a = v[t[i]], e1 = v[t[i + 1]] - a, e2 = v[t[i + 2]] - a, p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-9f) continue;
                Vector3 s = ray.origin - a, q = Vector3.Cross(s, e1);
                float u = Vector3.Dot(s, p) / det, w = Vector3.Dot(ray.direction, q) / det, d = Vector3.Dot(e2, q) / det;
                if (u >= 0 && w >= 0 && u + w <= 1 && d >= 0 && d < hitInfo.distance) hitInfo.distance = d;
            }
            return hitInfo.distance <= distance;
        }
    }

    public class Rigidbody : Component
    {
        internal float density;
        internal bool asleep;
        internal Vector3 torque;
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1;

        // The centre of its collider mesh's bounds.
        public Vector3 centerOfMass => GetComponent<MeshCollider>()?.sharedMesh?.center ?? new Vector3();

        /// <summary>
        /// Only stores the value in this stub, unlike Unity, which sets the body's mass from the
        /// density and the volume of its colliders.
        /// </summary>
        public void SetDensity(float value) => density = value;
        public void Sleep() => asleep = true;
        public void WakeUp() => asleep = false;
        public void AddTorque(float x, float y, float z) => torque += new Vector3(x, y, z);
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = new Vector3(1, 0, 0);
    }

    public class FixedJoint : Joint { }

    public class HingeJoint : Joint { }

    public class Collision
    {
        public GameObject gameObject { get; internal set; }
    }
}
