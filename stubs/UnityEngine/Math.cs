// Stands in for the Unity engine: Vector, quaternion, matrix, colour and other math types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { throw new System.NotImplementedException(); }
    public static Vector2 zero { get { return default; } }
    public static Vector2 one { get { return default; } }
    public float magnitude { get { return default; } }
    public static float Distance(Vector2 a, Vector2 b) { throw new System.NotImplementedException(); }
    public static Vector2 operator -(Vector2 a) { throw new System.NotImplementedException(); }
    public static implicit operator Vector3(Vector2 v) { throw new System.NotImplementedException(); }
    public override bool Equals(object o) { throw new System.NotImplementedException(); }
    public override int GetHashCode() { throw new System.NotImplementedException(); }
  }
  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { throw new System.NotImplementedException(); }
    public static Vector3 zero { get { return default; } }
    public static Vector3 one { get { return default; } }
    public static Vector3 forward { get { return default; } }
    public static Vector3 up { get { return default; } }
    public float magnitude { get { return default; } }
    public float sqrMagnitude { get { return default; } }
    public Vector3 normalized { get { return default; } }
    public static float Dot(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static Vector3 Cross(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static Vector3 Slerp(Vector3 a, Vector3 b, float t) { throw new System.NotImplementedException(); }
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { throw new System.NotImplementedException(); }
    public static float Distance(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static float Angle(Vector3 from, Vector3 to) { throw new System.NotImplementedException(); }
    public static Vector3 operator +(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static Vector3 operator -(Vector3 a) { throw new System.NotImplementedException(); }
    public static Vector3 operator *(Vector3 a, float d) { throw new System.NotImplementedException(); }
    public static Vector3 operator *(float d, Vector3 a) { throw new System.NotImplementedException(); }
    public static Vector3 operator /(Vector3 a, float d) { throw new System.NotImplementedException(); }
    public static bool operator ==(Vector3 a, Vector3 b) { throw new System.NotImplementedException(); }
    public static bool operator !=(Vector3 a, Vector3 b) { return false; }
    public override bool Equals(object o) { throw new System.NotImplementedException(); }
    public override int GetHashCode() { throw new System.NotImplementedException(); }
  }
  public struct Quaternion {
    public static Quaternion identity { get { return default; } }
    public Vector3 eulerAngles { get { return default; } set {} }
    public static Quaternion Euler(float x, float y, float z) { throw new System.NotImplementedException(); }
    public static Quaternion Euler(Vector3 euler) { throw new System.NotImplementedException(); }
    public static Quaternion AngleAxis(float angle, Vector3 axis) { throw new System.NotImplementedException(); }
    public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) { throw new System.NotImplementedException(); }
    public static Quaternion operator *(Quaternion lhs, Quaternion rhs) { throw new System.NotImplementedException(); }
    public static Vector3 operator *(Quaternion rotation, Vector3 point) { throw new System.NotImplementedException(); }
  }
  public struct Color {
    public float a;
    public Color(float r, float g, float b, float a) { throw new System.NotImplementedException(); }
    public static Color yellow { get { return default; } }
    public static Color white { get { return default; } }
    public static Color red { get { return default; } }
    public static Color magenta { get { return default; } }
    public static Color green { get { return default; } }
    public static Color blue { get { return default; } }
    public static Color cyan { get { return default; } }
    public static implicit operator Color(Color32 c) { throw new System.NotImplementedException(); }
  }
  public struct Color32 {
    public Color32(byte r, byte g, byte b, byte a) { throw new System.NotImplementedException(); }
  }
  public struct Rect {
    public Rect(float x, float y, float width, float height) { throw new System.NotImplementedException(); }
    public bool Contains(Vector2 point) { throw new System.NotImplementedException(); }
  }
  public struct Bounds {
    public Vector3 size { get { return default; } set {} }
    public Bounds(Vector3 center, Vector3 size) { throw new System.NotImplementedException(); }
    public void Encapsulate(Bounds bounds) { throw new System.NotImplementedException(); }
  }
  public struct LayerMask {
    public static implicit operator LayerMask(int intVal) { throw new System.NotImplementedException(); }
  }
  public static class Mathf {
    public const float PI = 3.14159274F;
    public const float Rad2Deg = 57.29578F;
    public const float Deg2Rad = 0.0174532924F;
    public static float Clamp(float value, float min, float max) { throw new System.NotImplementedException(); }
    public static int Clamp(int value, int min, int max) { throw new System.NotImplementedException(); }
    public static float Abs(float f) { throw new System.NotImplementedException(); }
    public static float Clamp01(float value) { throw new System.NotImplementedException(); }
    public static float Lerp(float a, float b, float t) { throw new System.NotImplementedException(); }
    public static int FloorToInt(float f) { throw new System.NotImplementedException(); }
    public static int RoundToInt(float f) { throw new System.NotImplementedException(); }
    public static float Sign(float f) { throw new System.NotImplementedException(); }
    public static float Atan(float f) { throw new System.NotImplementedException(); }
    public static float Sin(float f) { throw new System.NotImplementedException(); }
    public static float Cos(float f) { throw new System.NotImplementedException(); }
    public static float Tan(float f) { throw new System.NotImplementedException(); }
    public static float Asin(float f) { throw new System.NotImplementedException(); }
    public static float Acos(float f) { throw new System.NotImplementedException(); }
    public static float Atan2(float y, float x) { throw new System.NotImplementedException(); }
    public static float Sqrt(float f) { throw new System.NotImplementedException(); }
    public static float Exp(float power) { throw new System.NotImplementedException(); }
    public static float Max(float a, float b) { throw new System.NotImplementedException(); }
    public static float Min(float a, float b) { throw new System.NotImplementedException(); }
    public static float SmoothStep(float from, float to, float t) { throw new System.NotImplementedException(); }
    public static float LerpAngle(float a, float b, float t) { throw new System.NotImplementedException(); }
  }
  public static class Random {
    public static float Range(float minInclusive, float maxInclusive) { throw new System.NotImplementedException(); }
    public static int Range(int minInclusive, int maxExclusive) { throw new System.NotImplementedException(); }
    public static Vector3 onUnitSphere { get { return default; } }
  }
  public class AnimationCurve {
    public float Evaluate(float time) { throw new System.NotImplementedException(); }
  }
  public struct Matrix4x4 {
    public Vector3 MultiplyPoint3x4(Vector3 point) { throw new System.NotImplementedException(); }
  }
}
