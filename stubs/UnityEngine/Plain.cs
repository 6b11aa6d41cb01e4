// Stands in for the Unity engine: plain input, screen, audio, particles, meshes, rendering, lights, cameras and GUI: they keep what they are set to and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Screen {
    public static int width { get { return default; } }
    public static int height { get { return default; } }
  }
  public enum TouchPhase { Ended }
  public struct Touch {
    public Vector2 position { get { return default; } }
    public TouchPhase phase { get { return default; } }
  }
  public static class Input {
    public static bool GetKey(KeyCode key) { throw new System.NotImplementedException(); }
    public static bool GetKeyDown(KeyCode key) { throw new System.NotImplementedException(); }
    public static float GetAxis(string axisName) { throw new System.NotImplementedException(); }
    public static bool GetButtonDown(string buttonName) { throw new System.NotImplementedException(); }
    public static bool GetButton(string buttonName) { throw new System.NotImplementedException(); }
    public static bool GetButtonUp(string buttonName) { throw new System.NotImplementedException(); }
    public static Vector3 acceleration { get { return default; } }
    public static Touch GetTouch(int index) { throw new System.NotImplementedException(); }
    public static int touchCount { get { return default; } }
    public static bool multiTouchEnabled { get { return default; } set {} }
    public static bool anyKey { get { return default; } }
  }
  public enum KeyCode { Space = 32, A = 97, E = 101, Q = 113, S = 115, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306 }
  public static class Gizmos {
    public static Color color { get { return default; } set {} }
    public static void DrawLine(Vector3 from, Vector3 to) { throw new System.NotImplementedException(); }
    public static void DrawCube(Vector3 center, Vector3 size) { throw new System.NotImplementedException(); }
    public static void DrawWireSphere(Vector3 center, float radius) { throw new System.NotImplementedException(); }
    public static void DrawSphere(Vector3 center, float radius) { throw new System.NotImplementedException(); }
  }
  public class GUI {
    public static Color color { get { return default; } set {} }
    public static void DrawTexture(Rect position, Texture image) { throw new System.NotImplementedException(); }
  }
  public class GUIUtility {
    public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { throw new System.NotImplementedException(); }
  }
  public enum TextAlignment { Left }
  public enum LightType { Point }
  public enum AudioRolloffMode { Linear }
  public sealed class AudioSource : Behaviour {
    public void Play() { throw new System.NotImplementedException(); }
    public void Stop() { throw new System.NotImplementedException(); }
    public void PlayOneShot(AudioClip clip) { throw new System.NotImplementedException(); }
    public void PlayOneShot(AudioClip clip, float volumeScale) { throw new System.NotImplementedException(); }
    public AudioClip clip { get { return default; } set {} }
    public bool isPlaying { get { return default; } }
    public bool loop { get { return default; } set {} }
    public bool mute { get { return default; } set {} }
    public bool playOnAwake { get { return default; } set {} }
    public bool bypassEffects { get { return default; } set {} }
    public float volume { get { return default; } set {} }
    public float pitch { get { return default; } set {} }
    public float dopplerLevel { get { return default; } set {} }
    public float maxDistance { get { return default; } set {} }
    public float minDistance { get { return default; } set {} }
    public float panStereo { get { return default; } set {} }
    public float spatialBlend { get { return default; } set {} }
    public float spread { get { return default; } set {} }
    public int priority { get { return default; } set {} }
    public AudioRolloffMode rolloffMode { get { return default; } set {} }
  }
  public sealed class AudioClip : Object {
    public float length { get { return default; } }
  }
  public class Texture : Object {
    public virtual int width { get { return default; } set {} }
    public virtual int height { get { return default; } set {} }
  }
  public sealed class Texture2D : Texture {}
  public class GUIElement : Behaviour {
    public bool HitTest(Vector3 screenPosition) { throw new System.NotImplementedException(); }
  }
  public sealed class GUITexture : GUIElement {
    public Color color { get { return default; } set {} }
    public Texture texture { get { return default; } set {} }
    public Rect pixelInset { get { return default; } set {} }
  }
  public sealed class GUIText : GUIElement {
    public string text { get { return default; } set {} }
    public Material material { get { return default; } set {} }
    public Vector2 pixelOffset { get { return default; } set {} }
    public Font font { get { return default; } set {} }
    public TextAlignment alignment { get { return default; } set {} }
    public int fontSize { get { return default; } set {} }
  }
  public sealed class Font : Object {}
  public sealed class ParticleSystem : Component {
    public void Play() { throw new System.NotImplementedException(); }
    public void Play(bool withChildren) { throw new System.NotImplementedException(); }
    public void Stop() { throw new System.NotImplementedException(); }
    public bool isPlaying { get { return default; } }
    public bool isStopped { get { return default; } }
    public bool enableEmission { get { return default; } set {} }
    public float startSize { get { return default; } set {} }
  }
  public class ParticleEmitter : Component {
    public float maxSize { get { return default; } set {} }
    public float maxEnergy { get { return default; } set {} }
    public Vector3 rndVelocity { get { return default; } set {} }
    public void Emit() { throw new System.NotImplementedException(); }
  }
  public sealed class ParticleAnimator : Component {
    public bool autodestruct { get { return default; } set {} }
  }
  public sealed class Mesh : Object {
    public Vector3[] vertices { get { return default; } set {} }
    public int[] triangles { get { return default; } set {} }
    public void RecalculateBounds() { throw new System.NotImplementedException(); }
  }
  public sealed class MeshFilter : Component {
    public Mesh mesh { get { return default; } set {} }
  }
  public class Renderer : Component {
    public bool enabled { get { return default; } set {} }
    public Bounds bounds { get { return default; } }
    public Material[] materials { get { return default; } set {} }
    public Material[] sharedMaterials { get { return default; } set {} }
    public Material material { get { return default; } set {} }
  }
  public class MeshRenderer : Renderer {}
  public class Material : Object {
    public Shader shader { get { return default; } set {} }
    public Color color { get { return default; } set {} }
    public void SetColor(string name, Color value) { throw new System.NotImplementedException(); }
    public void SetFloat(string name, float value) { throw new System.NotImplementedException(); }
  }
  public sealed class Shader : Object {}
  public sealed class Light : Behaviour {
    public Color color { get { return default; } set {} }
    public float intensity { get { return default; } set {} }
    public float range { get { return default; } set {} }
    public LightType type { get { return default; } set {} }
  }
  public sealed class LensFlare : Behaviour {}
  public sealed class Camera : Behaviour {
    public float fieldOfView { get { return default; } set {} }
  }
}

namespace UnityEngine.Events {
  public class UnityEvent { public void Invoke() { } }
}
