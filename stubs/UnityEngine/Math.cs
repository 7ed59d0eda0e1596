// Stand-in for the Unity engine's math types (Vector2, Vector3, Quaternion, Mathf, Color, Ray,
// Bounds, AnimationCurve): only the members the project calls. Not the engine; see README.md.
using System;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// Provides the engine's vector, quaternion and scalar math, with quaternions computed through
    /// System.Numerics; most members compute as the engine does, and the few that differ are noted
    /// where they occur.
    /// </summary>
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float p_x, float p_y) { x = p_x; y = p_y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 left => new Vector2(-1, 0);
        public static Vector2 right => new Vector2(1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector2 operator +(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x + p_b.x, p_a.y + p_b.y);
        public static Vector2 operator -(Vector2 p_a, Vector2 p_b) => new Vector2(p_a.x - p_b.x, p_a.y - p_b.y);
        public static Vector2 operator -(Vector2 p_a) => new Vector2(-p_a.x, -p_a.y);
        public static Vector2 operator *(Vector2 p_a, float p_d) => new Vector2(p_a.x * p_d, p_a.y * p_d);
        public static Vector2 operator /(Vector2 p_a, float p_d) => new Vector2(p_a.x / p_d, p_a.y / p_d);
        /// <summary>As in the engine, equality is approximate.</summary>
        public static bool operator ==(Vector2 p_a, Vector2 p_b) => (p_a - p_b).magnitude < 1e-5f;
        public static bool operator !=(Vector2 p_a, Vector2 p_b) => !(p_a == p_b);
        public override bool Equals(object p_other) => p_other is Vector2 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public static implicit operator Vector3(Vector2 p_v) => new Vector3(p_v.x, p_v.y, 0);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float p_x, float p_y, float p_z) { x = p_x; y = p_y; z = p_z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => MathF.Sqrt(sqrMagnitude);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new Vector3(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);
        public static Vector3 operator -(Vector3 p_a) => new Vector3(-p_a.x, -p_a.y, -p_a.z);
        public static Vector3 operator *(Vector3 p_a, float p_d) => new Vector3(p_a.x * p_d, p_a.y * p_d, p_a.z * p_d);
        public static Vector3 operator *(float p_d, Vector3 p_a) => p_a * p_d;
        public static Vector3 operator /(Vector3 p_a, float p_d) => new Vector3(p_a.x / p_d, p_a.y / p_d, p_a.z / p_d);
        /// <summary>As in the engine, equality is approximate.</summary>
        public static bool operator ==(Vector3 p_a, Vector3 p_b) => (p_a - p_b).magnitude < 1e-6f;
        /// <summary>
        /// The == above counts vectors as equal within 1e-6 of each other, where the engine allows
        /// 1e-5, so this stub is stricter.
        /// </summary>
        public static bool operator !=(Vector3 p_a, Vector3 p_b) => !(p_a == p_b);
        public override bool Equals(object p_other) => p_other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public static float Dot(Vector3 p_a, Vector3 p_b) => p_a.x * p_b.x + p_a.y * p_b.y + p_a.z * p_b.z;
        public static float Distance(Vector3 p_a, Vector3 p_b) => (p_a - p_b).magnitude;
        public static Vector3 Lerp(Vector3 p_a, Vector3 p_b, float p_t) { p_t = Mathf.Clamp01(p_t); return p_a + (p_b - p_a) * p_t; }
        public static Vector3 ProjectOnPlane(Vector3 p_vector, Vector3 p_normal)
        {
            float sqr = p_normal.sqrMagnitude;
            return sqr < 1e-10f ? p_vector : p_vector - p_normal * (Dot(p_vector, p_normal) / sqr);
        }
        /// <summary>Angle in degrees between two vectors, 0 to 180, from the lengths of their cross and dot products; 0 for a zero vector.</summary>
        public static float Angle(Vector3 p_a, Vector3 p_b)
        {
            var cross = new Vector3(p_a.y * p_b.z - p_a.z * p_b.y, p_a.z * p_b.x - p_a.x * p_b.z, p_a.x * p_b.y - p_a.y * p_b.x);
            return MathF.Atan2(cross.magnitude, Dot(p_a, p_b)) * Mathf.Rad2Deg;
        }
        /// <summary>Turns a toward b by the fraction t of the angle between them, easing the length too.</summary>
        public static Vector3 Slerp(Vector3 p_a, Vector3 p_b, float p_t)
        {
            p_t = Mathf.Clamp01(p_t);
            float lenA = p_a.magnitude, lenB = p_b.magnitude;
            if (lenA < 1e-5f || lenB < 1e-5f) return Lerp(p_a, p_b, p_t);
            Vector3 na = p_a / lenA, nb = p_b / lenB;
            float omega = MathF.Acos(Mathf.Clamp(Dot(na, nb), -1f, 1f));
            Vector3 dir = omega < 1e-4f ? Lerp(na, nb, p_t).normalized
                : (na * MathF.Sin((1 - p_t) * omega) + nb * MathF.Sin(p_t * omega)) / MathF.Sin(omega);
            return dir * (lenA + (lenB - lenA) * p_t);
        }
        internal N.Vector3 ToNumerics() => new N.Vector3(x, y, z);
        internal static Vector3 From(N.Vector3 p_v) => new Vector3(p_v.X, p_v.Y, p_v.Z);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float p_x, float p_y, float p_z, float p_w) { x = p_x; y = p_y; z = p_z; w = p_w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        private N.Quaternion Numerics => new N.Quaternion(x, y, z, w);
        private static Quaternion From(N.Quaternion p_q) => new Quaternion(p_q.X, p_q.Y, p_q.Z, p_q.W);

        /// <summary>The engine's order: rotate about Z, then X, then Y.</summary>
        public static Quaternion Euler(float p_x, float p_y, float p_z)
        {
            N.Quaternion Axis(N.Vector3 p_axis, float p_deg) => N.Quaternion.CreateFromAxisAngle(p_axis, p_deg * Mathf.Deg2Rad);
            return From(Axis(N.Vector3.UnitY, p_y) * Axis(N.Vector3.UnitX, p_x) * Axis(N.Vector3.UnitZ, p_z));
        }
        public static Quaternion Euler(Vector3 p_euler) => Euler(p_euler.x, p_euler.y, p_euler.z);
        public static Quaternion Inverse(Quaternion p_q) => From(N.Quaternion.Inverse(p_q.Numerics));
        public static Quaternion Slerp(Quaternion p_a, Quaternion p_b, float p_t) => From(N.Quaternion.Slerp(p_a.Numerics, p_b.Numerics, Mathf.Clamp01(p_t)));
        public static Quaternion operator *(Quaternion p_a, Quaternion p_b) => From(p_a.Numerics * p_b.Numerics);
        public static Vector3 operator *(Quaternion p_q, Vector3 p_v) => Vector3.From(N.Vector3.Transform(p_v.ToNumerics(), p_q.Numerics));

        /// <summary>Euler angles in the engine's order, each in 0..360.</summary>
        public Vector3 eulerAngles
        {
            get
            {
                N.Matrix4x4 m = N.Matrix4x4.Transpose(N.Matrix4x4.CreateFromQuaternion(N.Quaternion.Normalize(Numerics)));
                float sinX = Mathf.Clamp(-m.M23, -1f, 1f);
                float ex = MathF.Asin(sinX), ey, ez;
                if (MathF.Abs(sinX) < 0.9999f)
                {
                    ey = MathF.Atan2(m.M13, m.M33);
                    ez = MathF.Atan2(m.M21, m.M22);
                }
                else
                {
                    ey = MathF.Atan2(-m.M31, m.M11);
                    ez = 0f;
                }
                static float Wrap(float p_rad) { float d = p_rad * Mathf.Rad2Deg % 360f; return d < 0 ? d + 360f : d; }
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;
        public static float Sin(float p_f) => MathF.Sin(p_f);
        public static float Cos(float p_f) => MathF.Cos(p_f);
        public static float Atan2(float p_y, float p_x) => MathF.Atan2(p_y, p_x);
        public static float Sqrt(float p_f) => MathF.Sqrt(p_f);
        public static float Abs(float p_f) => MathF.Abs(p_f);
        public static float Round(float p_f) => MathF.Round(p_f, MidpointRounding.ToEven);
        public static float Max(float p_a, float p_b) => p_a > p_b ? p_a : p_b;
        public static float Clamp(float p_value, float p_min, float p_max) => p_value < p_min ? p_min : p_value > p_max ? p_max : p_value;
        public static int Clamp(int p_value, int p_min, int p_max) => p_value < p_min ? p_min : p_value > p_max ? p_max : p_value;
        public static float Clamp01(float p_value) => Clamp(p_value, 0f, 1f);
        public static float Lerp(float p_a, float p_b, float p_t) => p_a + (p_b - p_a) * Clamp01(p_t);
        /// <summary>Equal to five significant figures, or within 1e-5 of each other near zero.</summary>
        public static bool Approximately(float p_a, float p_b) => MathF.Abs(p_a - p_b) <= 1e-5f * MathF.Max(1f, MathF.Max(MathF.Abs(p_a), MathF.Abs(p_b)));
        /// <summary>Shortest signed difference from current to target, in degrees.</summary>
        public static float DeltaAngle(float p_current, float p_target)
        {
            float delta = (p_target - p_current) % 360f;
            if (delta < 0) delta += 360f;
            return delta > 180f ? delta - 360f : delta;
        }

        /// <summary>
        /// Moves current toward target as a critically damped spring whose time constant is half of
        /// smoothTime, over the frame's deltaTime; currentVelocity carries the spring's speed between
        /// frames. The step is the spring's exact solution: offset and velocity decay by e^(-omega dt).
        /// </summary>
        public static float SmoothDamp(float p_current, float p_target, ref float p_currentVelocity, float p_smoothTime)
        {
            float deltaTime = Time.deltaTime;
            if (deltaTime <= 0f) return p_current;
            // A smoothTime of 0 or less jumps straight to the target and zeroes the velocity here,
            // whereas the engine raises it to 0.0001 and takes a normal step.
            if (p_smoothTime <= 0f)
            {
                p_currentVelocity = 0f;
                return p_target;
            }
            float omega = 2f / p_smoothTime;
            float offset = p_current - p_target;
            float drift = p_currentVelocity + omega * offset;
            // The decay is the exact exponential. The engine instead uses a polynomial
            // approximation of it, limits the change by a maxSpeed and keeps the result from
            // overshooting the target; this stub does none of these.
            float decay = MathF.Exp(-omega * deltaTime);
            p_currentVelocity = (p_currentVelocity - omega * drift * deltaTime) * decay;
            return p_target + (offset + drift * deltaTime) * decay;
        }

        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime) =>
            SmoothDamp(current, current + DeltaAngle(current, target), ref currentVelocity, smoothTime);
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float p_r, float p_g, float p_b, float p_a = 1f) { r = p_r; g = p_g; b = p_b; a = p_a; }
        public static Color black => new Color(0, 0, 0, 1);
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 p_origin, Vector3 p_direction) { origin = p_origin; direction = p_direction.normalized; }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 p_center, Vector3 p_size) { center = p_center; extents = p_size / 2f; }
        public Vector3 min => center - extents;
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
    }

    /// <summary>A curve given by its keys, straight lines between them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// Holds only the keys, each with just a time and a value, and has no Evaluate, unlike the
        /// engine's curve, whose keys also carry tangents.
        /// </summary>
        public Keyframe[] keys = new Keyframe[0];
    }
}
