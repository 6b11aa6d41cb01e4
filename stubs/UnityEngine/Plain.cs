// Stands in for the Unity engine: plain input, screen, audio, particles, meshes, rendering, lights, cameras and GUI: they keep what they are set to and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
  public static class Screen {
    public static int width { get; private set; } = 1024;
    public static int height { get; private set; } = 768;
    /// <summary>
    /// Width and height change at once here, while Unity applies a resolution change only when the
    /// current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen = false) { Screen.width = width; Screen.height = height; }
  }
  public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
  public struct Touch {
    public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }
    public Vector2 position { get; }
    public TouchPhase phase { get; }
  }
  // Input is whatever a program or test sets. Down/Up hold from the change until the host's next NextFrame(),
  // which the host calls once at the end of every frame.
  public static class Input {
    static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
    static readonly HashSet<string> buttons = new HashSet<string>(), buttonsBefore = new HashSet<string>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    static Touch[] touches = new Touch[0];
    public static void SetKey(KeyCode key, bool down) { if (down) keys.Add(key); else keys.Remove(key); }
    public static void SetButton(string buttonName, bool down) { if (down) buttons.Add(buttonName); else buttons.Remove(buttonName); }
    public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
    public static void SetTouches(params Touch[] value) { touches = value == null ? new Touch[0] : (Touch[])value.Clone(); }
    public static void NextFrame() {
      keysBefore.Clear(); keysBefore.UnionWith(keys);
      buttonsBefore.Clear(); buttonsBefore.UnionWith(buttons);
    }
    public static void Clear() {
      keys.Clear(); keysBefore.Clear(); buttons.Clear(); buttonsBefore.Clear(); axes.Clear();
      touches = new Touch[0]; acceleration = Vector3.zero; multiTouchEnabled = true;
    }
    public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !keysBefore.Contains(key); }
    public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && keysBefore.Contains(key); }
    /// <summary>
    /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis name not set
    /// up in its input settings.
    /// </summary>
    public static float GetAxis(string axisName) { float v; return axisName != null && axes.TryGetValue(axisName, out v) ? v : 0f; }
    public static bool GetButtonDown(string buttonName) { return buttonName != null && buttons.Contains(buttonName) && !buttonsBefore.Contains(buttonName); }
    /// <summary>
    /// In the same way, a button that was never set reads as up here, where Unity throws for an
    /// unknown button name.
    /// </summary>
    public static bool GetButton(string buttonName) { return buttonName != null && buttons.Contains(buttonName); }
    public static bool GetButtonUp(string buttonName) { return buttonName != null && !buttons.Contains(buttonName) && buttonsBefore.Contains(buttonName); }
    public static Vector3 acceleration { get; set; }
    public static Touch GetTouch(int index) { return touches[index]; }
    public static int touchCount { get { return touches.Length; } }
    public static bool multiTouchEnabled { get; set; } = true;
    public static bool anyKey { get { return keys.Count > 0 || buttons.Count > 0; } }
  }
  public enum KeyCode { Space = 32, A = 97, E = 101, Q = 113, S = 115, Z = 122, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304, LeftControl = 306 }
  public static class Gizmos {
    public static Color color { get; set; } = Color.white;
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawCube(Vector3 center, Vector3 size) { }
    public static void DrawWireSphere(Vector3 center, float radius) { }
    public static void DrawSphere(Vector3 center, float radius) { }
  }
  public class GUI {
    public static Color color { get; set; } = Color.white;
    public static void DrawTexture(Rect position, Texture image) { }
  }
  public class GUIUtility {
    public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
  }
  public enum TextAlignment { Left }
  public enum LightType { Point }
  public enum AudioRolloffMode { Linear }
  public sealed class AudioSource : Behaviour {
    [NonSerialized] public List<AudioClip> oneShots = new List<AudioClip>();
    [NonSerialized] public int playCount;
    /// <summary>
    /// isPlaying stays true until Stop, while in Unity it turns false once a clip that does not
    /// loop has ended.
    /// </summary>
    public void Play() { isPlaying = true; playCount++; }
    public void Stop() { isPlaying = false; }
    public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
    /// <summary>
    /// volumeScale is ignored, while Unity scales this one-shot's loudness by it.
    /// </summary>
    public void PlayOneShot(AudioClip clip, float volumeScale) { oneShots.Add(clip); }
    public AudioClip clip { get; set; }
    public bool isPlaying { get; private set; }
    public bool loop { get; set; }
    public bool mute { get; set; }
    public bool playOnAwake { get; set; } = true;
    public bool bypassEffects { get; set; }
    float m_Volume = 1f;
    public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
    public float pitch { get; set; } = 1f;
    public float dopplerLevel { get; set; } = 1f;
    public float maxDistance { get; set; } = 500f;
    public float minDistance { get; set; } = 1f;
    public float panStereo { get; set; }
    public float spatialBlend { get; set; }
    public float spread { get; set; }
    public int priority { get; set; } = 128;
    public AudioRolloffMode rolloffMode { get; set; }
  }
  public sealed class AudioClip : Object {
    public AudioClip() { }
    public AudioClip(float length) { this.length = length; }
    public float length { get; set; }
  }
  public class Texture : Object {
    public virtual int width { get; set; }
    public virtual int height { get; set; }
  }
  public sealed class Texture2D : Texture {
    Texture2D() { }
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
  }
  public class GUIElement : Behaviour {
    public bool HitTest(Vector3 screenPosition) {
      Rect r;
      return ScreenRect(out r) && r.Contains(new Vector2(screenPosition.x, screenPosition.y));
    }
    /// <summary>
    /// GUIText keeps this, so its HitTest always fails, unlike Unity, which tests the area of the
    /// text on screen.
    /// </summary>
    internal virtual bool ScreenRect(out Rect rect) { rect = default(Rect); return false; }
  }
  public sealed class GUITexture : GUIElement {
    public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public Texture texture { get; set; }
    public Rect pixelInset { get; set; }
    // As Unity places it: the transform's position is in viewport units (0..1), its scale adds screen-sized
    // width and height, and pixelInset adds pixels.
    internal override bool ScreenRect(out Rect rect) {
      Transform t = transform;
      Vector3 p = ReferenceEquals(t, null) ? Vector3.zero : t.position, s = ReferenceEquals(t, null) ? Vector3.zero : t.localScale;
      Rect i = pixelInset;
      rect = new Rect(p.x * Screen.width + i.x, p.y * Screen.height + i.y, s.x * Screen.width + i.width, s.y * Screen.height + i.height);
      return true;
    }
  }
  public sealed class GUIText : GUIElement {
    Material m_Material;
    public string text { get; set; } = "";
    public Material material { get { if (m_Material == null) m_Material = new Material(); return m_Material; } set { m_Material = value; } }
    public Vector2 pixelOffset { get; set; }
    public Font font { get; set; }
    public TextAlignment alignment { get; set; }
    public int fontSize { get; set; }
  }
  public sealed class Font : Object {}
  public sealed class ParticleSystem : Component {
    [NonSerialized] public int emitCount;
    public void Play() { isPlaying = true; isStopped = false; }
    /// <summary>
    /// withChildren is ignored, so child systems are not played, while Unity plays them when it is
    /// true.
    /// </summary>
    public void Play(bool withChildren) { Play(); }
    public void Stop() { isPlaying = false; isStopped = true; }
    /// <summary>
    /// Emit only adds to emitCount, so nothing records where particles were made or how large they
    /// were, while Unity spawns them at the system's transform.
    /// </summary>
    public void Emit(int count) { emitCount += count; }
    public bool isPlaying { get; private set; }
    public bool isStopped { get; private set; } = true;
    public bool enableEmission { get; set; } = true;
    public float startSize { get; set; } = 1f;
  }
  public class ParticleEmitter : Component {
    [NonSerialized] public int emitCount;
    public bool emit { get; set; } = true;
    public float maxSize { get; set; } = 1f;
    public float maxEnergy { get; set; } = 1f;
    public Vector3 rndVelocity { get; set; }
    /// <summary>
    /// Each call counts one particle, while Unity's legacy Emit() emits a random number between the
    /// emitter's minimum and maximum emission.
    /// </summary>
    public void Emit() { emitCount++; }
  }
  public sealed class ParticleAnimator : Component {
    public bool autodestruct { get; set; }
  }
  public sealed class Mesh : Object {
    Vector3[] m_Vertices = new Vector3[0];
    int[] m_Triangles = new int[0];
    Color[] m_Colors = new Color[0];
    internal Component m_Owner;
    public Mesh() { }
    internal Mesh(Mesh source) { name = source.name; m_Vertices = source.m_Vertices; m_Triangles = source.m_Triangles; m_Colors = source.m_Colors; bounds = source.bounds; }
    // Like Unity, vertices, triangles and colors are copied in and out.
    public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); } }
    public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); } }
    public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); } }
    public int vertexCount { get { return m_Vertices.Length; } }
    public Bounds bounds { get; set; }
    public void RecalculateBounds() {
      if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
      Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
      foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
      bounds = b;
    }
  }
  public sealed class MeshFilter : Component {
    Mesh m_Mesh;
    // Like Unity, the first read gives this filter its own copy of a shared mesh.
    public Mesh mesh {
      // With no mesh set this gives null, while Unity creates and assigns a new mesh.
      get {
        if (m_Mesh != null && !ReferenceEquals(m_Mesh.m_Owner, this)) { m_Mesh = new Mesh(m_Mesh) { m_Owner = this }; }
        return m_Mesh;
      }
      set { m_Mesh = value; }
    }
    public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
  }
  public class Renderer : Component {
    Material[] m_Materials = new Material[0];
    public bool enabled { get; set; } = true;
    // World bounds of the MeshFilter's mesh on the same object, or a point at the transform.
    public Bounds bounds {
      get {
        Transform t = transform;
        if (ReferenceEquals(t, null)) return new Bounds(Vector3.zero, Vector3.zero);
        MeshFilter f = GetComponent<MeshFilter>();
        Mesh m = ReferenceEquals(f, null) ? null : f.sharedMesh;
        if (ReferenceEquals(m, null) || m.vertexCount == 0) return new Bounds(t.position, Vector3.zero);
        Bounds lb = m.bounds;
        if (lb.size == Vector3.zero && lb.center == Vector3.zero) { m.RecalculateBounds(); lb = m.bounds; }
        Vector3 c = lb.center, e = lb.extents;
        Bounds b = new Bounds(t.TransformPoint(c - e), Vector3.zero);
        for (int i = 1; i < 8; i++)
          b.Encapsulate(t.TransformPoint(new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z))));
        return b;
      }
    }
    // Like Unity, materials (and material) give this renderer its own copies of shared materials on first read.
    public Material[] materials {
      get {
        for (int i = 0; i < m_Materials.Length; i++)
          if (m_Materials[i] != null && !ReferenceEquals(m_Materials[i].m_Owner, this))
            m_Materials[i] = new Material(m_Materials[i]) { m_Owner = this };
        return (Material[])m_Materials.Clone();
      }
      set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
    }
    public Material[] sharedMaterials {
      get { return (Material[])m_Materials.Clone(); }
      set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
    }
    public Material sharedMaterial {
      get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
      set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
    }
    public Material material {
      get {
        if (m_Materials.Length == 0 || m_Materials[0] == null) sharedMaterial = new Material() { m_Owner = this };
        return materials[0];
      }
      set { sharedMaterial = value; }
    }
  }
  public class MeshRenderer : Renderer {}
  public class Material : Object {
    readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    internal Renderer m_Owner;
    public Material() { colors["_Color"] = Color.white; }
    public Material(Shader shader) : this() { this.shader = shader; }
    public Material(Material source) {
      name = source.name + " (Instance)"; shader = source.shader;
      colors = new Dictionary<string, Color>(source.colors); floats = new Dictionary<string, float>(source.floats);
    }
    public Shader shader { get; set; }
    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
    public void SetColor(string name, Color value) { colors[name] = value; }
    public void SetFloat(string name, float value) { floats[name] = value; }
    public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : default(Color); }
    public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
    /// <summary>
    /// Only properties set on this material count here, while Unity asks the shader whether it has
    /// the property.
    /// </summary>
    public bool HasProperty(string name) { return colors.ContainsKey(name) || floats.ContainsKey(name); }
  }
  public sealed class Shader : Object {}
  public sealed class Light : Behaviour {
    public Color color { get; set; } = Color.white;
    public float intensity { get; set; } = 1f;
    public float range { get; set; } = 10f;
    public LightType type { get; set; }
  }
  public sealed class LensFlare : Behaviour {}
  public sealed class Camera : Behaviour {
    public float fieldOfView { get; set; } = 60f;
  }
}

namespace UnityEngine.Events {
  public delegate void UnityAction();
  [Serializable]
  public class UnityEvent {
    // Listeners added at run time live outside the event, so Instantiate does not copy them (as in Unity).
    static readonly ConditionalWeakTable<UnityEvent, List<UnityAction>> listeners = new ConditionalWeakTable<UnityEvent, List<UnityAction>>();
    public void AddListener(UnityAction call) { if (call != null) listeners.GetOrCreateValue(this).Add(call); }
    public void RemoveListener(UnityAction call) { List<UnityAction> l; if (listeners.TryGetValue(this, out l)) l.Remove(call); }
    public void RemoveAllListeners() { listeners.Remove(this); }
    public void Invoke() {
      List<UnityAction> l;
      if (!listeners.TryGetValue(this, out l)) return;
      foreach (UnityAction a in l.ToArray()) a();
    }
  }
}
