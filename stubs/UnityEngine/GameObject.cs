// Stand-in for the Unity engine: GameObject, Component and Behaviour, a working object hierarchy.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>An object in the scene: a list of components, the first of which is its Transform.</summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] private bool active;

        public GameObject() : this("New Game Object", typeof(Transform), true)
        {
        }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            this.active = active;
            Attach((Component)Activator.CreateInstance(transformType, true));
            PlayerLoop.objects.Add(this);
        }

        public string tag { get; set; } = "Untagged";

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active != value)
            {
                active = value;
                transform.Refresh();
            }
        }

        /// <summary>
        /// The first active GameObject with the given name, or at the end of a path such as Parent/Child
        /// (each name the direct parent of the next; a leading '/' asks for a root object).
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] names = name.Split('/');
            return PlayerLoop.objects.Find(go => go.activeInHierarchy && At(go.transform, names, names.Length - 1));
        }

        private static bool At(Transform t, string[] names, int i) =>
            i < 0 || (names[i].Length == 0 && i == 0 ? t == null : t != null && t.gameObject.name == names[i] && At(t.parentT, names, i - 1));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Adds a component and the ones its [RequireComponent] names; a Transform type replaces the
        /// current Transform. Its Awake and OnEnable run at once when the object is active.
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(r.type) == null)
                {
                    AddComponent(r.type);
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            if (c is Transform t)
            {
                t.Replace(transform);
                components[0] = t;
                t.go = this;
            }
            else
            {
                Attach(c);
            }
            transform.Refresh();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            FillSerializedFields(c);
            if (c is MonoBehaviour m)
            {
                PlayerLoop.behaviours.Add(m);
            }
        }

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal T[] GetComponents<T>() => components.FindAll(c => c is T && !c.destroyed).ConvertAll(c => (T)(object)c).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        /// <summary>Components of type T on this object and its descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        /// <summary>The first component of type T on this object or one of its parents.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default;
        }

        /// <summary>Leaves the scene with all children: OnDisable and OnDestroy run for their behaviours.</summary>
        internal override void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyNow();
            }
            foreach (Component c in components.ToArray())
            {
                (c as MonoBehaviour)?.Stop();
                c.destroyed = true;
            }
            transform.parentT?.children.Remove(transform);
            PlayerLoop.objects.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;

        internal override Object Named => go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public T GetComponent<T>() => go.GetComponent<T>();

        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();

        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();

        /// <summary>Calls the named method, with the value when it takes one, on every component of the object.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = PlayerLoop.Message(c.GetType(), methodName);
                m?.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
        }

        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                return;
            }
            (this as MonoBehaviour)?.Stop();
            go.components.Remove(this);
            destroyed = true;
        }
    }

    /// <summary>A component that can be switched on and off.</summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                isEnabled = value;
                (this as MonoBehaviour)?.Refresh();
            }
        }
    }
}
