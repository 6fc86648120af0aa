// Stand-in for Unity's object model (Object, GameObject, Component, Transform, RectTransform,
// Behaviour, MonoBehaviour, ScriptableObject, Texture2D and the attributes the scripts use).
// Positions follow the parent's position and scale; rotations are stored, never applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        internal readonly int m_id = s_nextId++;
        internal bool m_destroyed;

        public string name { get; set; }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsAlive(a) ? ReferenceEquals(a, b) : !IsAlive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => m_id;
        private static bool IsAlive(Object o) => o is not null && !o.m_destroyed;

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Engine.Instantiate(original, position, rotation);
        }

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_active = true;

        /// <summary>
        /// Any string is accepted, and tags are only compared as strings. Unity throws when a tag
        /// not defined in its tag list is assigned or passed to FindGameObjectWithTag.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.s_objects.Add(this);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string tag) => this.tag == tag;

        /// <summary>
        /// Only a change to active in the hierarchy is passed on. Deactivating passes nothing on,
        /// whereas Unity calls OnDisable on the enabled scripts that become inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            m_active = value;
            if (!wasActive && activeInHierarchy)
            {
                Engine.Activated(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds the components named by [RequireComponent] first; a RectTransform replaces the
        /// Transform.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponents(require.m_type).Count == 0)
                {
                    AddComponent(require.m_type);
                }
            }
            Component component = (Component)Activator.CreateInstance(type);
            if (component is Transform replacement)
            {
                ReplaceTransform(replacement);
            }
            else
            {
                Attach(component);
            }
            Engine.Added(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        /// <summary>
        /// Only for a new object, which has no parent or children yet.
        /// </summary>
        internal void ReplaceTransform(Transform replacement)
        {
            replacement.m_gameObject = this;
            m_components[0] = replacement;
            transform = replacement;
        }

        internal List<Component> GetComponents(Type type)
        {
            return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToList();
        }

        public T GetComponent<T>() => GetComponents(typeof(T)).OfType<T>().FirstOrDefault();

        /// <summary>
        /// Searches this object and its active children, depth first.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.m_children)
            {
                T found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.CompareTag(tag));
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; }
        public Vector3 localEulerAngles { get; set; }

        public Transform parent => m_parent;

        public Vector3 position
        {
            get => m_parent is null ? localPosition : m_parent.position + Vector3.Scale(m_parent.lossyScale, localPosition);
            set => localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value);
        }

        public Vector3 lossyScale => m_parent is null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 offset = point - position;
            Vector3 scale = lossyScale;
            return new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
        }

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            // Only the world position is kept. localScale stays as it was, so the world scale
            // follows the new parent's, whereas Unity's SetParent also adjusts local scale and
            // rotation to keep them.
            Vector3 world = position;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            position = world;
        }

        public Transform GetChild(int index) => m_children[index];

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }
    }

    /// <summary>
    /// A Transform whose position is in screen pixels; its rectangle is centred on it.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting enabled here only stores the flag, while Unity calls OnEnable or OnDisable when
        /// it changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }

    public class Texture2D : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        /// <summary>
        /// Only the one-type form exists here; Unity also has constructors taking two or three
        /// types.
        /// </summary>
        public RequireComponent(Type type)
        {
            m_type = type;
        }
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }
}
