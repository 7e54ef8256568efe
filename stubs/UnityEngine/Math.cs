// Stand-in for the Unity 4 engine's math types (Vector2/3/4, Quaternion, Color, Mathf, Random, Ray,
// RaycastHit): only the members the game's scripts and the other stand-ins call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public void Set(float new_x, float new_y)
        {
            x = new_x;
            y = new_y;
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1})", x, y);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public float magnitude
        {
            get { return Mathf.Sqrt(x * x + y * y + z * z); }
        }

        public void Set(float new_x, float new_y, float new_z)
        {
            x = new_x;
            y = new_y;
            z = new_z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        /// <summary>
        /// Linear interpolation with t clamped to [0, 1].
        /// </summary>
        public static Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            t = Mathf.Clamp01(t);
            return from + (to - from) * t;
        }

        /// <summary>
        /// Turns the direction from one vector to the other and blends their lengths, t clamped to [0, 1].
        /// </summary>
        public static Vector3 Slerp(Vector3 from, Vector3 to, float t)
        {
            t = Mathf.Clamp01(t);
            float la = from.magnitude;
            float lb = to.magnitude;
            if (la < 1e-6f || lb < 1e-6f)
            {
                return Lerp(from, to, t);
            }
            Vector3 a = from * (1f / la);
            Vector3 b = to * (1f / lb);
            float dot = Mathf.Clamp(a.x * b.x + a.y * b.y + a.z * b.z, -1f, 1f);
            float angle = (float)Math.Acos(dot);
            Vector3 dir;
            if (angle < 1e-4f)
            {
                dir = Lerp(a, b, t);
            }
            else
            {
                float s = (float)Math.Sin(angle);
                dir = a * ((float)Math.Sin((1f - t) * angle) / s) + b * ((float)Math.Sin(t * angle) / s);
            }
            return dir * (la + (lb - la) * t);
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity
        {
            get { return new Quaternion(0f, 0f, 0f, 1f); }
        }

        /// <summary>
        /// Rotation from Euler angles in degrees, applied z, then x, then y (Unity's order).
        /// </summary>
        public static Quaternion Euler(Vector3 e)
        {
            float hx = e.x * Mathf.Deg2Rad * 0.5f;
            float hy = e.y * Mathf.Deg2Rad * 0.5f;
            float hz = e.z * Mathf.Deg2Rad * 0.5f;
            float cx = (float)Math.Cos(hx), sx = (float)Math.Sin(hx);
            float cy = (float)Math.Cos(hy), sy = (float)Math.Sin(hy);
            float cz = (float)Math.Cos(hz), sz = (float)Math.Sin(hz);
            return new Quaternion(
                cy * sx * cz + sy * cx * sz,
                sy * cx * cz - cy * sx * sz,
                cy * cx * sz - sy * sx * cz,
                cy * cx * cz + sy * sx * sz);
        }

        public Vector3 eulerAngles
        {
            get
            {
                float sinX = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f);
                float ex = (float)Math.Asin(sinX);
                float ey = (float)Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y));
                float ez = (float)Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z));
                return NormalizeEuler(new Vector3(ex * Mathf.Rad2Deg, ey * Mathf.Rad2Deg, ez * Mathf.Rad2Deg));
            }
        }

        internal static Vector3 NormalizeEuler(Vector3 e)
        {
            return new Vector3(Mathf.Repeat(e.x, 360f), Mathf.Repeat(e.y, 360f), Mathf.Repeat(e.z, 360f));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_point;
        private Collider m_collider;

        internal RaycastHit(Vector3 point, Collider collider)
        {
            m_point = point;
            m_collider = collider;
        }

        public Vector3 point
        {
            get { return m_point; }
        }

        public Collider collider
        {
            get { return m_collider; }
        }
    }

    public struct Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Repeat(float t, float length)
        {
            return t - (float)Math.Floor(t / length) * length;
        }

        /// <summary>
        /// Moves an angle towards a target angle as a critically damped spring that settles in about
        /// smoothTime seconds, going the short way round and never faster than maxSpeed.
        /// </summary>
        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            if (deltaTime <= 0f)
            {
                return current;
            }
            float goal = current + delta;
            // The decay below uses Math.Exp exactly, whereas Unity's SmoothDampAngle uses a
            // polynomial approximation of the exponential, so results can differ slightly from
            // Unity's.
            float omega = 2f / Math.Max(0.0001f, smoothTime);
            float offset = Clamp(current - goal, -maxSpeed * smoothTime, maxSpeed * smoothTime);
            // Exact step of x'' = -2w x' - w^2 x over deltaTime.
            float decay = (float)Math.Exp(-omega * deltaTime);
            float tmp = (currentVelocity + omega * offset) * deltaTime;
            float next = (offset + tmp) * decay;
            currentVelocity = (currentVelocity - omega * tmp) * decay;
            float result = goal + next;
            if ((delta > 0f && result > goal) || (delta < 0f && result < goal))
            {
                result = goal;
                currentVelocity = 0f;
            }
            return result;
        }
    }

    /// <summary>
    /// UnityEngine.Random: one shared generator; seed it for a repeatable run.
    /// </summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// Only a setter here; in Unity 4 the seed can also be read back.
        /// </summary>
        public static int seed
        {
            set { generator = new System.Random(value); }
        }

        /// <summary>
        /// An int from min up to, but not including, max (min when max &lt;= min).
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : generator.Next(min, max);
        }

        /// <summary>
        /// A float from min to max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            // System.Random.NextDouble always returns less than 1, so this stub never returns max
            // itself, while Unity's float Range can return max.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }
}
