// Stand-in for the Unity engine's object model: objects, GameObject and its components,
// Transform, MonoBehaviour, the inspector attributes, Time, Debug and Cursor. Only the members the
// project and the example host call. Not the engine; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics the engine's objects, components and transform hierarchy, registering each GameObject
    /// with EngineLoop as it is made. Object has no null overload here, so unlike in the engine a
    /// destroyed object never compares equal to null.
    /// </summary>
    public class Object
    {
        private string _name;
        public virtual string name { get => _name; set => _name = value; }

        /// <summary>Destroys a GameObject with its children, calling OnDestroy on their MonoBehaviours.</summary>
        public static void Destroy(Object p_object)
        {
            // Only GameObjects are destroyed here, and a component passed in is left in place,
            // where the engine would remove it. Destruction also happens at once, while the engine
            // waits until the end of the frame.
            if (p_object is not GameObject gameObject) return;
            foreach (Transform child in gameObject.transform.Children.ToArray()) Destroy(child.gameObject);
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>()) EngineLoop.SendMessage(behaviour, "OnDestroy");
            gameObject.transform.SetParent(null);
            EngineLoop.Unregister(gameObject);
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type p_type) => (ScriptableObject)Activator.CreateInstance(p_type, true);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public string tag = "Untagged";

        /// <summary>A RectTransform among the types takes the place of the Transform, as for UI objects.</summary>
        public GameObject(string p_name = "GameObject", params Type[] p_components)
        {
            name = p_name;
            transform = p_components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineLoop.Register(this);
            foreach (Type type in p_components.Where(p_type => !typeof(Transform).IsAssignableFrom(p_type))) AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the components it requires first; a MonoBehaviour wakes at the next frame.</summary>
        public Component AddComponent(Type p_type)
        {
            foreach (RequireComponent required in p_type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(required.ComponentType) == null) AddComponent(required.ComponentType);
            }
            var component = (Component)Activator.CreateInstance(p_type, true);
            // The engine calls Awake inside AddComponent, but here it waits for EngineLoop's next
            // frame.
            Attach(component);
            return component;
        }

        private void Attach(Component p_component)
        {
            p_component.gameObject = this;
            _components.Add(p_component);
        }

        public Component GetComponent(Type p_type) => _components.FirstOrDefault(p_type.IsInstanceOfType);
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        /// <summary>This object first, then its children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            if (found != null) return found;
            foreach (Transform child in transform.Children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of this object.</summary>
        public void SendMessage(string p_methodName, object p_value = null)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>()) EngineLoop.SendMessage(behaviour, p_methodName, p_value);
        }

        /// <summary>
        /// Matches the whole name exactly; there is no '/' path lookup through the hierarchy as in
        /// the engine.
        /// </summary>
        public static GameObject Find(string p_name) => EngineLoop.Objects.FirstOrDefault(p_gameObject => p_gameObject.name == p_name);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public virtual bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;
    }

    public class Transform : Component
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        internal IReadOnlyList<Transform> Children => _children;
        public Transform parent { get => _parent; set => SetParent(value); }

        /// <summary>Keeps the world position and rotation, as the engine does by default.</summary>
        public void SetParent(Transform p_parent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            _parent?._children.Remove(this);
            _parent = p_parent;
            _parent?._children.Add(this);
            position = worldPosition;
            rotation = worldRotation;
        }

        public Vector3 position
        {
            // There is no scale in this stub, so the world position ignores it, whereas the
            // engine's includes the parents' scale.
            get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
            set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    #region Attributes
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float p_min, float p_max) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class MinAttribute : Attribute { public MinAttribute(float p_min) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string p_header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string p_tooltip) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type ComponentType;
        public RequireComponent(Type p_type) { ComponentType = p_type; }
    }
    #endregion

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object p_message) => Console.WriteLine("[log] " + p_message);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }
}
