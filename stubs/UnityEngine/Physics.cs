// Stands in for the Unity engine: plain physics: rigid bodies, colliders, wheel colliders and ray casts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Physics {
    public static Vector3 gravity { get { return default; } set {} }
    public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { throw new System.NotImplementedException(); }
  }
  public sealed class Terrain : Behaviour {
    public static Terrain activeTerrain { get { return default; } }
    public TerrainData terrainData { get { return default; } set {} }
  }
  public sealed class TerrainData : Object {
    public Vector3 size { get { return default; } set {} }
  }
  public class Rigidbody : Component {
    public Vector3 velocity { get { return default; } set {} }
    public float mass { get { return default; } set {} }
    public float angularDrag { get { return default; } set {} }
    public Vector3 centerOfMass { get { return default; } set {} }
    public Vector3 inertiaTensor { get { return default; } set {} }
    public bool isKinematic { get { return default; } set {} }
    public bool useGravity { get { return default; } set {} }
    public bool useConeFriction { get { return default; } set {} }
    public float maxAngularVelocity { get { return default; } set {} }
    public void AddForce(Vector3 force) { throw new System.NotImplementedException(); }
    public void AddForceAtPosition(Vector3 force, Vector3 position) { throw new System.NotImplementedException(); }
    public void AddTorque(Vector3 torque) { throw new System.NotImplementedException(); }
    public void AddRelativeTorque(Vector3 torque) { throw new System.NotImplementedException(); }
    public Vector3 GetPointVelocity(Vector3 worldPoint) { throw new System.NotImplementedException(); }
  }
  public class Collider : Component {
    public Rigidbody attachedRigidbody { get { return default; } }
    public Bounds bounds { get { return default; } }
    public PhysicMaterial sharedMaterial { get { return default; } set {} }
  }
  public sealed class MeshCollider : Collider {
    public Mesh sharedMesh { get { return default; } set {} }
  }
  public sealed class BoxCollider : Collider {}
  public sealed class CapsuleCollider : Collider {}
  public struct WheelFrictionCurve {
    public float extremumSlip { get { return default; } set {} }
    public float extremumValue { get { return default; } set {} }
    public float asymptoteSlip { get { return default; } set {} }
    public float asymptoteValue { get { return default; } set {} }
    public float stiffness { get { return default; } set {} }
  }
  public struct JointSpring {
    public float spring, damper, targetPosition;
  }
  public sealed class WheelCollider : Collider {
    public float radius { get { return default; } set {} }
    public float suspensionDistance { get { return default; } set {} }
    public JointSpring suspensionSpring { get { return default; } set {} }
    public WheelFrictionCurve forwardFriction { get { return default; } set {} }
    public WheelFrictionCurve sidewaysFriction { get { return default; } set {} }
    public float motorTorque { get { return default; } set {} }
    public bool isGrounded { get { return default; } }
    public bool GetGroundHit(out WheelHit hit) { throw new System.NotImplementedException(); }
  }
  public struct WheelHit {
    public Collider collider { get { return default; } set {} }
    public Vector3 point { get { return default; } set {} }
    public Vector3 normal { get { return default; } set {} }
    public float force { get { return default; } set {} }
  }
  public class Collision {
    public ContactPoint[] contacts { get { return default; } }
    public Vector3 relativeVelocity { get { return default; } }
    public Rigidbody rigidbody { get { return default; } }
  }
  public struct ContactPoint {
    public Vector3 point { get { return default; } }
    public Vector3 normal { get { return default; } }
    public Collider thisCollider { get { return default; } }
    public Collider otherCollider { get { return default; } }
  }
  public struct RaycastHit {
    public Collider collider { get { return default; } }
    public Vector3 point { get { return default; } set {} }
    public Transform transform { get { return default; } }
  }
  public class PhysicMaterial : Object {
    public float dynamicFriction { get { return default; } set {} }
  }
}
