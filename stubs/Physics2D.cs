// Stand-in for Unity's 2D physics: bodies hold what code or the host sets (no simulation), and a
// contact happens when the host calls Engine.Collide.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        bool frozen;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;

        /// <summary>Freezing the rotation stops the spin.</summary>
        public bool freezeRotation
        {
            get => frozen;
            set
            {
                frozen = value;
                if (value)
                {
                    angularVelocity = 0f;
                }
            }
        }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }
    }

    public class Collider2D : Component
    {
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D collider)
        {
            this.collider = collider;
        }

        public Collider2D collider { get; }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add(Pair(collider1, collider2));
            }
            else
            {
                ignored.Remove(Pair(collider1, collider2));
            }
        }

        /// <summary>
        /// This starts at 0 here, while Unity's project default for the bounce threshold is 1.
        /// </summary>
        public static float bounceThreshold { get; set; }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return ignored.Contains(Pair(collider1, collider2));
        }

        static (int, int) Pair(Collider2D a, Collider2D b)
        {
            int first = a.GetInstanceID(), second = b.GetInstanceID();
            return first < second ? (first, second) : (second, first);
        }
    }
}
