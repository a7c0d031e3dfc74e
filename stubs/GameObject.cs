// Stand-in for Unity's scene objects (UnityEngine.Object, GameObject, Component, Transform,
// MonoBehaviour): called members only, with the lifecycle that Engine runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        int id = ++lastId;

        public virtual string name { get; set; }

        public int GetInstanceID()
        {
            return id;
        }

        /// <summary>
        /// Only a null reference converts to false here, while in Unity a destroyed object also
        /// converts to false.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        /// <summary>A copy in the scene, components copied field by field, children with them.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            var copy = GameObject.Copy(original, null);
            copy.name = original.name + "(Clone)";
            foreach (var o in copy.Hierarchy())
            {
                Engine.Wake(o);
            }
            return copy;
        }

        internal Object Clone()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++lastId;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            this.components.Add(transform);
            Engine.objects.Add(this);
            foreach (var type in components)
            {
                AddComponent(type);
            }
        }

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; private set; }
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy)
            {
                foreach (var o in Hierarchy())
                {
                    Engine.Wake(o);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!components.Any(required.type.IsInstanceOfType))
                {
                    AddComponent(required.type);
                }
            }
            if (type == typeof(RectTransform))
            {
                // A RectTransform takes the place of the Transform, as in Unity.
                var rect = new RectTransform { gameObject = this };
                rect.TakeOver(transform);
                components[0] = transform = rect;
                return rect;
            }
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour b)
            {
                Engine.Awake(b);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Calls the method on each behaviour that has it, the value converted to its parameter type;
        /// an object not active in the hierarchy receives nothing.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            var receivers = activeInHierarchy ? components.OfType<MonoBehaviour>().ToList() : new List<MonoBehaviour>();
            foreach (var b in receivers)
            {
                var method = Engine.Method(b.GetType(), methodName);
                if (method == null)
                {
                    continue;
                }
                var parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? new object[0] : new[] { Convert(value, parameters[0].ParameterType) };
                received = true;
                Engine.Call(b, methodName, args);
            }
            if (!received)
            {
                // Only a console line is written here, where Unity logs this missing receiver as
                // an error.
                Console.WriteLine("SendMessage " + methodName + " has no receiver!");
            }
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            try
            {
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                throw new ArgumentException("'" + value + "' is no " + type.Name);
            }
        }

        public static GameObject Find(string name)
        {
            // The name must match exactly here, while Unity's Find also accepts a path such as
            // "Parent/Child" through the hierarchy.
            return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return FindGameObjectsWithTag(tag).FirstOrDefault();
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws a UnityException for it.
            return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
        }

        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var o in child.gameObject.Hierarchy())
                {
                    yield return o;
                }
            }
        }

        internal static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
            copy.components.Clear();
            foreach (var component in original.components)
            {
                var clone = (Component)component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
                if (clone is MonoBehaviour b)
                {
                    b.awoken = b.started = false;
                }
            }
            copy.transform = (Transform)copy.components[0];
            copy.transform.children = new List<Transform>();
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            foreach (var child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                bool was = on;
                on = value;
                if (!was && value && this is MonoBehaviour b && b.awoken)
                {
                    Engine.Awake(b);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            Engine.StopCoroutine(routine);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        /// <summary>No rotation is inherited from the parent here: an object's rotation is its own.</summary>
        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public Vector3 position
        {
            // Only the parent's position is added here, with no parent rotation or scale, while
            // Unity applies all three to the local position. For example, a parent at (2, 0, 0)
            // scaled by 2 with a child at local (1, 0, 0) gives (3, 0, 0) here and (4, 0, 0) in
            // Unity.
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>Keeps the world position; an object can't be its own parent.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (value == this)
                {
                    return;
                }
                var world = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = world;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        internal void TakeOver(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            children = old.children;
            children.ForEach(child => child.parentTransform = this);
            parentTransform = old.parentTransform;
            if (parentTransform != null)
            {
                parentTransform.children[parentTransform.children.IndexOf(old)] = this;
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        public Vector2 anchoredPosition
        {
            get => localPosition;
            // This is simply the x and y of localPosition, with no anchors or pivot, while Unity
            // measures anchoredPosition from the anchor reference point.
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}
