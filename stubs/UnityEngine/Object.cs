// Stand-in for the Unity engine: the base object, with null-equality after Destroy, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false.
    /// </summary>
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        /// <summary>The object that holds the name: a component shares its GameObject's.</summary>
        internal virtual Object Named => this;

        public string name
        {
            get { return Named.objectName; }
            set { Named.objectName = value; }
        }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b) => a ? b && ReferenceEquals(a, b) : !b;

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (obj && !PlayerLoop.destroyQueue.Contains(obj))
            {
                PlayerLoop.destroyQueue.Add(obj);
            }
        }

        /// <summary>Marks the object destroyed; GameObjects and components also leave the scene.</summary>
        internal virtual void DestroyNow()
        {
            destroyed = true;
        }

        /// <summary>The first live component of type T on an active GameObject.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                T c = go.activeInHierarchy ? go.GetComponent<T>() : null;
                if (c)
                {
                    return c;
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        /// <summary>
        /// Copies a GameObject (or a component's GameObject) with its children, components and their
        /// serialized field values; references into the copied hierarchy point at the copies.
        /// Other objects are copied field by field.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)original.MemberwiseClone();
                asset.objectName = original.name + "(Clone)";
                return (T)asset;
            }
            var map = new Dictionary<Object, Object>();
            PlayerLoop.suspended++;
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            copy.name = source.name + "(Clone)";
            PlayerLoop.suspended--;
            copy.transform.SetParent(parent, worldPositionStays);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType(), source.activeSelf);
            copy.tag = source.tag;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform))
                {
                    copy.Attach(cc);
                }
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        /// <summary>Copies the fields Unity would serialize.</summary>
        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object value = CopyValue(f.GetValue(from), map);
                if (value != Unserialized)
                {
                    f.SetValue(to, value);
                }
            }
        }

        /// <summary>
        /// Gives a new script the values Unity's serializer would: empty strings, arrays and lists,
        /// and new events and [Serializable] objects, where its fields hold null.
        /// </summary>
        internal static void FillSerializedFields(Component component)
        {
            foreach (FieldInfo f in SerializedFields(component.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(component) != null || f.DeclaringType.Assembly == typeof(Object).Assembly)
                {
                    continue;
                }
                if (t == typeof(string))
                {
                    f.SetValue(component, "");
                }
                else if (t.IsArray)
                {
                    f.SetValue(component, Array.CreateInstance(t.GetElementType(), 0));
                }
                else if ((t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || typeof(Events.UnityEventBase).IsAssignableFrom(t)
                    || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null))
                {
                    f.SetValue(component, Activator.CreateInstance(t));
                }
            }
        }

        /// <summary>All of the engine's own fields, and public or [SerializeField] ones, less [NonSerialized] and readonly.</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && (type.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum)
            {
                return value;
            }
            if (value is Events.UnityEventBase)
            {
                return Activator.CreateInstance(t, true);
            }
            if (value is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    r.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return r;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in list)
                {
                    r.Add(CopyValue(e, map));
                }
                return r;
            }
            if (t.IsValueType || (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly))
            {
                object r = t.IsValueType ? value : Activator.CreateInstance(t, true);
                CopyFields(value, r, t, map);
                return r;
            }
            return t.Assembly == typeof(Object).Assembly ? value : Unserialized;
        }

        /// <summary>Stands for a value Unity does not serialize: the copy keeps its own.</summary>
        private static readonly object Unserialized = new object();
    }
}
