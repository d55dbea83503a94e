// Stand-in for the Unity engine: bodies moved by their forces, box colliders, queries and contact events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    // A box around its object, its axes the world's.
    public class Collider : Component {
        public Vector3 size = Vector3.one;
        public bool isTrigger;
        internal Vector3 half => Vector3.Scale(size, transform.localScale) * 0.5f;
        internal Vector3 min => transform.position - half;
        internal Vector3 max => transform.position + half;
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public Vector3 inertiaTensor = Vector3.one;
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool isKinematic;
        public bool useGravity = true;
        Vector3 force, torque;

        public void AddForce(Vector3 f) => force += f;
        public void AddRelativeForce(Vector3 f) => force += transform.rotation * f;
        public void AddTorque(Vector3 t) => torque += t;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
            Vector3 away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            // A radius of 0 gives no force here, whereas Unity applies the full force at any
            // distance.
            if (away.magnitude < explosionRadius) {
                AddForce(away.normalized * (explosionForce * (1 - away.magnitude / explosionRadius)));
            }
        }

        internal void Step(float dt) {
            velocity += (force * (1 / mass) + (useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * dt;
            velocity *= Math.Max(0, 1 - drag * dt);
            angularVelocity += new Vector3(torque.x / inertiaTensor.x, torque.y / inertiaTensor.y, torque.z / inertiaTensor.z) * dt;
            angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
            force = torque = Vector3.zero;
            Physics.Move(this, velocity * dt);
            transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
        }
    }

    public record struct ContactPoint(Vector3 point, Vector3 normal);

    public record Collision(GameObject gameObject, ContactPoint[] contacts);

    public record struct RaycastHit(Vector3 point);

    public static class Physics {
        static readonly HashSet<(int, int)> ignored = new();
        static HashSet<(Collider, Collider)> touching = new(), touched = new();

        public static void IgnoreLayerCollision(int layer1, int layer2) {
            ignored.Add((layer1, layer2));
            ignored.Add((layer2, layer1));
        }

        static IEnumerable<Collider> Colliders(int layerMask) =>
            Engine.Live<Collider>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0);

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => {
                Vector3 min = c.min, max = c.max;
                var closest = new Vector3(Math.Clamp(position.x, min.x, max.x), Math.Clamp(position.y, min.y, max.y), Math.Clamp(position.z, min.z, max.z));
                return (closest - position).magnitude <= radius;
            }).ToArray();

        // A ray that starts inside a box does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = default;
            bool found = false;
            Vector3 d = direction.normalized;
            foreach (Collider c in Colliders(layerMask)) {
                if (Enter(origin, d, c.min, c.max, maxDistance, out float s, out _) && s > 0) {
                    maxDistance = s;
                    // Only the point is filled in here; Unity's RaycastHit also carries the
                    // collider, normal and distance.
                    hitInfo = new RaycastHit(origin + d * s);
                    found = true;
                }
            }
            return found;
        }

        // Where along p + s * d, 0 <= s <= limit, the path first meets the box, and the face it meets.
        static bool Enter(Vector3 p, Vector3 d, Vector3 min, Vector3 max, float limit, out float s, out Vector3 normal) {
            s = 0;
            normal = Vector3.up;
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-9f) {
                    if (p[i] <= min[i] || p[i] >= max[i]) return false;
                    continue;
                }
                float a = (min[i] - p[i]) / d[i], b = (max[i] - p[i]) / d[i];
                if (a > b) (a, b) = (b, a);
                if (a > s) {
                    s = a;
                    float side = -Math.Sign(d[i]);
                    normal = new Vector3(i == 0 ? side : 0, i == 1 ? side : 0, i == 2 ? side : 0);
                }
                limit = Math.Min(limit, b);
                if (s >= limit) return false;
            }
            return true;
        }

        internal static void Simulate() {
            touched = new HashSet<(Collider, Collider)>();
            foreach (NavMeshAgent agent in Engine.Live<NavMeshAgent>().Where(a => a.enabled)) {
                Vector3 way = agent.destination - agent.transform.position;
                float step = agent.speed * Time.deltaTime;
                // Agents move straight toward their destination at full speed here, whereas
                // Unity's follow a path over the NavMesh and accelerate.
                agent.transform.position = way.magnitude <= step ? agent.destination : agent.transform.position + way.normalized * step;
            }
            foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic)) {
                body.Step(Time.deltaTime);
            }
            touching = touched;
        }

        // Moves a body along its path; the boxes it meets get their enter events once, and a solid one stops it.
        internal static void Move(Rigidbody body, Vector3 delta) {
            Transform t = body.transform;
            Vector3 from = t.position;
            t.position = from + delta;
            Collider c = body.GetComponent<Collider>();
            if (!c) return;
            var hits = new List<(float s, Collider other, Vector3 normal)>();
            foreach (Collider other in Colliders(~0)) {
                if (other != c && !ignored.Contains((c.gameObject.layer, other.gameObject.layer))
                    && Enter(from, delta, other.min - c.half, other.max + c.half, 1, out float s, out Vector3 normal)) {
                    hits.Add((s, other, normal));
                }
            }
            foreach (var (s, other, normal) in hits.OrderBy(h => h.s)) {
                Vector3 point = from + delta * s;
                // Only enter events are sent here; Unity also sends Stay and Exit messages.
                if (touched.Add((c, other)) && !touching.Contains((c, other))) {
                    bool trigger = c.isTrigger || other.isTrigger;
                    Engine.Send(c.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter",
                        trigger ? other : new Collision(other.gameObject, new[] { new ContactPoint(point, normal) }));
                    Engine.Send(other.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter",
                        trigger ? c : new Collision(c.gameObject, new[] { new ContactPoint(point, normal * -1) }));
                }
                if (!c.isTrigger && !other.isTrigger) {
                    t.position = point;
                    // A solid hit stops the body dead here, whereas Unity's contact solver does
                    // not simply zero the whole velocity.
                    body.velocity = Vector3.zero;
                    return;
                }
            }
        }
    }
}
