// Stand-in for Unity's Physics2D: a plain step without a solver. Bodies move by velocity and gravity;
// a pair of colliders that starts to overlap sends OnTriggerEnter2D or OnCollisionEnter2D to both.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Physics2D {
        public static Vector2 gravity = new Vector2(0f, -9.81f);

        static HashSet<(Collider2D, Collider2D)> _overlapping = new HashSet<(Collider2D, Collider2D)>();

        public static void Simulate(float step) {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>()) {
                if (!body.simulated) continue;
                body.velocity += gravity * body.gravityScale * step;
                body.transform.position += (Vector3)(body.velocity * step);
            }

            // Colliders of a body that is not simulated take no part, as in Unity.
            var colliders = new List<Collider2D>();
            var bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>()) {
                Rigidbody2D body = c.attachedRigidbody;
                if (body != null && !body.simulated) continue;
                colliders.Add(c);
                bodies.Add(body);
            }
            var bounds = new Bounds[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bounds[i] = colliders[i].bounds;

            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(int, int)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
                    Bounds a = bounds[i], b = bounds[j];
                    if (!(a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y)) continue;
                    var pair = (colliders[i], colliders[j]);
                    now.Add(pair);
                    if (!_overlapping.Contains(pair) && !_overlapping.Contains((colliders[j], colliders[i]))) {
                        entered.Add((i, j));
                    }
                }
            }
            _overlapping = now;

            foreach ((int i, int j) in entered) {
                Collider2D ca = colliders[i], cb = colliders[j];
                if (ca.isTrigger || cb.isTrigger) {
                    Send(ca, "OnTriggerEnter2D", cb);
                    Send(cb, "OnTriggerEnter2D", ca);
                    continue;
                }
                Bounds a = bounds[i], b = bounds[j];
                // Axis of least penetration; the normal points from b toward a.
                float px = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
                float py = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
                Vector2 normal = px < py
                    ? new Vector2(a.center.x >= b.center.x ? 1f : -1f, 0f)
                    : new Vector2(0f, a.center.y >= b.center.y ? 1f : -1f);
                var point = new Vector2((Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) / 2f,
                    (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) / 2f);
                Send(ca, "OnCollisionEnter2D", new Collision2D {
                    collider = cb, contacts = new[] { new ContactPoint2D { point = point, normal = normal } } });
                Send(cb, "OnCollisionEnter2D", new Collision2D {
                    collider = ca, contacts = new[] { new ContactPoint2D { point = point, normal = Vector2.zero - normal } } }); // not -normal: no -0
            }
        }

        // To the collider's object, and to its body's object when that is another one, as in Unity.
        static void Send(Collider2D receiver, string message, object argument) {
            receiver.gameObject.SendMessage(message, argument);
            Rigidbody2D body = receiver.attachedRigidbody;
            if (body != null && body.gameObject != receiver.gameObject) body.gameObject.SendMessage(message, argument);
        }
    }
}
