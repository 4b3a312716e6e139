// A stand-in for the Unity engine: its math and value types, as far as src/ and the scene use them.
using System.Globalization;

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

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);

        public float sqrMagnitude => x * x + y * y;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public Vector2 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
        {
            return vector.magnitude > maxLength ? vector.normalized * maxLength : vector;
        }

        public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", x, y);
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

        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);

        public float magnitude => Mathf.Sqrt(x * x + y * y + z * z);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Only the angle about z is kept; this is a 2D game.
    /// </summary>
    public struct Quaternion
    {
        internal float z;

        /// <summary>
        /// Every field is zero here, which reads as no rotation because only z is kept; Unity's
        /// identity has w equal to 1.
        /// </summary>
        public static Quaternion identity => new Quaternion();

        /// <summary>
        /// The x and y angles are dropped, and z is stored as given, in degrees, as the whole
        /// rotation; Unity's Quaternion.Euler builds a full four-part rotation from all three
        /// angles.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { z = z };
    }

    public struct Rect
    {
        public float width;
        public float height;

        /// <summary>
        /// x and y are taken but not stored, so only the size survives; Unity's Rect keeps its
        /// position too.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color blue => new Color(0f, 0f, 1f);
        public static Color orange => new Color(1f, 0.65f, 0f);

        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;

        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Sqrt(float f) => (float)System.Math.Sqrt(f);
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        /// <summary>
        /// The tolerance never goes below 1e-5, so two values near zero that are closer than that
        /// count as equal; Unity uses eight times Mathf.Epsilon there, which is far smaller.
        /// </summary>
        public static bool Approximately(float a, float b) => Abs(b - a) < Max(1e-6f * Max(Abs(a), Abs(b)), 1e-5f);
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static float value => (float)_random.NextDouble();

        /// <summary>
        /// Both ends can come out.
        /// </summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(_random.Next(int.MaxValue) / (double)(int.MaxValue - 1));

        /// <summary>
        /// The upper end is left out.
        /// </summary>
        public static int Range(int min, int max) => max > min ? _random.Next(min, max) : min;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>
    /// Interpolates linearly between its keys and holds the end values outside them.
    /// </summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }

        public float Evaluate(float time)
        {
            if (_keys.Length == 0) return 0f;
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Length; i++)
            {
                if (time <= _keys[i].time)
                {
                    Keyframe a = _keys[i - 1];
                    Keyframe b = _keys[i];
                    return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return _keys[_keys.Length - 1].value;
        }
    }
}
