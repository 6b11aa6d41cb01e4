// Stands in for the Unity engine: the object model (objects, components, transforms, game objects), time, resources and the host that plays a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    static int nextId = 1;
    internal string m_name = "";
    internal int m_id = nextId++;
    internal bool m_destroyed;
    public string name { get { return NameGet(); } set { NameSet(value); } }
    internal virtual string NameGet() { return m_name; }
    internal virtual void NameSet(string value) { m_name = value; }
    public int GetInstanceID() { return m_id; }
    public override string ToString() { return name; }
    /// <summary>
    /// Does nothing in this stub, unlike Unity, which keeps the target alive when a new scene is
    /// loaded.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) { }
    public static Object[] FindObjectsOfType(Type type) {
      if (type == typeof(GameObject) || type == typeof(Object)) return Host.scene.Where(g => g.activeInHierarchy && !g.m_destroyed).ToArray();
      Component[] found = Host.scene.Where(g => g.activeInHierarchy && !g.m_destroyed).SelectMany(g => g.components).Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); Object[] typed = (Object[])Array.CreateInstance(type, found.Length); Array.Copy(found, typed, found.Length); return typed;
    }
    public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    public static void Destroy(Object obj) {
      if (obj == null) return;
      if (Application.isPlaying) { if (!Host.toDestroy.Contains(obj)) Host.toDestroy.Add(obj); }
      else Host.DestroyNow(obj);
    }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      return Host.Clone(original, true, position, rotation);
    }
    public static T Instantiate<T>(T original) where T : Object { return (T)Host.Clone(original, false, Vector3.zero, Quaternion.identity); }
    static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
    public static bool operator ==(Object x, Object y) {
      if (IsNull(x) || IsNull(y)) return IsNull(x) && IsNull(y);
      return ReferenceEquals(x, y);
    }
    public static bool operator !=(Object x, Object y) { return !(x == y); }
    public static implicit operator bool(Object exists) { return !IsNull(exists); }
    public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
    public override int GetHashCode() { return m_id; }
  }
  public class Component : Object {
    internal GameObject m_go;
    public Transform transform { get { return m_go.transform; } }
    public GameObject gameObject { get { return m_go; } }
    internal override string NameGet() { return m_go.name; }
    internal override void NameSet(string value) { m_go.name = value; }
    public string tag { get { return m_go.tag; } set { m_go.tag = value; } }
    public T GetComponent<T>() { return m_go.GetComponent<T>(); }
    public Component GetComponent(Type type) { return m_go.GetComponent(type); }
    public T GetComponentInChildren<T>() { return m_go.GetComponentsInChildren<T>().FirstOrDefault(); }
    public T[] GetComponentsInChildren<T>() { return m_go.GetComponentsInChildren<T>(); }
    public T[] GetComponents<T>() { return m_go.components.Where(c => !c.m_destroyed).OfType<T>().ToArray(); }
  }
  public class Behaviour : Component {
    internal bool m_enabled = true;
    public bool enabled {
      get { return m_enabled; }
      set {
        if (m_enabled == value) return;
        m_enabled = value;
        if (Application.isPlaying && m_go.activeInHierarchy && Host.awoken.Contains(this)) Host.Send(this, value ? "OnEnable" : "OnDisable");
      }
    }
  }
  public class MonoBehaviour : Behaviour {
  }
  public class Transform : Component, IEnumerable {
    internal Vector3 m_localPosition = Vector3.zero;
    internal Quaternion m_localRotation = Quaternion.identity;
    internal Vector3 m_localScale = Vector3.one;
    internal Transform m_parent;
    internal List<Transform> m_children = new List<Transform>();
    public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
    public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
    public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
    public Vector3 position {
      get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
      set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    }
    public Quaternion rotation {
      get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
      set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    }
    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
    public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }
    public Vector3 lossyScale {
      get { Vector3 p = m_parent == null ? Vector3.one : m_parent.lossyScale; return new Vector3(p.x * m_localScale.x, p.y * m_localScale.y, p.z * m_localScale.z); }
    }
    public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }
    public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } set { rotation = Quaternion.FromToRotation(new Vector3(1, 0, 0), value); } }
    public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
    public Transform parent {
      get { return m_parent; }
      set {
        Vector3 p = position; Quaternion r = rotation; Vector3 s = lossyScale;
        if (m_parent != null) m_parent.m_children.Remove(this);
        m_parent = value;
        if (value != null) value.m_children.Add(this);
        position = p; rotation = r;
        Vector3 ps = value == null ? Vector3.one : value.lossyScale;
        m_localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
      }
    }
    static float Div(float a, float b) { return b == 0 ? a : a / b; }
    public Transform root { get { return m_parent == null ? this : m_parent.root; } }
    public int childCount { get { return m_children.Count; } }
    public Transform GetChild(int index) { return m_children[index]; }
    public Transform Find(string n) {
      Transform t = this;
      foreach (string part in n.Split('/')) {
        t = t.m_children.FirstOrDefault(c => c.name == part && !c.m_destroyed);
        if (t == null) return null;
      }
      return t;
    }
    public Vector3 TransformPoint(Vector3 position) {
      Vector3 p = m_localPosition + m_localRotation * new Vector3(position.x * m_localScale.x, position.y * m_localScale.y, position.z * m_localScale.z);
      return m_parent == null ? p : m_parent.TransformPoint(p);
    }
    public Vector3 InverseTransformPoint(Vector3 position) {
      Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
      p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
      return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
    }
    public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
    public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
    public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
    public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
    public Matrix4x4 worldToLocalMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale).inverse; } }
    public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
      Vector3 d = worldPosition - position;
      if (d.sqrMagnitude > 0) rotation = Quaternion.LookRotation(d, worldUp);
    }
    public IEnumerator GetEnumerator() { return m_children.Where(c => !c.m_destroyed).ToList().GetEnumerator(); }
  }
  public sealed class GameObject : Object {
    internal List<Component> components = new List<Component>();
    internal bool m_active = true;
    internal bool m_asset;
    internal string m_tag = "Untagged";
    public int layer;
    public GameObject() : this("New Game Object") { }
    public GameObject(string name) {
      m_name = name;
      Transform t = new Transform();
      t.m_go = this;
      components.Add(t);
      Host.scene.Add(this);
    }
    public Transform transform { get { return (Transform)components[0]; } }
    /// <summary>
    /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in the
    /// project.
    /// </summary>
    public string tag { get { return m_tag; } set { m_tag = value; } }
    public bool activeSelf { get { return m_active; } }
    public bool activeInHierarchy { get { return ActiveIn(false); } }
    // Active with its parents; a prefab asset counts as active among its own objects, never in the scene.
    internal bool ActiveIn(bool asset) { return m_active && (asset || !m_asset) && (transform.m_parent == null || transform.m_parent.gameObject.ActiveIn(asset)); }
    public void SetActive(bool value) {
      if (m_active == value) return;
      bool was = activeInHierarchy;
      m_active = value;
      if (Application.isPlaying && was != activeInHierarchy) Host.Activate(this, !was);
    }
    public T GetComponent<T>() {
      foreach (Component c in components) if (!c.m_destroyed && c is T t) return t;
      return default(T);
    }
    public Component GetComponent(Type type) {
      foreach (Component c in components) if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
      return null;
    }
    public T[] GetComponentsInChildren<T>() {
      List<T> list = new List<T>();
      Collect(transform, list, transform.root.gameObject.m_asset);
      return list.ToArray();
    }
    static void Collect<T>(Transform t, List<T> list, bool asset) {
      if (!t.gameObject.ActiveIn(asset) || t.m_destroyed) return;
      list.AddRange(t.gameObject.components.Where(c => !c.m_destroyed).OfType<T>());
      foreach (Transform c in t.m_children) Collect(c, list, asset);
    }
    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
    public Component AddComponent(Type componentType) {
      foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
        if (GetComponent(r.m_type) == null) AddComponent(r.m_type);
      Component c = (Component)Activator.CreateInstance(componentType, true);
      c.m_go = this;
      components.Add(c);
      if (!Application.isPlaying) Host.SerializerDefaults(c, 0);
      else if (activeInHierarchy) Host.Wake(c);
      return c;
    }
    public void SendMessage(string methodName, object value, SendMessageOptions options) {
      foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Host.Send(c, methodName, value);
    }
    public void SendMessage(string methodName, SendMessageOptions options) {
      foreach (Component c in components.ToArray()) if (c is MonoBehaviour) Host.Send(c, methodName);
    }
    public static GameObject Find(string name) {
      // A '/' in the name is not read as a path here, unlike Unity, which then walks the hierarchy
      // like a path name.
      return Host.scene.FirstOrDefault(g => !g.m_destroyed && g.activeInHierarchy && g.name == name);
    }
  }
  public static class Time {
    internal static float m_time, m_levelLoad;
    /// <summary>
    /// Every frame lasts exactly fixedDeltaTime scaled by timeScale in this stub, so with the
    /// defaults and timeScale 0.5 it is 0.01; in Unity deltaTime is the measured length of the last
    /// frame.
    /// </summary>
    public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
    public static float time { get { return m_time; } }
    public static float timeScale { get; set; } = 1;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float timeSinceLevelLoad { get { return m_time - m_levelLoad; } }
  }
  public static class Application {
    public static bool isPlaying { get; internal set; }
    /// <summary>
    /// A fixed string here, unlike Unity, which reports the version of the running engine.
    /// </summary>
    public static string unityVersion { get { return "5.6.7f1"; } }
  }
  public static class Debug {
    public static bool verbose;
    /// <summary>
    /// DrawLine and DrawRay draw nothing in this stub, unlike Unity, which shows them in the Scene
    /// view.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    /// <summary>
    /// Prints only when verbose is set, unlike Unity, which always records the message in its log.
    /// </summary>
    public static void Log(object message) { if (verbose) Console.WriteLine(message); }
    public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    /// <summary>
    /// Warnings likewise print only when verbose is set, while LogError always prints.
    /// </summary>
    public static void LogWarning(object message) { if (verbose) Console.Error.WriteLine("Warning: " + message); }
    /// <summary>
    /// Does nothing here, unlike Unity, which pauses the editor.
    /// </summary>
    public static void Break() { }
  }
  public static class Resources {
    internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();
    // The host's part: registers an asset as the project's Resources folder would hold it; a GameObject becomes a prefab, outside the scene.
    public static void Add(string path, Object asset) {
      assets[path] = asset;
      if (asset is GameObject g) g.m_asset = true;
    }
    public static Object Load(string path) { Object o; return assets.TryGetValue(path, out o) ? o : null; }
    public static Object[] LoadAll(string path, Type systemTypeInstance) {
      string folder = path.TrimEnd('/') + "/";
      return assets.Where(a => (path == "" || a.Key.StartsWith(folder)) && systemTypeInstance.IsInstanceOfType(a.Value)).Select(a => a.Value).ToArray();
    }
    /// <summary>
    /// Unloads nothing in this stub and returns a bare operation, unlike Unity, which frees assets
    /// no longer referenced.
    /// </summary>
    public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
  }
  /// <summary>
  /// Has no members here, unlike Unity's, which exposes isDone and progress.
  /// </summary>
  public class AsyncOperation {}
  public enum SendMessageOptions { DontRequireReceiver }
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
    internal Type m_type;
    public RequireComponent(Type requiredComponent) { m_type = requiredComponent; }
  }

  // The host's part, what the Unity editor and player do: a scene is built in edit mode, then played frame by frame.
  public static class Host {
    internal static List<GameObject> scene = new List<GameObject>();
    internal static List<Object> toDestroy = new List<Object>();
    internal static HashSet<Component> awoken = new HashSet<Component>();
    static HashSet<Component> started = new HashSet<Component>();
    public static int frameCount;

    // Empties the scene, the resources and the clock: a new editor session.
    public static void Reset() {
      foreach (GameObject g in scene) g.m_destroyed = true;
      scene.Clear(); toDestroy.Clear(); awoken.Clear(); started.Clear(); Resources.assets.Clear();
      Application.isPlaying = false;
      Time.m_time = Time.m_levelLoad = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f; frameCount = 0;
      Physics.gravity = new Vector3(0, -9.81f, 0);
      Random.InitState(0);
    }

    // Enters play mode: Awake and OnEnable for every active object of the scene.
    public static void Play() {
      Application.isPlaying = true;
      Time.m_levelLoad = Time.m_time;
      foreach (GameObject g in scene.ToArray())
        if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) if (!awoken.Contains(c)) Wake(c);
    }

    // One frame: Start for new behaviours, FixedUpdate, the physics step, Update, LateUpdate, OnGUI, then the frame's destroys.
    public static void Frame() {
      Behaviour[] all = Live();
      foreach (Behaviour b in all) if (!started.Contains(b) && Runs(b)) { started.Add(b); Send(b, "Start"); }
      Time.m_time += Time.deltaTime;
      frameCount++;
      if (Time.timeScale > 0) {
        foreach (Behaviour b in all) if (Runs(b)) Send(b, "FixedUpdate");
        Physics.Simulate(Time.fixedDeltaTime);
      }
      foreach (string m in new[] { "Update", "LateUpdate", "OnGUI" })
        foreach (Behaviour b in all) if (Runs(b)) Send(b, m);
      Input.NextFrame();
      foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
      toDestroy.Clear();
    }
    public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Frame(); }
    public static void RunSeconds(float seconds) { RunFrames(Mathf.RoundToInt(seconds / Time.fixedDeltaTime)); }

    static Behaviour[] Live() {
      return scene.Where(g => !g.m_destroyed && g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b is MonoBehaviour).ToArray();
    }
    static bool Runs(Behaviour b) { return !b.m_destroyed && b.m_enabled && b.m_go.activeInHierarchy && awoken.Contains(b); }

    internal static void Wake(Component c) {
      awoken.Add(c);
      Send(c, "Awake");
      if (c is Behaviour b && b.m_enabled && !c.m_destroyed) Send(c, "OnEnable");
    }
    internal static void Activate(GameObject g, bool active) {
      foreach (Component c in g.GetComponentsInChildren<Component>()) {
        if (active && !awoken.Contains(c)) Wake(c);
        else if (c is Behaviour b && b.m_enabled) Send(c, active ? "OnEnable" : "OnDisable");
      }
      if (!active) foreach (Transform t in g.transform.m_children) if (t.gameObject.m_active) Activate(t.gameObject, false);
    }

    static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    static MethodInfo Method(Type type, string name, int args) {
      MethodInfo m;
      if (methods.TryGetValue((type, name, args), out m)) return m;
      for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
          .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
      return methods[(type, name, args)] = m;
    }
    // Calls a message on a component, as Unity does, whatever the method's access.
    public static void Send(Component c, string name, params object[] args) {
      MethodInfo m = Method(c.GetType(), name, args.Length) ?? (args.Length == 1 ? Method(c.GetType(), name, 0) : null);
      if (m == null) return;
      try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args); }
      catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    internal static void DestroyNow(Object o) {
      if (o.m_destroyed) return;
      if (o is GameObject g) {
        foreach (Transform t in g.transform.m_children.ToArray()) DestroyNow(t.gameObject);
        foreach (Component c in g.components.ToArray()) { if (Application.isPlaying && awoken.Contains(c)) Send(c, "OnDestroy"); c.m_destroyed = true; }
        if (g.transform.m_parent != null) g.transform.m_parent.m_children.Remove(g.transform);
        scene.Remove(g);
        g.m_destroyed = true;
      }
      else if (o is Transform t) DestroyNow(t.gameObject);
      else if (o is Component c) {
        if (Application.isPlaying && awoken.Contains(c)) Send(c, "OnDestroy");
        c.m_go.components.Remove(c);
        c.m_destroyed = true;
      }
      else o.m_destroyed = true;
    }

    // Instantiate: a deep copy of the hierarchy, serialized fields copied, references inside it pointed at their copies.
    internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation) {
      if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
      GameObject root = original is GameObject go ? go : original is Component comp ? comp.m_go : null;
      if (root == null) {
        Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
        CopyFields(original, copy, new Dictionary<Object, Object>(), true, 0);
        copy.m_name = original.m_name + "(Clone)";
        return copy;
      }
      Dictionary<Object, Object> map = new Dictionary<Object, Object>();
      GameObject newRoot = CloneObjects(root.transform, null, map);
      foreach (KeyValuePair<Object, Object> p in map.ToArray())
        if (p.Key is Component) CopyFields(p.Key, p.Value, map, p.Key.GetType().Assembly == typeof(Object).Assembly, 0);
      newRoot.m_name = root.m_name + "(Clone)";
      if (place) { newRoot.transform.m_localPosition = position; newRoot.transform.m_localRotation = rotation; }
      else if (root.transform.m_parent != null) { newRoot.transform.m_localPosition = root.transform.position; newRoot.transform.m_localRotation = root.transform.rotation; }
      if (Application.isPlaying && newRoot.activeInHierarchy) Activate(newRoot, true);
      return map[original];
    }
    static GameObject CloneObjects(Transform source, Transform parent, Dictionary<Object, Object> map) {
      GameObject g = new GameObject(source.m_go.m_name);
      map[source.m_go] = g;
      g.m_tag = source.m_go.m_tag; g.layer = source.m_go.layer; g.m_active = source.m_go.m_active;
      Transform t = g.transform;
      map[source] = t;
      t.m_localPosition = source.m_localPosition; t.m_localRotation = source.m_localRotation; t.m_localScale = source.m_localScale;
      if (parent != null) { t.m_parent = parent; parent.m_children.Add(t); }
      foreach (Component c in source.m_go.components.Skip(1)) {
        if (c.m_destroyed) continue;
        Component n = (Component)Activator.CreateInstance(c.GetType(), true);
        n.m_go = g;
        g.components.Add(n);
        map[c] = n;
      }
      foreach (Transform child in source.m_children) if (!child.m_destroyed) CloneObjects(child, t, map);
      return g;
    }
    static readonly HashSet<string> own = new HashSet<string> { "m_name", "m_id", "m_destroyed", "m_go", "m_localPosition", "m_localRotation", "m_localScale", "m_parent", "m_children" };
    static IEnumerable<FieldInfo> Fields(Type type, bool all) {
      for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (t.Assembly == typeof(Object).Assembly ? !own.Contains(f.Name) && !f.IsNotSerialized && (all || t == typeof(Behaviour)) : Serialized(f)) yield return f;
    }
    static bool Serialized(FieldInfo f) {
      if (f.IsInitOnly || f.IsNotSerialized) return false;
      if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
      return Serializable(f.FieldType);
    }
    static bool Serializable(Type t) {
      if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
      return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
        || t.Assembly == typeof(Object).Assembly && (t.IsValueType || t == typeof(AnimationCurve) || t == typeof(Events.UnityEvent))
        || t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
    }
    static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all, int depth) {
      foreach (FieldInfo f in Fields(from.GetType(), all)) f.SetValue(to, CopyValue(f.GetValue(from), map, all, depth));
    }
    static object CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth) {
      if (v == null) return null;
      if (v is Object o) { Object n; return map.TryGetValue(o, out n) ? n : o; }
      Type t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
      if (v is Array a) {
        Array n = Array.CreateInstance(t.GetElementType(), a.Length);
        for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, all, depth + 1), i);
        return n;
      }
      if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
        IList n = (IList)Activator.CreateInstance(t);
        foreach (object e in list) n.Add(CopyValue(e, map, all, depth + 1));
        return n;
      }
      if (t.Assembly == typeof(Object).Assembly) {
        if (t.IsValueType) return v;
        object n = Activator.CreateInstance(t, true);
        CopyFields(v, n, map, true, depth + 1);
        return n;
      }
      if (all || !t.IsSerializable) return v;
      object copy = Activator.CreateInstance(t, true);
      CopyFields(v, copy, map, false, depth + 1);
      return copy;
    }

    // What Unity's serializer gives a component saved in a scene: no null arrays or lists, no null serializable classes.
    internal static void SerializerDefaults(object o, int depth) {
      if (depth > 7 || o.GetType().Assembly == typeof(Object).Assembly) return;
      foreach (FieldInfo f in Fields(o.GetType(), false)) {
        Type t = f.FieldType;
        object v = f.GetValue(o);
        if (v == null) {
          if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
          else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
          else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && (t.IsSerializable || t.Assembly == typeof(Object).Assembly)) {
            object n = Activator.CreateInstance(t, true);
            f.SetValue(o, n);
            SerializerDefaults(n, depth + 1);
          }
        }
        else if (t.IsClass && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray && !(v is IList)) SerializerDefaults(v, depth + 1);
      }
    }
  }
}
