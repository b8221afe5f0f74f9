// Stand-in for UnityEngine's physics 2D: not the engine; only what this game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public float rotation
        {
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0, 0, value); }
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
        {
            if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
            else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
        }
    }

    public struct LayerMask
    {
        internal static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public static int NameToLayer(string layerName)
        {
            if (layerName == "Default") return 0;
            // An unknown layer name is given a new number from 8 upward, whereas Unity returns -1.
            if (!layers.TryGetValue(layerName, out int n)) layers[layerName] = n = 8 + layers.Count;
            return n;
        }
    }

    public static partial class Engine
    {
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static bool Live(Collider2D c) => c && c.enabled && c.gameObject.activeInHierarchy;

        static partial void PhysicsStep()
        {
            // Bodies move only by their velocity, with no gravity or collision response, unlike
            // Unity.
            foreach (Rigidbody2D b in Object.FindObjectsOfType<Rigidbody2D>()) b.position += b.velocity * Time.fixedDeltaTime;
            CircleCollider2D[] cs = Object.FindObjectsOfType<CircleCollider2D>();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                {
                    CircleCollider2D a = cs[i], b = cs[j];
                    // Only circle pairs are tested, and OnCollisionEnter2D is sent even when
                    // neither object has a Rigidbody2D, which Unity requires.
                    if (!a.enabled || !b.enabled || a.gameObject == b.gameObject
                        || Physics2D.ignored.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
                    Vector2 d = (Vector2)a.transform.position - (Vector2)b.transform.position;
                    float r = a.radius + b.radius;
                    if (d.x * d.x + d.y * d.y >= r * r) continue;
                    now.Add((a, b));
                    now.Add((b, a));
                    if (!touching.Contains((a, b))) enter.Add((a, b));
                }
            touching = now;
            foreach ((Collider2D a, Collider2D b) in enter)
            {
                if (!Live(a) || !Live(b)) continue;
                a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject }, SendMessageOptions.DontRequireReceiver);
                b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject }, SendMessageOptions.DontRequireReceiver);
            }
        }

        static partial void ResetPhysics()
        {
            Physics2D.ignored.Clear();
            LayerMask.layers.Clear();
            touching.Clear();
        }
    }
}
