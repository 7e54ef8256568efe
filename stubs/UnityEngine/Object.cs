// Stand-in for the Unity 4 engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): only what the game's scripts call, behaving as Unity does.
// Scripts are called by message name (Awake, Start, Update...) from UnityHost's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string m_name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Unity's equality: a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// Clones a GameObject with its children and components; for a component, clones its
        /// GameObject and returns the clone's component of the same place.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original is GameObject)
            {
                return Cloner.Clone((GameObject)original);
            }
            if (original is Component)
            {
                Component c = (Component)original;
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                Cloner.Clone(c.gameObject, map);
                return map[c];
            }
            if (original is Material)
            {
                return new Material((Material)original);
            }
            // Any other kind of object throws here, while Unity can instantiate any Object, a
            // ScriptableObject for example.
            throw new ArgumentException("Instantiate: unsupported object " + original);
        }

        /// <summary>
        /// Destroys the object at the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            UnityHost.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DestroyImmediate(Object obj)
        {
            UnityHost.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
            if (go != null)
            {
                go.transform.root.gameObject.persistent = true;
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform m_transform;
        private bool m_active = true;
        internal bool persistent;
        internal bool prefab;

        /// <summary>
        /// Any string is accepted here, while Unity's tag setter throws for a tag that is not
        /// defined in the Tag Manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.Attach(this);
            components.Add(m_transform);
            UnityHost.Register(this);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_active || destroyed)
                {
                    return false;
                }
                Transform p = m_transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// True for a prefab (an asset the host made), which gets no messages and is only cloned.
        /// </summary>
        internal bool IsPrefab
        {
            get { return prefab || (m_transform.parent != null && m_transform.parent.gameObject.IsPrefab); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_active = value;
            if (wasActive && !activeInHierarchy)
            {
                UnityHost.Deactivated(this);
            }
            else if (!wasActive && activeInHierarchy)
            {
                UnityHost.Activated(this);
            }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public AudioSource audio
        {
            get { return GetComponent<AudioSource>(); }
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return c as T;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Components of this object and its active descendants (inactive ones are skipped, as in Unity).
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : class
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, List<T> list) where T : class
        {
            if (!go.activeInHierarchy && !go.IsPrefab)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T && !c.destroyed)
                {
                    list.Add(c as T);
                }
            }
            foreach (Transform child in go.transform)
            {
                CollectInChildren(child.gameObject, list);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            UnityHost.ComponentAdded(c);
            return c;
        }

        public static GameObject FindWithTag(string tag)
        {
            // An undefined tag simply finds nothing here and gives null, while Unity throws an
            // exception for it.
            foreach (GameObject go in UnityHost.SceneObjects())
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject Find(string name)
        {
            // Only whole-name matches are found here; Unity's Find also takes a hierarchy path
            // such as "Parent/Child".
            foreach (GameObject go in UnityHost.SceneObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null);
        }

        /// <summary>
        /// Calls the method of that name on every script of this object, with the value converted
        /// to the method's parameter type. A method returning IEnumerator runs as a coroutine.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed)
                {
                    UnityHost.Invoke(mb, methodName, value, true);
                }
            }
        }
    }

    public class Component : Object
    {
        private GameObject m_gameObject;

        internal void Attach(GameObject go)
        {
            m_gameObject = go;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public Renderer renderer
        {
            get { return m_gameObject.renderer; }
        }

        public Collider collider
        {
            get { return m_gameObject.collider; }
        }

        public Animation animation
        {
            get { return m_gameObject.animation; }
        }

        public AudioSource audio
        {
            get { return m_gameObject.audio; }
        }

        public T GetComponent<T>() where T : class
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>() where T : class
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public void SendMessage(string methodName, object value)
        {
            m_gameObject.SendMessage(methodName, value);
        }

        /// <summary>
        /// Copies this engine component's state into its clone; scripts copy their serialized fields.
        /// </summary>
        internal virtual void CopyTo(Component clone, Func<object, object> copy)
        {
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            // The setter only stores the flag; in Unity, changing enabled also sends OnEnable or
            // OnDisable to a script.
            set { m_enabled = value; }
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            ((Behaviour)clone).m_enabled = m_enabled;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs the routine to its first yield now, then on in the frame loop. Refused (logged, null)
        /// while the object is inactive, as Unity does.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            UnityHost.AddCoroutine(c);
            c.Resume();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
            coroutines.Clear();
        }
    }

    public class Transform : Component, IEnumerable
    {
        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();
        private Vector3 m_localPosition;
        private Vector3 m_localScale = new Vector3(1f, 1f, 1f);
        private Vector3 m_localEuler;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                Vector3 worldPos = position;
                Vector3 worldScale = lossyScale;
                Vector3 worldEuler = eulerAngles;
                bool wasActive = gameObject.activeInHierarchy;
                if (m_parent != null)
                {
                    m_parent.m_children.Remove(this);
                }
                m_parent = value;
                if (m_parent != null)
                {
                    m_parent.m_children.Add(this);
                }
                position = worldPos;
                Vector3 ps = m_parent != null ? m_parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_localScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
                eulerAngles = worldEuler;
                bool isActive = gameObject.activeInHierarchy;
                if (wasActive && !isActive)
                {
                    UnityHost.Deactivated(gameObject);
                }
                else if (!wasActive && isActive)
                {
                    UnityHost.Activated(gameObject);
                }
            }
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        /// <summary>
        /// World position: the parent's position plus the local position scaled by the parent's
        /// world scale (parent rotation is not applied).
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (m_parent == null)
                {
                    return m_localPosition;
                }
                return m_parent.position + Vector3.Scale(m_parent.lossyScale, m_localPosition);
            }
            set
            {
                if (m_parent == null)
                {
                    m_localPosition = value;
                    return;
                }
                Vector3 d = value - m_parent.position;
                Vector3 s = m_parent.lossyScale;
                m_localPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localEuler; }
            set { m_localEuler = Quaternion.NormalizeEuler(value); }
        }

        public Vector3 eulerAngles
        {
            // World angles here are the parent's and the local angles added axis by axis, while
            // Unity composes the two rotations as quaternions, so the results differ once the
            // parent is turned about more than one axis.
            get { return m_parent == null ? m_localEuler : Quaternion.NormalizeEuler(m_parent.eulerAngles + m_localEuler); }
            set { m_localEuler = Quaternion.NormalizeEuler(m_parent == null ? value : value - m_parent.eulerAngles); }
        }

        public Quaternion localRotation
        {
            get { return Quaternion.Euler(m_localEuler); }
            set { localEulerAngles = value.eulerAngles; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        /// <summary>
        /// Turns the object so that its forward (+z) axis points at the world position.
        /// </summary>
        public void LookAt(Vector3 worldPosition)
        {
            Vector3 d = worldPosition - position;
            float flat = Mathf.Sqrt(d.x * d.x + d.z * d.z);
            float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
            float pitch = -Mathf.Atan2(d.y, flat) * Mathf.Rad2Deg;
            eulerAngles = new Vector3(pitch, yaw, 0f);
        }

        internal override void CopyTo(Component clone, Func<object, object> copy)
        {
            Transform t = (Transform)clone;
            t.m_localPosition = m_localPosition;
            t.m_localScale = m_localScale;
            t.m_localEuler = m_localEuler;
        }

        internal void SetParentRaw(Transform p)
        {
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
            }
        }

        internal void DetachRaw()
        {
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
                m_parent = null;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;

        /// <summary>
        /// Only one required type is taken here; Unity's RequireComponent also has constructors for
        /// two and three types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    /// <summary>
    /// Clones a GameObject hierarchy the way Instantiate does: every object and component is copied,
    /// scripts by their serialized (public) fields, and references inside the hierarchy point at the
    /// clone's own objects.
    /// </summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject original)
        {
            return Clone(original, new Dictionary<Object, Object>());
        }

        public static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
        {
            List<GameObject> created = new List<GameObject>();
            bool building = UnityHost.BeginClone();
            GameObject root = CloneObjects(original, null, map, created);
            root.name = original.name + "(Clone)";
            Func<object, object> copy = null;
            copy = delegate(object v) { return CopyValue(v, map, copy); };
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component src = pair.Key as Component;
                if (src != null)
                {
                    if (src is MonoBehaviour)
                    {
                        CopyFields(src, (Component)pair.Value, copy);
                    }
                    src.CopyTo((Component)pair.Value, copy);
                }
            }
            UnityHost.EndClone(building, created);
            return root;
        }

        private static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject go = new GameObject(src.name);
            created.Add(go);
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf)
            {
                go.SetActive(false);
            }
            go.transform.SetParentRaw(parent);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform)
            {
                CloneObjects(child.gameObject, go.transform, map, created);
            }
            return go;
        }

        private static void CopyFields(Component src, Component dst, Func<object, object> copy)
        {
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Public fields marked NonSerialized are copied here too, though Unity skips
                    // them, and IsSerializable turns away custom classes marked Serializable,
                    // which Unity copies, so such fields keep the values the clone's constructor
                    // gave them.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!serialized || f.IsInitOnly || !IsSerializable(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(dst, copy(f.GetValue(src)));
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            return t.IsValueType && t.Namespace == "UnityEngine";
        }

        internal static object CopyValue(object v, Dictionary<Object, Object> map, Func<object, object> copy)
        {
            if (v == null)
            {
                return null;
            }
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    na.SetValue(copy(a.GetValue(i)), i);
                }
                return na;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    list.Add(copy(item));
                }
                return list;
            }
            return v;
        }
    }

    /// <summary>
    /// Marks a non-public field that Instantiate copies like a public one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
