// Stands in for the Unity engine: the object model (objects, components, transforms, game objects), time, resources and the host that plays a scene.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Object {
    public string name { get { return default; } set {} }
    public int GetInstanceID() { throw new System.NotImplementedException(); }
    public static void DontDestroyOnLoad(Object target) { throw new System.NotImplementedException(); }
    public static Object[] FindObjectsOfType(Type type) { throw new System.NotImplementedException(); }
    public static void Destroy(Object obj) { throw new System.NotImplementedException(); }
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { throw new System.NotImplementedException(); }
    public static T Instantiate<T>(T original) where T : Object { throw new System.NotImplementedException(); }
    public static Object FindObjectOfType(Type type) { throw new System.NotImplementedException(); }
    public static bool operator ==(Object x, Object y) { throw new System.NotImplementedException(); }
    public static bool operator !=(Object x, Object y) { throw new System.NotImplementedException(); }
    public static implicit operator bool(Object exists) { throw new System.NotImplementedException(); }
    public override bool Equals(object other) { throw new System.NotImplementedException(); }
    public override int GetHashCode() { throw new System.NotImplementedException(); }
  }
  public class Component : Object {
    public Transform transform { get { return default; } }
    public GameObject gameObject { get { return default; } }
    public string tag { get { return default; } set {} }
    public T GetComponent<T>() { throw new System.NotImplementedException(); }
    public Component GetComponent(Type type) { throw new System.NotImplementedException(); }
    public T GetComponentInChildren<T>() { throw new System.NotImplementedException(); }
    public T[] GetComponentsInChildren<T>() { throw new System.NotImplementedException(); }
    public T[] GetComponents<T>() { throw new System.NotImplementedException(); }
  }
  public class Behaviour : Component {
    public bool enabled { get { return default; } set {} }
  }
  public class MonoBehaviour : Behaviour {
  }
  public class Transform : Component, IEnumerable {
    public Vector3 position { get { return default; } set {} }
    public Vector3 localPosition { get { return default; } set {} }
    public Quaternion rotation { get { return default; } set {} }
    public Quaternion localRotation { get { return default; } set {} }
    public Vector3 eulerAngles { get { return default; } set {} }
    public Vector3 localEulerAngles { get { return default; } set {} }
    public Vector3 localScale { get { return default; } set {} }
    public Vector3 lossyScale { get { return default; } }
    public Vector3 forward { get { return default; } set {} }
    public Vector3 right { get { return default; } set {} }
    public Vector3 up { get { return default; } set {} }
    public Transform parent { get { return default; } set {} }
    public Transform root { get { return default; } }
    public Transform Find(string n) { throw new System.NotImplementedException(); }
    public Vector3 TransformPoint(Vector3 position) { throw new System.NotImplementedException(); }
    public Vector3 InverseTransformPoint(Vector3 position) { throw new System.NotImplementedException(); }
    public Vector3 TransformDirection(Vector3 direction) { throw new System.NotImplementedException(); }
    public Vector3 InverseTransformDirection(Vector3 direction) { throw new System.NotImplementedException(); }
    public void LookAt(Vector3 worldPosition) { throw new System.NotImplementedException(); }
    public void LookAt(Transform target) { throw new System.NotImplementedException(); }
    public Matrix4x4 worldToLocalMatrix { get { return default; } }
    public void LookAt(Transform target, Vector3 worldUp) { throw new System.NotImplementedException(); }
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) { throw new System.NotImplementedException(); }
    public IEnumerator GetEnumerator() { throw new System.NotImplementedException(); }
  }
  public sealed class GameObject : Object {
    public GameObject() { throw new System.NotImplementedException(); }
    public GameObject(string name) { throw new System.NotImplementedException(); }
    public Transform transform { get { return default; } }
    public void SetActive(bool value) { throw new System.NotImplementedException(); }
    public T GetComponent<T>() { throw new System.NotImplementedException(); }
    public T[] GetComponentsInChildren<T>() { throw new System.NotImplementedException(); }
    public T AddComponent<T>() where T : Component { throw new System.NotImplementedException(); }
    public Component AddComponent(Type componentType) { throw new System.NotImplementedException(); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) { throw new System.NotImplementedException(); }
    public void SendMessage(string methodName, SendMessageOptions options) { throw new System.NotImplementedException(); }
    public static GameObject Find(string name) { throw new System.NotImplementedException(); }
  }
  public static class Time {
    public static float deltaTime { get { return default; } }
    public static float time { get { return default; } }
    public static float timeScale { get { return default; } set {} }
    public static float fixedDeltaTime { get { return default; } set {} }
    public static float timeSinceLevelLoad { get { return default; } }
  }
  public static class Application {
    public static bool isPlaying { get { return default; } }
    public static string unityVersion { get { return default; } }
  }
  public static class Debug {
    public static void DrawLine(Vector3 start, Vector3 end, Color color) { throw new System.NotImplementedException(); }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color) { throw new System.NotImplementedException(); }
    public static void Log(object message) { throw new System.NotImplementedException(); }
    public static void LogError(object message) { throw new System.NotImplementedException(); }
    public static void LogWarning(object message) { throw new System.NotImplementedException(); }
    public static void Break() { throw new System.NotImplementedException(); }
  }
  public static class Resources {
    public static Object Load(string path) { throw new System.NotImplementedException(); }
    public static Object[] LoadAll(string path, Type systemTypeInstance) { throw new System.NotImplementedException(); }
    public static AsyncOperation UnloadUnusedAssets() { throw new System.NotImplementedException(); }
  }
  public class AsyncOperation {}
  public enum SendMessageOptions { DontRequireReceiver }
  [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
  [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute {
    public RequireComponent(Type requiredComponent) { throw new System.NotImplementedException(); }
  }
}
