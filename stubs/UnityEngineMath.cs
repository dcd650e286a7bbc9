// Stand-in for Unity's math and value types (UnityEngine): vectors, quaternions, matrices, bounds,
// rectangles, colours, Mathf and Random. Rotations and matrices are worked out with System.Numerics.
using N = System.Numerics;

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
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y)
            : this(x, y, 0f)
        {
        }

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

        public static Vector3 forward
        {
            get { return new Vector3(0f, 0f, 1f); }
        }

        public static Vector3 back
        {
            get { return new Vector3(0f, 0f, -1f); }
        }

        internal N.Vector3 Numerics
        {
            get { return new N.Vector3(x, y, z); }
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Min(a.x, b.x), System.Math.Min(a.y, b.y), System.Math.Min(a.z, b.z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(System.Math.Max(a.x, b.x), System.Math.Max(a.y, b.y), System.Math.Max(a.z, b.z));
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

        // Approximate, as in Unity.
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 v && x == v.x && y == v.y && z == v.z;
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(x, y, z);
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

        internal N.Quaternion Numerics
        {
            get { return new N.Quaternion(x, y, z, w); }
        }

        static Quaternion From(N.Quaternion q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }

        // Degrees, applied around z, then x, then y, as Unity does.
        public static Quaternion Euler(float x, float y, float z)
        {
            float r = (float)(System.Math.PI / 180.0);
            return From(N.Quaternion.CreateFromYawPitchRoll(y * r, x * r, z * r));
        }

        internal static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return From(a.Numerics * b.Numerics);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            return From(N.Quaternion.Inverse(q.Numerics));
        }
    }

    public struct Matrix4x4
    {
        // Row-vector form (p * m), so a Unity product a * b is b.m * a.m here.
        N.Matrix4x4 m;

        internal static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Matrix4x4 r;
            r.m = N.Matrix4x4.CreateScale(scale.Numerics) * N.Matrix4x4.CreateFromQuaternion(rotation.Numerics) * N.Matrix4x4.CreateTranslation(position.Numerics);
            return r;
        }

        internal Matrix4x4 inverse
        {
            get
            {
                Matrix4x4 r;
                N.Matrix4x4.Invert(m, out r.m);
                return r;
            }
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            Matrix4x4 r;
            r.m = b.m * a.m;
            return r;
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            // Unlike Unity's MultiplyPoint, this does not divide by w, so the results agree only
            // for affine matrices, such as those TRS builds and their products and inverses.
            N.Vector3 p = N.Vector3.Transform(point.Numerics, m);
            return new Vector3(p.X, p.Y, p.Z);
        }
    }

    public struct Bounds
    {
        Vector3 middle;
        Vector3 half;

        public Bounds(Vector3 center, Vector3 size)
        {
            middle = center;
            half = size * 0.5f;
        }

        public Vector3 center
        {
            get { return middle; }
        }

        public Vector3 extents
        {
            get { return half; }
        }

        public Vector3 size
        {
            get { return half * 2f; }
        }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            half = (max - min) * 0.5f;
            middle = min + half;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float xMin
        {
            get { return x; }
        }

        public float yMax
        {
            get { return y + height; }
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

        public static Color black
        {
            get { return new Color(0f, 0f, 0f, 1f); }
        }

        public static Color white
        {
            get { return new Color(1f, 1f, 1f, 1f); }
        }

        public static Color yellow
        {
            get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); }
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return System.Math.Abs(f);
        }

        public static int Abs(int value)
        {
            return System.Math.Abs(value);
        }

        public static float Min(float a, float b)
        {
            return System.Math.Min(a, b);
        }

        public static int Max(int a, int b)
        {
            return System.Math.Max(a, b);
        }

        public static int CeilToInt(float f)
        {
            return (int)System.Math.Ceiling(f);
        }

        // Halves go to the even number, as in Unity.
        public static int RoundToInt(float f)
        {
            return (int)System.Math.Round(f);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        /// <summary>
        /// This uses System.Random rather than Unity's Xorshift128, so a given seed produces a
        /// different sequence than Unity would.
        /// </summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // The maximum is excluded.
        public static int Range(int min, int max)
        {
            return max > min ? generator.Next(min, max) : min;
        }
    }
}
