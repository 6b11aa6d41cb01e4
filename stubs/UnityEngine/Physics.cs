// Stands in for the Unity engine: plain physics: rigid bodies, colliders, wheel colliders and ray casts.
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Physics {
    static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
    public static Vector3 gravity { get { return s_Gravity; } set { s_Gravity = value; } }

    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) {
      Vector3 d = end - start;
      float len = d.magnitude;
      if (len < 1e-6f) { hitInfo = default(RaycastHit); return false; }
      return Cast(start, d / len, len, null, false, out hitInfo);
    }
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity) {
      float len = direction.magnitude;
      if (len < 1e-6f) { hitInfo = default(RaycastHit); return false; }
      return Cast(origin, direction / len, maxDistance, null, false, out hitInfo);
    }

    // Nearest hit along a unit direction on enabled box-like colliders (wheel colliders excluded). Colliders of
    // the body 'skip' are passed over. A ray starting inside a box misses it, as in Unity, unless fromInside
    // (the wheels' cast) and the box is static (no body): then it hits at distance 0 with the normal of the face
    // it came in through, so a wheel sunk into the ground still pushes up rather than letting the body fall through.
    // The wheels' cast passes over trigger colliders: wheels do not stand on them.
    internal static bool Cast(Vector3 origin, Vector3 dir, float maxDistance, Rigidbody skip, bool fromInside, out RaycastHit hitInfo) {
      hitInfo = default(RaycastHit);
      bool found = false;
      float best = maxDistance;
      if (s_CollidersFrame != Host.frameCount || !Application.isPlaying) {
        s_Colliders = s_CastTypes.SelectMany(type => Object.FindObjectsOfType(type)).Cast<Collider>()
          .Where(c => c.enabled).Select(c => new CastEntry { collider = c, body = c.attachedRigidbody, bounds = c.bounds }).ToArray();
        s_CollidersFrame = Host.frameCount;
      }
      foreach (CastEntry e in s_Colliders) {
        Collider c = e.collider;
        if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
        if ((skip != null && e.body == skip) || (fromInside && c.isTrigger)) continue;
        if (!Near(e.bounds, origin, dir, best)) continue;
        Vector3 center, size, point, normal;
        float dist;
        if (!c.LocalBox(out center, out size)) continue;
        if (!CastBox(c.transform, center, size, origin, dir, fromInside && e.body == null, out dist, out normal)) continue;
        if (dist > best || (found && dist == best)) continue;
        point = origin + dir * dist;
        best = dist; found = true;
        hitInfo = new RaycastHit(c, point, normal, dist);
      }
      return found;
    }
    struct CastEntry { public Collider collider; public Rigidbody body; public Bounds bounds; }
    // Whether the ray passes within a metre of the collider's world bounds of this frame.
    static bool Near(Bounds b, Vector3 origin, Vector3 dir, float maxDistance) {
      Vector3 min = b.min - Vector3.one, max = b.max + Vector3.one;
      float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z }, lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
      float enter = 0, exit = maxDistance;
      for (int i = 0; i < 3; i++) {
        if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return false; continue; }
        float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
        enter = Math.Max(enter, Math.Min(t1, t2)); exit = Math.Min(exit, Math.Max(t1, t2));
      }
      return enter <= exit;
    }
    static CastEntry[] s_Colliders;
    static int s_CollidersFrame = -1;
    /// <summary>
    /// Only these three types are cast against, and each one only as the box from its LocalBox. A
    /// capsule is its bounding box, and a mesh collider is the box around its vertices. Unity tests
    /// the true capsule and mesh shapes, so hits near rounded ends or off a mesh surface differ.
    /// </summary>
    static readonly Type[] s_CastTypes = { typeof(BoxCollider), typeof(MeshCollider), typeof(CapsuleCollider) };

    static bool CastBox(Transform t, Vector3 center, Vector3 size, Vector3 origin, Vector3 dir, bool fromInside, out float dist, out Vector3 normal) {
      dist = 0f; normal = Vector3.zero;
      Vector3 o = t.InverseTransformPoint(origin);
      Vector3 d = t.InverseTransformPoint(origin + dir) - o;
      float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z };
      float[] mins = { center.x - Math.Abs(size.x) * 0.5f, center.y - Math.Abs(size.y) * 0.5f, center.z - Math.Abs(size.z) * 0.5f };
      float[] maxs = { center.x + Math.Abs(size.x) * 0.5f, center.y + Math.Abs(size.y) * 0.5f, center.z + Math.Abs(size.z) * 0.5f };
      float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
      int axis = -1; float sign = 0f;
      for (int i = 0; i < 3; i++) {
        if (float.IsNaN(os[i]) || float.IsNaN(ds[i])) return false;
        if (Math.Abs(ds[i]) < 1e-9f) {
          if (os[i] < mins[i] || os[i] > maxs[i]) return false;
          continue;
        }
        float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
        float s = -1f;
        if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
        if (t1 > tEnter) { tEnter = t1; axis = i; sign = s; }
        if (t2 < tExit) tExit = t2;
      }
      if (axis < 0 || tEnter > tExit || tExit < 0f) return false;
      if (tEnter < 0f) {
        if (!fromInside) return false;
        tEnter = 0f;
      }
      Vector3 local = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
      normal = t.TransformDirection(local);
      float nm = normal.magnitude;
      if (nm < 1e-6f) return false;
      normal = normal / nm;
      if (Vector3.Dot(normal, dir) > 0f) normal = -normal;
      dist = tEnter;
      return true;
    }

    // The host calls this once per fixed step, after every FixedUpdate.
    internal static void Simulate(float dt) {
      foreach (Object o in Object.FindObjectsOfType(typeof(WheelCollider))) {
        WheelCollider w = o as WheelCollider;
        if (w != null && w.enabled) w.Step(dt);
      }
      foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody))) {
        Rigidbody r = o as Rigidbody;
        if (r != null) r.Step(dt);
      }
    }

    internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size) {
      Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
      Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
      for (int i = 0; i < 8; i++) {
        Vector3 corner = new Vector3(center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x, center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
        Vector3 p = t.TransformPoint(corner);
        min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
        max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
      }
      return new Bounds((min + max) * 0.5f, max - min);
    }
  }

  public sealed class Terrain : Behaviour {
    [SerializeField] internal TerrainData m_TerrainData;
    public static Terrain activeTerrain {
      get {
        foreach (Object o in Object.FindObjectsOfType(typeof(Terrain))) {
          Terrain t = o as Terrain;
          if (t != null && t.enabled) return t;
        }
        return null;
      }
    }
    public TerrainData terrainData { get { return m_TerrainData; } set { m_TerrainData = value; } }
  }
  public sealed class TerrainData : Object {
    [SerializeField] internal Vector3 m_Size;
    public Vector3 size { get { return m_Size; } set { m_Size = value; } }
  }

  public class Rigidbody : Component {
    [SerializeField] internal float m_Mass = 1f;
    [SerializeField] internal float m_Drag;
    [SerializeField] internal float m_AngularDrag = 0.05f;
    [SerializeField] internal bool m_UseGravity = true;
    [SerializeField] internal bool m_IsKinematic;
    internal Vector3 m_Velocity, m_AngularVelocity, m_CenterOfMass, m_InertiaTensor;
    internal bool m_InertiaSet, m_UseConeFriction;
    internal float m_MaxAngularVelocity = 7f;
    internal Vector3 m_Force, m_Torque;
    internal Vector3 m_UnitInertia;
    internal bool m_UnitInertiaKnown;

    public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
    public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
    public float mass { get { return m_Mass; } set { m_Mass = Math.Max(value, 1e-7f); } }
    public float drag { get { return m_Drag; } set { m_Drag = Math.Max(value, 0f); } }
    public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(value, 0f); } }
    /// <summary>
    /// Defaults to the zero vector, which is the transform's origin, and is never derived from the
    /// colliders. Unity, by contrast, computes the center of mass from the attached colliders until
    /// it is set.
    /// </summary>
    public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
    /// <summary>
    /// Unless set, the tensor is that of a solid box around the body's own box-like colliders,
    /// scaled by mass. Unity builds it from the true collider shapes.
    /// </summary>
    public Vector3 inertiaTensor {
      get {
        if (m_InertiaSet) return m_InertiaTensor;
        if (!m_UnitInertiaKnown) { m_UnitInertia = UnitInertia(); m_UnitInertiaKnown = true; }
        return m_UnitInertia * m_Mass;
      }
      set { m_InertiaTensor = value; m_InertiaSet = true; }
    }
    public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
    public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
    public bool useConeFriction { get { return m_UseConeFriction; } set { m_UseConeFriction = value; } }
    public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = Math.Max(value, 0f); } }

    internal Vector3 worldCenterOfMass { get { Transform t = transform; return t.position + t.rotation * m_CenterOfMass; } }

    public void AddForce(Vector3 force) { m_Force += force; }
    public void AddForceAtPosition(Vector3 force, Vector3 position) {
      m_Force += force;
      m_Torque += Vector3.Cross(position - worldCenterOfMass, force);
    }
    public void AddTorque(Vector3 torque) { m_Torque += torque; }
    public void AddRelativeTorque(Vector3 torque) { m_Torque += transform.TransformDirection(torque); }
    public Vector3 GetPointVelocity(Vector3 worldPoint) {
      return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
    }

    // Inertia per unit mass of the box that holds this body's own box-like colliders (a 1 m cube when none).
    Vector3 UnitInertia() {
      Transform t = transform;
      bool any = false;
      Vector3 min = Vector3.zero, max = Vector3.zero;
      foreach (Collider c in GetComponentsInChildren<Collider>()) {
        if (c is WheelCollider || !c.enabled || c.attachedRigidbody != this) continue;
        Vector3 center, size;
        if (!c.LocalBox(out center, out size)) continue;
        for (int i = 0; i < 8; i++) {
          Vector3 corner = new Vector3(center.x + ((i & 1) == 0 ? -0.5f : 0.5f) * size.x, center.y + ((i & 2) == 0 ? -0.5f : 0.5f) * size.y, center.z + ((i & 4) == 0 ? -0.5f : 0.5f) * size.z);
          Vector3 p = t.InverseTransformDirection(c.transform.TransformPoint(corner) - t.position);
          if (!any) { min = p; max = p; any = true; }
          min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
          max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
        }
      }
      Vector3 s = any ? max - min : Vector3.one;
      if (s.x * s.x + s.y * s.y + s.z * s.z < 1e-6f) s = Vector3.one;
      float k = 1f / 12f;
      return new Vector3(k * (s.y * s.y + s.z * s.z), k * (s.x * s.x + s.z * s.z), k * (s.x * s.x + s.y * s.y));
    }

    // A body inside another body's hierarchy rides with it (the stand-in has no joints).
    bool HasBodyAbove() {
      for (Transform p = transform.parent; p != null; p = p.parent)
        if (p.GetComponent<Rigidbody>() != null) return true;
      return false;
    }

    static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(b.x > 1e-9f ? a.x / b.x : 0f, b.y > 1e-9f ? a.y / b.y : 0f, b.z > 1e-9f ? a.z / b.z : 0f); }

    // One Newton step of implicit Euler on the gyroscopic term, in the body's frame (w, I local): stable, and
    // without it a tilted or tumbling body picks up spin from nothing.
    static Vector3 Gyroscopic(Vector3 w, Vector3 I, float dt) {
      if (I.x <= 1e-9f || I.y <= 1e-9f || I.z <= 1e-9f) return w;
      Vector3 Iw = Mul(I, w), f = Vector3.Cross(w, Iw) * dt;
      float a = I.x, b = dt * (Iw.z - w.z * I.y), c = dt * (w.y * I.z - Iw.y);
      float d = dt * (w.z * I.x - Iw.z), e = I.y, g = dt * (Iw.x - w.x * I.z);
      float h = dt * (Iw.y - w.y * I.x), k = dt * (w.x * I.y - Iw.x), m = I.z;
      float det = a * (e * m - g * k) - b * (d * m - g * h) + c * (d * k - e * h);
      if (Math.Abs(det) < 1e-12f) return w;
      float dx = (f.x * (e * m - g * k) - b * (f.y * m - g * f.z) + c * (f.y * k - e * f.z)) / det;
      float dy = (a * (f.y * m - g * f.z) - f.x * (d * m - g * h) + c * (d * f.z - f.y * h)) / det;
      float dz = (a * (e * f.z - f.y * k) - b * (d * f.z - f.y * h) + f.x * (d * k - e * h)) / det;
      return new Vector3(w.x - dx, w.y - dy, w.z - dz);
    }

    // Semi-implicit Euler: velocities from this step's forces and torques (through the inertia tensor in the
    // body's frame), drag, then position and rotation from the new velocities.
    internal void Step(float dt) {
      // No contacts are resolved here: the body passes through other colliders and only wheel
      // colliders push on it. Unity stops bodies on colliders and sends collision messages.
      Vector3 force = m_Force, torque = m_Torque;
      m_Force = Vector3.zero; m_Torque = Vector3.zero;
      if (m_IsKinematic || dt <= 0f || HasBodyAbove()) return;
      Transform t = transform;
      Vector3 acc = force / m_Mass;
      if (m_UseGravity) acc += Physics.gravity;
      m_Velocity += acc * dt;
      m_Velocity = m_Velocity * (1f / (1f + dt * m_Drag));
      Vector3 inertia = inertiaTensor;
      Vector3 lw = t.InverseTransformDirection(m_AngularVelocity) + Div(t.InverseTransformDirection(torque), inertia) * dt;
      m_AngularVelocity = t.TransformDirection(Gyroscopic(lw, inertia, dt));
      m_AngularVelocity = m_AngularVelocity * (1f / (1f + dt * m_AngularDrag));
      float w = m_AngularVelocity.magnitude;
      if (w > m_MaxAngularVelocity) { m_AngularVelocity = m_AngularVelocity * (m_MaxAngularVelocity / w); w = m_MaxAngularVelocity; }
      Vector3 com = t.position + t.rotation * m_CenterOfMass + m_Velocity * dt;
      Quaternion rot = t.rotation;
      if (w * dt > 1e-9f) {
        rot = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * rot;
        float n = (float)Math.Sqrt(rot.x * rot.x + rot.y * rot.y + rot.z * rot.z + rot.w * rot.w);
        if (n > 1e-9f) rot = new Quaternion(rot.x / n, rot.y / n, rot.z / n, rot.w / n);
      }
      t.rotation = rot;
      t.position = com - rot * m_CenterOfMass;
    }
  }

  public class Collider : Component {
    [SerializeField] internal bool m_Enabled = true;
    [SerializeField] internal bool m_IsTrigger;
    [SerializeField] internal PhysicMaterial m_Material;
    public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
    public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
    public Rigidbody attachedRigidbody {
      get {
        for (Transform t = transform; t != null; t = t.parent) {
          Rigidbody r = t.GetComponent<Rigidbody>();
          if (r != null) return r;
        }
        return null;
      }
    }
    public Bounds bounds {
      get {
        Vector3 center, size;
        if (!m_Enabled) return new Bounds(Vector3.zero, Vector3.zero);//empty, as Unity gives a disabled collider's
        if (!LocalBox(out center, out size)) return new Bounds(transform.position, Vector3.zero);
        return Physics.WorldBounds(transform, center, size);
      }
    }
    public PhysicMaterial sharedMaterial { get { return m_Material; } set { m_Material = value; } }
    // The collider as a box in its transform's local space.
    internal virtual bool LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.zero; return false; }
  }
  public sealed class MeshCollider : Collider {
    [SerializeField] internal Mesh m_Mesh;
    public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    internal override bool LocalBox(out Vector3 center, out Vector3 size) {
      center = Vector3.zero; size = Vector3.zero;
      Vector3[] v = m_Mesh != null ? m_Mesh.vertices : null;
      if (v == null || v.Length == 0) return false;
      Vector3 min = v[0], max = v[0];
      foreach (Vector3 p in v) {
        min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
        max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
      }
      center = (min + max) * 0.5f; size = max - min;
      return true;
    }
  }
  public sealed class BoxCollider : Collider {
    [SerializeField] internal Vector3 m_Center;
    [SerializeField] internal Vector3 m_Size = new Vector3(1f, 1f, 1f);
    public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    public Vector3 size { get { return m_Size; } set { m_Size = value; } }
    internal override bool LocalBox(out Vector3 center, out Vector3 size) { center = m_Center; size = m_Size; return true; }
  }
  public sealed class CapsuleCollider : Collider {
    [SerializeField] internal Vector3 m_Center;
    [SerializeField] internal float m_Radius = 0.5f;
    [SerializeField] internal float m_Height = 2f;
    [SerializeField] internal int m_Direction = 1;
    public Vector3 center { get { return m_Center; } set { m_Center = value; } }
    public float radius { get { return m_Radius; } set { m_Radius = value; } }
    public float height { get { return m_Height; } set { m_Height = value; } }
    public int direction { get { return m_Direction; } set { m_Direction = value; } }
    internal override bool LocalBox(out Vector3 center, out Vector3 size) {
      float d = Math.Abs(m_Radius) * 2f, h = Math.Max(Math.Abs(m_Height), d);
      center = m_Center;
      size = new Vector3(m_Direction == 0 ? h : d, m_Direction == 1 ? h : d, m_Direction == 2 ? h : d);
      return true;
    }
  }

  public struct WheelFrictionCurve {
    float m_ExtremumSlip, m_ExtremumValue, m_AsymptoteSlip, m_AsymptoteValue, m_Stiffness;
    public float extremumSlip { get { return m_ExtremumSlip; } set { m_ExtremumSlip = value; } }
    public float extremumValue { get { return m_ExtremumValue; } set { m_ExtremumValue = value; } }
    public float asymptoteSlip { get { return m_AsymptoteSlip; } set { m_AsymptoteSlip = value; } }
    public float asymptoteValue { get { return m_AsymptoteValue; } set { m_AsymptoteValue = value; } }
    public float stiffness { get { return m_Stiffness; } set { m_Stiffness = value; } }
  }
  public struct JointSpring {
    public float spring, damper, targetPosition;
  }

  public sealed class WheelCollider : Collider {
    [SerializeField] internal float m_Radius = 0.5f;
    [SerializeField] internal float m_SuspensionDistance = 0.3f;
    [SerializeField] internal JointSpring m_SuspensionSpring = new JointSpring { spring = 35000f, damper = 4500f, targetPosition = 0.5f };
    [SerializeField] internal WheelFrictionCurve m_ForwardFriction = new WheelFrictionCurve { extremumSlip = 0.4f, extremumValue = 1f, asymptoteSlip = 0.8f, asymptoteValue = 0.5f, stiffness = 1f };
    [SerializeField] internal WheelFrictionCurve m_SidewaysFriction = new WheelFrictionCurve { extremumSlip = 0.2f, extremumValue = 1f, asymptoteSlip = 0.5f, asymptoteValue = 0.75f, stiffness = 1f };
    /// <summary>
    /// These three values and the two friction curves are only stored; no stub method turns them
    /// into forces. Unity drives, brakes, steers and grips the body through them.
    /// </summary>
    internal float m_MotorTorque, m_BrakeTorque, m_SteerAngle;
    internal bool m_Grounded;
    internal WheelHit m_Hit;
    internal float compression; // metres the suspension is pushed in, 0..suspensionDistance (world scale)

    public float radius { get { return m_Radius; } set { m_Radius = value; } }
    public float suspensionDistance { get { return m_SuspensionDistance; } set { m_SuspensionDistance = value; } }
    public JointSpring suspensionSpring { get { return m_SuspensionSpring; } set { m_SuspensionSpring = value; } }
    public WheelFrictionCurve forwardFriction { get { return m_ForwardFriction; } set { m_ForwardFriction = value; } }
    public WheelFrictionCurve sidewaysFriction { get { return m_SidewaysFriction; } set { m_SidewaysFriction = value; } }
    public float motorTorque { get { return m_MotorTorque; } set { m_MotorTorque = value; } }
    public float brakeTorque { get { return m_BrakeTorque; } set { m_BrakeTorque = value; } }
    public float steerAngle { get { return m_SteerAngle; } set { m_SteerAngle = value; } }
    public bool isGrounded { get { return m_Grounded; } }
    public bool GetGroundHit(out WheelHit hit) { hit = m_Grounded ? m_Hit : default(WheelHit); return m_Grounded; }

    internal override bool LocalBox(out Vector3 center, out Vector3 size) {
      float s = Math.Abs(transform.lossyScale.y);
      float d = Math.Abs(m_Radius) * 2f;
      center = new Vector3(0f, -(m_SuspensionDistance - (s > 1e-9f ? compression / s : 0f)), 0f);
      size = new Vector3(d, d, d);
      return true;
    }

    // Casts down the suspension and pushes the attached body up along the ground normal with spring and damper.
    internal void Step(float dt) {
      Transform t = transform;
      float s = Math.Abs(t.lossyScale.y);
      float r = m_Radius * s, travel = Math.Max(m_SuspensionDistance * s, 0f);
      Vector3 origin = t.position, down = -t.up;
      Rigidbody body = attachedRigidbody;
      RaycastHit rh;
      if (!Physics.Cast(origin, down, travel + r, body, true, out rh)) {
        m_Grounded = false; m_Hit = default(WheelHit); compression = 0f;
        return;
      }
      float comp = Math.Min(Math.Max(travel - (rh.distance - r), 0f), travel);
      float rate = m_Grounded && dt > 0f ? (comp - compression) / dt : (dt > 0f ? comp / dt : 0f);
      // The spring force grows with compression alone, and targetPosition is never read. Unity's
      // spring instead rests at the target point along the suspension travel.
      float f = Math.Max(m_SuspensionSpring.spring * comp + m_SuspensionSpring.damper * rate, 0f);
      compression = comp;
      m_Grounded = true;
      m_Hit = new WheelHit { collider = rh.collider, point = rh.point, normal = rh.normal, force = f };
      if (body != null && f > 0f) body.AddForceAtPosition(rh.normal * f, origin);
    }
  }
  public struct WheelHit {
    Collider m_Collider;
    Vector3 m_Point, m_Normal;
    float m_Force;
    public Collider collider { get { return m_Collider; } set { m_Collider = value; } }
    public Vector3 point { get { return m_Point; } set { m_Point = value; } }
    public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
    public float force { get { return m_Force; } set { m_Force = value; } }
  }

  public class Collision {
    ContactPoint[] m_Contacts;
    Vector3 m_RelativeVelocity;
    Rigidbody m_Rigidbody;
    public Collision(ContactPoint[] contacts, Vector3 relativeVelocity, Rigidbody rigidbody) {
      m_Contacts = contacts ?? new ContactPoint[0]; m_RelativeVelocity = relativeVelocity; m_Rigidbody = rigidbody;
    }
    public ContactPoint[] contacts { get { return m_Contacts; } }
    public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
    public Rigidbody rigidbody { get { return m_Rigidbody; } }
  }
  public struct ContactPoint {
    Vector3 m_Point, m_Normal;
    Collider m_ThisCollider, m_OtherCollider;
    public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider) {
      m_Point = point; m_Normal = normal; m_ThisCollider = thisCollider; m_OtherCollider = otherCollider;
    }
    public Vector3 point { get { return m_Point; } }
    public Vector3 normal { get { return m_Normal; } }
    public Collider thisCollider { get { return m_ThisCollider; } }
    public Collider otherCollider { get { return m_OtherCollider; } }
  }
  public struct RaycastHit {
    Collider m_Collider;
    Vector3 m_Point, m_Normal;
    float m_Distance;
    internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance) {
      m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance;
    }
    public Collider collider { get { return m_Collider; } }
    public Vector3 point { get { return m_Point; } set { m_Point = value; } }
    public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
    public float distance { get { return m_Distance; } set { m_Distance = value; } }
    // The hit body's transform, else the collider's, as in Unity.
    public Transform transform {
      get {
        if (m_Collider == null) return null;
        Rigidbody r = m_Collider.attachedRigidbody;
        return r != null ? r.transform : m_Collider.transform;
      }
    }
  }
  public class PhysicMaterial : Object {
    [SerializeField] internal float m_DynamicFriction = 0.6f;
    [SerializeField] internal float m_StaticFriction = 0.6f;
    [SerializeField] internal float m_Bounciness;
    public PhysicMaterial() {}
    public PhysicMaterial(string name) { this.name = name; }
    public float dynamicFriction { get { return m_DynamicFriction; } set { m_DynamicFriction = value; } }
    public float staticFriction { get { return m_StaticFriction; } set { m_StaticFriction = value; } }
    public float bounciness { get { return m_Bounciness; } set { m_Bounciness = value; } }
  }
}
