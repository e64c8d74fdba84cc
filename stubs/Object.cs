// Stand-in for Unity's API, not the engine: objects, game objects and components, with the
// deep copy of Instantiate and the end-of-frame Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's RequireComponent also has constructors that take two or three types; this stub takes
    /// only one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    public class Object
    {
        [NonSerialized] private string objectName;
        [NonSerialized] internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        internal virtual bool Alive => !destroyed;

        /// <summary>
        /// A destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || !x.Alive;
            bool yNull = y is null || !y.Alive;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive;

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Clone(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Clone(original, position, rotation, parent);

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                Host.toDestroy.Add(obj);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Host.scene.Where(g => g.activeInHierarchy))
            {
                found.AddRange(go is T t ? new[] { t } : go.components.OfType<T>());
            }
            return found.ToArray();
        }

        private static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            copy.transform.Link(parent);
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            Host.AwakeTree(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.isStatic = source.isStatic;
            copy.activeSelf = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map).transform.Link(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Copies what the engine serializes: every field of its own components, and the public or
        /// [SerializeField] fields of scripts. References into the copied tree point to the copy.
        /// </summary>
        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b)
            {
                ((Behaviour)to).enabledSelf = b.enabledSelf;
            }
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        f.SetValue(to, Remap(f.GetValue(from), map));
                    }
                }
            }
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfValue = true;

        public string tag = "Untagged";
        public bool isStatic;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
            Host.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf
        {
            get => activeSelfValue;
            internal set => activeSelfValue = value;
        }

        public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Deactivating removes the tree's coroutines but sends no OnDisable, unlike Unity, which
        /// calls OnDisable on each enabled script that leaves the active hierarchy.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            var before = Host.Tree(this).Where(g => g.activeInHierarchy).ToList();
            activeSelfValue = value;
            foreach (GameObject go in Host.Tree(this))
            {
                if (before.Contains(go) && !go.activeInHierarchy)
                {
                    Host.routines.RemoveAll(r => r.owner.gameObject == go);
                }
                else if (!before.Contains(go) && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (!c.awoken)
                        {
                            if (Host.inFrame)
                            {
                                Host.Awaken(c);
                            }
                        }
                        else if (c is Behaviour b && b.enabledSelf)
                        {
                            Host.Send(c, "OnEnable");
                        }
                    }
                }
            }
        }

        internal T Attach<T>(T c) where T : Component
        {
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            // The engine's serializer leaves no script string, list or array null.
            for (Type t = type; c is MonoBehaviour && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) == null && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    {
                        f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0)
                            : f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
            }
            if (Host.inFrame && activeInHierarchy)
            {
                Host.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>() =>
            Host.Tree(this).Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Calls the method on every script of this object; the host delivers physics contacts
        /// this way.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToList())
            {
                Host.Send(c, methodName, value);
            }
        }

        /// <summary>
        /// A name containing slashes is compared whole here, unlike Unity's GameObject.Find, which
        /// walks it as a hierarchy path.
        /// </summary>
        public static GameObject Find(string name) =>
            Host.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        /// <summary>
        /// A tag with no object gives null and an unknown tag is not checked, unlike Unity, which
        /// throws for a tag not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Host.scene.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.scene.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        [NonSerialized] internal bool awoken;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public string tag => owner.tag;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        internal override bool Alive => !destroyed && owner != null && !owner.destroyed;

        public T GetComponent<T>() => owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledSelf = true;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                // Turning a behaviour off sends no OnDisable here, unlike Unity, which calls
                // OnDisable when an enabled, active behaviour is disabled.
                if (value != enabledSelf)
                {
                    enabledSelf = value;
                    if (value && awoken && owner.activeInHierarchy)
                    {
                        Host.Send(this, "OnEnable");
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Host.FindMethod(GetType(), methodName, 0);
            var routine = new Coroutine { owner = this, steps = (IEnumerator)method.Invoke(this, null) };
            Host.routines.Add(routine);
            Host.Step(routine);
            return routine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator steps;
        internal float resumeAt;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
