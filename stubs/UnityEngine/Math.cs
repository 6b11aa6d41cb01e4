// Stands in for the Unity engine: Vector, quaternion, matrix, colour and other math types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 one { get { return new Vector2(1f, 1f); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
    public float sqrMagnitude { get { return x * x + y * y; } }
    public static float Distance(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y).magnitude; }
    public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    public override bool Equals(object o) { return o is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
  }
  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
    public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
      t = Mathf.Clamp01(t);
      float la = a.magnitude, lb = b.magnitude;
      if (la < 1e-6f || lb < 1e-6f) return Lerp(a, b, t);
      Vector3 da = a / la, db = b / lb;
      float dot = Math.Max(-1f, Math.Min(1f, Dot(da, db)));
      float angle = (float)Math.Acos(dot);
      float len = la + (lb - la) * t;
      if (angle < 1e-4f) return Lerp(da, db, t).normalized * len;
      Vector3 axis = Cross(da, db);
      if (axis.sqrMagnitude < 1e-12f) {
        axis = Cross(da, Math.Abs(da.x) < 0.9f ? right : up);
      }
      return Quaternion.AngleAxis(angle * t * Mathf.Rad2Deg, axis) * da * len;
    }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t); }
    public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
    public static float Angle(Vector3 from, Vector3 to) {
      double d = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
      if (d < 1e-15) return 0f;
      double c = Math.Max(-1.0, Math.Min(1.0, Dot(from, to) / d));
      return (float)(Math.Acos(c) * (180.0 / Math.PI));
    }
    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
    public override bool Equals(object o) { return o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
  }
  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
    public Vector3 eulerAngles {
      get {
        double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
        if (n < 1e-12) return Vector3.zero;
        double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
        double m12 = 2 * (qy * qz - qx * qw);
        double ex, ey, ez;
        if (Math.Abs(m12) < 0.999999) {
          ex = Math.Asin(-m12);
          ey = Math.Atan2(2 * (qx * qz + qy * qw), 1 - 2 * (qx * qx + qy * qy));
          ez = Math.Atan2(2 * (qx * qy + qz * qw), 1 - 2 * (qx * qx + qz * qz));
        } else {
          ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
          ey = Math.Atan2(-2 * (qx * qz - qy * qw), 1 - 2 * (qy * qy + qz * qz));
          ez = 0;
        }
        return new Vector3(Deg360(ex), Deg360(ey), Deg360(ez));
      }
      set { this = Euler(value); }
    }
    static float Deg360(double rad) {
      double d = rad * (180.0 / Math.PI);
      d -= 360.0 * Math.Floor(d / 360.0);
      float f = (float)d;
      return f >= 360f ? 0f : f;
    }
    public static Quaternion Euler(float x, float y, float z) {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }
    public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      double m = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
      if (m < 1e-12) return identity;
      double h = angle * (Math.PI / 360.0), s = Math.Sin(h) / m;
      return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(h));
    }
    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
      Vector3 a = fromDirection.normalized, b = toDirection.normalized;
      if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f) return identity;
      float d = Vector3.Dot(a, b);
      if (d > 0.999999f) return identity;
      if (d < -0.999999f) {
        Vector3 axis = Vector3.Cross(Vector3.right, a);
        if (axis.sqrMagnitude < 1e-6f) axis = Vector3.Cross(Vector3.up, a);
        return AngleAxis(180f, axis);
      }
      Vector3 c = Vector3.Cross(a, b);
      return Normalize(new Quaternion(c.x, c.y, c.z, 1f + d));
    }
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
      Vector3 f = forward.normalized;
      // A zero forward returns identity here without any message. Unity also returns identity in
      // that case but logs that the look rotation viewing vector is zero.
      if (f.sqrMagnitude == 0f) return identity;
      Vector3 r = Vector3.Cross(upwards, f);
      if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
      r = r.normalized;
      Vector3 u = Vector3.Cross(f, r);
      return FromAxes(r, u, f);
    }
    public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }
    public static Quaternion Inverse(Quaternion q) {
      float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      if (n < 1e-20f) return q;
      return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }
    public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
    internal static Quaternion Normalize(Quaternion q) {
      float n = (float)Math.Sqrt(Dot(q, q));
      return n < 1e-12f ? identity : new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
    }
    // Rotation whose columns are the given right, up and forward axes (orthonormal).
    internal static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f) {
      float m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
      float t = m00 + m11 + m22, s;
      Quaternion q;
      if (t > 0f) { s = (float)Math.Sqrt(t + 1f) * 2f; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
      else if (m00 > m11 && m00 > m22) { s = (float)Math.Sqrt(1f + m00 - m11 - m22) * 2f; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
      else if (m11 > m22) { s = (float)Math.Sqrt(1f + m11 - m00 - m22) * 2f; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
      else { s = (float)Math.Sqrt(1f + m22 - m00 - m11) * 2f; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
      return Normalize(q);
    }
    public static Quaternion operator *(Quaternion l, Quaternion r) {
      return new Quaternion(
        l.w * r.x + l.x * r.w + l.y * r.z - l.z * r.y,
        l.w * r.y - l.x * r.z + l.y * r.w + l.z * r.x,
        l.w * r.z + l.x * r.y - l.y * r.x + l.z * r.w,
        l.w * r.w - l.x * r.x - l.y * r.y - l.z * r.z);
    }
    public static Vector3 operator *(Quaternion q, Vector3 v) {
      Vector3 u = new Vector3(q.x, q.y, q.z);
      Vector3 t = Vector3.Cross(u, v) * 2f;
      return v + t * q.w + Vector3.Cross(u, t);
    }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }
  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
    public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
    public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
    public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
    public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
    public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
    public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }
  public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static implicit operator Color32(Color c) { return new Color32(B(c.r), B(c.g), B(c.b), B(c.a)); }
    static byte B(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }
    public override string ToString() { return string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
  }
  public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public float xMin { get { return x; } }
    public float yMin { get { return y; } }
    public float xMax { get { return x + width; } }
    public float yMax { get { return y + height; } }
    public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
    public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
  }
  public struct Bounds {
    Vector3 m_Center, m_Extents;
    public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }
    public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
    public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
    public Vector3 min { get { return m_Center - m_Extents; } }
    public Vector3 max { get { return m_Center + m_Extents; } }
    public void SetMinMax(Vector3 min, Vector3 max) { m_Extents = (max - min) * 0.5f; m_Center = min + m_Extents; }
    public void Encapsulate(Vector3 point) {
      Vector3 a = min, b = max;
      SetMinMax(new Vector3(Math.Min(a.x, point.x), Math.Min(a.y, point.y), Math.Min(a.z, point.z)),
                new Vector3(Math.Max(b.x, point.x), Math.Max(b.y, point.y), Math.Max(b.z, point.z)));
    }
    public void Encapsulate(Bounds bounds) { Encapsulate(bounds.min); Encapsulate(bounds.max); }
    public bool Contains(Vector3 point) {
      Vector3 a = min, b = max;
      return point.x >= a.x && point.x <= b.x && point.y >= a.y && point.y <= b.y && point.z >= a.z && point.z <= b.z;
    }
    public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents); }
  }
  public struct LayerMask {
    int m_Mask;
    public int value { get { return m_Mask; } set { m_Mask = value; } }
    public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
    public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
  }
  public static class Mathf {
    public const float PI = 3.14159274F;
    public const float Rad2Deg = 57.29578F;
    public const float Deg2Rad = 0.0174532924F;
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
    public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
    public static float Atan(float f) { return (float)Math.Atan(f); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Tan(float f) { return (float)Math.Tan(f); }
    public static float Asin(float f) { return (float)Math.Asin(f); }
    public static float Acos(float f) { return (float)Math.Acos(f); }
    public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Exp(float power) { return (float)Math.Exp(power); }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Abs(int value) { return Math.Abs(value); }
    public static int Max(int a, int b) { return a > b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }
    public static float SmoothStep(float from, float to, float t) {
      t = Clamp01(t);
      t = -2f * t * t * t + 3f * t * t;
      return to * t + from * (1f - t);
    }
    public static float LerpAngle(float a, float b, float t) {
      float delta = Repeat(b - a, 360f);
      if (delta > 180f) delta -= 360f;
      return a + delta * Clamp01(t);
    }
  }
  public static class Random {
    /// <summary>
    /// This stub draws from System.Random and starts from a fixed seed of 0, so it gives other
    /// numbers than Unity's own generator for the same seed. Unity also seeds itself from an
    /// arbitrary value at startup, while this stub repeats the same sequence on every run.
    /// </summary>
    static System.Random s_Rng = new System.Random(0);
    public static void InitState(int seed) { s_Rng = new System.Random(seed); }
    /// <summary>
    /// This never yields 1, since NextDouble stays below 1. Unity's Random.value can return both 0
    /// and 1.
    /// </summary>
    public static float value { get { return (float)s_Rng.NextDouble(); } }
    /// <summary>
    /// The maximum is never reached in this stub, because NextDouble stays below 1. Unity's float
    /// Range includes maxInclusive.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) { return minInclusive + (float)s_Rng.NextDouble() * (maxInclusive - minInclusive); }
    public static int Range(int minInclusive, int maxExclusive) { return maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive); }
    public static Vector3 onUnitSphere {
      get {
        double z = s_Rng.NextDouble() * 2.0 - 1.0, t = s_Rng.NextDouble() * 2.0 * Math.PI, r = Math.Sqrt(1.0 - z * z);
        return new Vector3((float)(r * Math.Cos(t)), (float)(r * Math.Sin(t)), (float)z);
      }
    }
  }
  [Serializable]
  public struct Keyframe {
    public float time, value;
    public Keyframe(float time, float value) { this.time = time; this.value = value; }
  }
  [Serializable]
  public class AnimationCurve {
    [SerializeField] Keyframe[] m_Keys = new Keyframe[0];
    public AnimationCurve() { }
    public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
    public Keyframe[] keys {
      get { return m_Keys == null ? new Keyframe[0] : (Keyframe[])m_Keys.Clone(); }
      set { m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time)); }
    }
    public int length { get { return m_Keys == null ? 0 : m_Keys.Length; } }
    public int AddKey(float time, float value) {
      List<Keyframe> k = new List<Keyframe>(keys);
      int i = 0;
      while (i < k.Count && k[i].time < time) i++;
      if (i < k.Count && k[i].time == time) return -1;
      k.Insert(i, new Keyframe(time, value));
      m_Keys = k.ToArray();
      return i;
    }
    /// <summary>
    /// This interpolates linearly between neighbouring keys. Unity's AnimationCurve evaluates a
    /// cubic Hermite curve from each key's in and out tangents, so values between keys differ
    /// unless those tangents make a straight line. Times before the first key or after the last key
    /// are clamped to that key's value, as with Unity's default wrap mode.
    /// </summary>
    public float Evaluate(float time) {
      Keyframe[] k = m_Keys;
      if (k == null || k.Length == 0) return 0f;
      if (time <= k[0].time) return k[0].value;
      if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
      int i = 1;
      while (k[i].time < time) i++;
      Keyframe p = k[i - 1], q = k[i];
      float span = q.time - p.time;
      return span <= 0f ? q.value : p.value + (q.value - p.value) * ((time - p.time) / span);
    }
  }
  public struct Matrix4x4 {
    public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
    public float this[int row, int column] {
      get { return this[row + column * 4]; }
      set { this[row + column * 4] = value; }
    }
    public float this[int index] {
      get {
        switch (index) {
          case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
          case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
          case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
          case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
      set {
        switch (index) {
          case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
          case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
          case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
          case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
    }
    public static Matrix4x4 zero { get { return new Matrix4x4(); } }
    public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
      Quaternion n = Quaternion.Normalize(q);
      Vector3 r = n * Vector3.right * s.x, u = n * Vector3.up * s.y, f = n * Vector3.forward * s.z;
      Matrix4x4 m = new Matrix4x4();
      m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
      m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
      m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
      m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z; m.m33 = 1f;
      return m;
    }
    public Matrix4x4 inverse {
      get {
        double[,] a = new double[4, 8];
        for (int i = 0; i < 4; i++) { for (int j = 0; j < 4; j++) a[i, j] = this[i, j]; a[i, i + 4] = 1.0; }
        for (int c = 0; c < 4; c++) {
          int p = c;
          for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
          if (Math.Abs(a[p, c]) < 1e-12) return zero;
          if (p != c) for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
          double d = a[c, c];
          for (int j = 0; j < 8; j++) a[c, j] /= d;
          for (int i = 0; i < 4; i++) {
            if (i == c || a[i, c] == 0.0) continue;
            double f = a[i, c];
            for (int j = 0; j < 8; j++) a[i, j] -= f * a[c, j];
          }
        }
        Matrix4x4 m = new Matrix4x4();
        for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) m[i, j] = (float)a[i, j + 4];
        return m;
      }
    }
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
      Matrix4x4 m = new Matrix4x4();
      for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) {
        float s = 0f;
        for (int k = 0; k < 4; k++) s += a[i, k] * b[k, j];
        m[i, j] = s;
      }
      return m;
    }
    public Vector3 MultiplyPoint3x4(Vector3 point) {
      return new Vector3(m00 * point.x + m01 * point.y + m02 * point.z + m03,
                         m10 * point.x + m11 * point.y + m12 * point.z + m13,
                         m20 * point.x + m21 * point.y + m22 * point.z + m23);
    }
    public Vector3 MultiplyVector(Vector3 vector) {
      return new Vector3(m00 * vector.x + m01 * vector.y + m02 * vector.z,
                         m10 * vector.x + m11 * vector.y + m12 * vector.z,
                         m20 * vector.x + m21 * vector.y + m22 * vector.z);
    }
  }
}
