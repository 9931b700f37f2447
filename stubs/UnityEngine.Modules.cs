// Stand-in for the rest of Unity that the scripts call: vector math, a top-down camera, taps, boxes
// for physics, sound and animation that only remember their state, UI text, the navigation agent
// and the event system. No rendering and no physics engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Vectors and quaternions are computed directly on floats, while Camera, Physics, Rigidbody
    /// and NavMeshAgent read or move transforms once per frame through Engine's Step calls and
    /// FindObjectsOfType.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        /// <summary>Yaw about y, then pitch about x, with no roll: forward (z) turns to face along the vector.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            if (forward.magnitude == 0) return identity;
            float yaw = MathF.Atan2(forward.x, forward.z) / 2;
            float pitch = MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) / 2;
            return new Quaternion(MathF.Cos(yaw) * MathF.Sin(pitch), MathF.Sin(yaw) * MathF.Cos(pitch),
                -MathF.Sin(yaw) * MathF.Sin(pitch), MathF.Cos(yaw) * MathF.Cos(pitch));
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            var u = new Vector3(q.x / n, q.y / n, q.z / n);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * (q.w / n) + Vector3.Cross(u, t);
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Infinity = float.PositiveInfinity;
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Sin(float f) => MathF.Sin(f);
        public static float Cos(float f) => MathF.Cos(f);
        public static float Sqrt(float f) => MathF.Sqrt(f);
    }

    public struct Touch
    {
        public int fingerId;
    }

    public static class Input
    {
        internal static bool tapped;
        public static Vector3 mousePosition;
        public static bool GetMouseButtonDown(int button) => button == 0 && tapped;
        /// <summary>
        /// Any index gives a touch here, unlike Unity, which throws when the index is not below
        /// Input.touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => new Touch { fingerId = index };
    }

    /// <summary>A plain top-down camera: screen (x, y) is world (x, z).</summary>
    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
        /// <summary>
        /// Unlike Unity, the camera's rotation and projection are ignored: screen x and y become
        /// world x and z, straight down from the camera's height.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, transform.position.y, pos.y), new Vector3(0, -1, 0));
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>The nearest active box that the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                // A box holding the ray's origin is hit at distance 0 here, whereas Unity's
                // Raycast does not report colliders the ray starts inside.
                float near = 0, far = maxDistance;
                for (int i = 0; i < 3; i++)
                {
                    float lo = c.transform.position[i] - c.size[i] / 2, hi = lo + c.size[i], o = ray.origin[i], d = ray.direction[i];
                    if (d == 0)
                    {
                        if (o < lo || o > hi) near = float.MaxValue;
                        continue;
                    }
                    near = Math.Max(near, Math.Min((lo - o) / d, (hi - o) / d));
                    far = Math.Min(far, Math.Max((lo - o) / d, (hi - o) / d));
                }
                if (near > far) continue;
                maxDistance = near;
                hitInfo = new RaycastHit { point = ray.origin + ray.direction * near, collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    /// <summary>An axis-aligned box of the given size around its transform.</summary>
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 2, 1);

        internal bool Contains(Vector3 p)
        {
            for (int i = 0; i < 3; i++)
                if (Math.Abs(p[i] - transform.position[i]) > size[i] / 2) return false;
            return true;
        }
    }

    /// <summary>Falls under gravity and sends OnTriggerEnter to its object when it enters another object's collider.</summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        List<Collider> inside = new List<Collider>();

        internal override void Step(float seconds)
        {
            var before = inside;
            // Only the body's position is tested against boxes, and the message goes to its own
            // object alone; Unity sends OnTriggerEnter to both objects.
            inside = Object.FindObjectsOfType<Collider>().Where(c => c.gameObject != gameObject && c.Contains(transform.position)).ToList();
            foreach (var c in inside)
                if (!before.Contains(c)) Engine.SendAll(gameObject, "OnTriggerEnter", c);
            velocity += Physics.gravity * seconds;
            transform.position += velocity * seconds;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state played last.</summary>
        public string state;
        public void Play(string stateName) => state = stateName;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Never turns false on its own when a clip would end, unlike Unity; only Pause clears it.
        /// </summary>
        public bool isPlaying;
        public void PlayOneShot(AudioClip clip) => isPlaying = true;
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight to its destination at speed and stops once inside stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        public bool isStopped;
        Vector3 goal;
        bool hasPath;

        public Vector3 destination
        {
            get => goal;
            set { goal = value; hasPath = true; }
        }

        internal override void Step(float seconds)
        {
            Vector3 way = goal - transform.position;
            float d = way.magnitude;
            if (enabled && hasPath && !isStopped && d >= stoppingDistance && d > 0)
                transform.position += way * (Math.Min(speed * seconds, d - stoppingDistance * 0.9f) / d);
        }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The host's taps all land on the field, never on the UI.</summary>
    public class EventSystem
    {
        public static EventSystem current = new EventSystem();
        public bool IsPointerOverGameObject(int pointerId) => false;
    }
}
