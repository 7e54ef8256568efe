// The host's part of the engine stand-in: not Unity API. A host program (example/, tests) uses it to
// do what the Unity player does: register scene builders (what Application.LoadLevel builds), load a
// scene, advance frames of a fixed time step, press/move/release the pointer at a screen point, press
// a key, and call UnitySendMessage as the Java side does. It also runs the frame loop that sends the
// scripts their messages in Unity's order, and keeps a log of what played.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class UnityHost
    {
        public const int ScreenWidth = 1280;
        public const int ScreenHeight = 720;

        /// <summary>
        /// Seconds of one frame before timeScale.
        /// </summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>
        /// What played or ran (sounds, animations, URLs, Java calls, logs), newest last.
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>
        /// Exceptions that scripts threw (Unity logs them and goes on).
        /// </summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Answers a call into Java: (class or object, method, arguments) to the result. stubs/Native sets it.
        /// </summary>
        public static Func<string, string, object[], object> Java;

        public static bool QuitRequested;

        internal static int frameCount;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<string> sceneOrder = new List<string>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        private static readonly HashSet<long> overlaps = new HashSet<long>();
        private static readonly Dictionary<Collider, int> colliderIds = new Dictionary<Collider, int>();
        private static int building;
        private static string pendingLevel;
        private static bool pointerPressed;
        private static bool pendingPress;
        private static bool pendingRelease;
        private static KeyCode pendingKey;
        private static GameObject mouseTarget;

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name))
            {
                sceneOrder.Add(name);
            }
            scenes[name] = build;
        }

        /// <summary>
        /// Loads a scene now, as pressing Play on it does (no OnLevelWasLoaded).
        /// </summary>
        public static void LoadScene(string name)
        {
            Load(name, false);
        }

        /// <summary>
        /// Creates an empty prefab: it and the children put under it are assets, only cloned by
        /// Instantiate, never sent messages, never found in the scene.
        /// </summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.prefab = true;
            return go;
        }

        /// <summary>
        /// Runs frames of FrameTime each.
        /// </summary>
        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Runs frames for that many seconds of unscaled time.
        /// </summary>
        public static void Seconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameTime - 1e-4));
        }

        public static void PointerDown(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            pendingPress = true;
        }

        public static void PointerMove(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
        }

        public static void PointerUp()
        {
            pendingRelease = true;
        }

        public static void KeyDown(KeyCode key)
        {
            pendingKey = key;
        }

        /// <summary>
        /// What the Java side's UnityPlayer.UnitySendMessage does: on the next frame, calls the method
        /// of that name on the active object of that name with the one string.
        /// </summary>
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            lock (nextFrame)
            {
                nextFrame.Add(delegate
                {
                    GameObject go = GameObject.Find(objectName);
                    if (go == null)
                    {
                        Record("UnitySendMessage: no object " + objectName);
                        return;
                    }
                    go.SendMessage(methodName, message);
                });
            }
        }

        /// <summary>
        /// Destroys every object, coroutine and pending call, and starts time again: a fresh player.
        /// PlayerPrefs are read again from their file.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            awakeQueue.Clear();
            nextFrame.Clear();
            overlaps.Clear();
            colliderIds.Clear();
            Log.Clear();
            Errors.Clear();
            building = 0;
            pendingLevel = null;
            pointerPressed = pendingPress = pendingRelease = false;
            pendingKey = KeyCode.None;
            mouseTarget = null;
            QuitRequested = false;
            frameCount = 0;
            Time.now = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Application.loadedLevelName = null;
            PlayerPrefs.Reload();
        }

        internal static void Record(string line)
        {
            lock (Log)
            {
                Log.Add(line);
                if (Log.Count > 500)
                {
                    Log.RemoveRange(0, 100);
                }
            }
        }

        internal static void Error(string message)
        {
            lock (Errors)
            {
                Errors.Add(message);
            }
            Console.Error.WriteLine("[unity] " + message);
        }

        internal static void Exception(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            Error(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ----- objects -----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed && !go.IsPrefab)
                {
                    yield return go;
                }
            }
        }

        internal static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go.components)
                {
                    Collider col = c as Collider;
                    if (col != null && col.Live)
                    {
                        list.Add(col);
                    }
                }
            }
            return list;
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (building > 0)
            {
                awakeQueue.Add(mb);
            }
            else if (mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab)
            {
                Awake(mb);
            }
        }

        internal static bool BeginClone()
        {
            building++;
            return true;
        }

        /// <summary>
        /// Instantiate's end: the clone's scripts wake now (or with the scene when one is being built).
        /// </summary>
        internal static void EndClone(bool begun, List<GameObject> created)
        {
            building--;
            foreach (GameObject go in created)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null)
                    {
                        continue;
                    }
                    if (building > 0)
                    {
                        awakeQueue.Add(mb);
                    }
                    else if (!mb.destroyed && go.activeInHierarchy && !go.IsPrefab)
                    {
                        Awake(mb);
                    }
                }
            }
        }

        private static void FlushAwakes()
        {
            while (awakeQueue.Count > 0)
            {
                MonoBehaviour mb = awakeQueue[0];
                awakeQueue.RemoveAt(0);
                if (!mb.destroyed && mb.gameObject.activeInHierarchy && !mb.gameObject.IsPrefab)
                {
                    Awake(mb);
                }
            }
        }

        private static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken)
            {
                return;
            }
            mb.awoken = true;
            Invoke(mb, "Awake", null, false);
        }

        internal static void Activated(GameObject go)
        {
            if (building > 0 || go.IsPrefab)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
            {
                Awake(mb);
            }
        }

        internal static void Deactivated(GameObject go)
        {
            StopCoroutines(go);
        }

        private static void StopCoroutines(GameObject go)
        {
            foreach (Component c in go.components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform)
            {
                StopCoroutines(child.gameObject);
            }
        }

        internal static void AddCoroutine(Coroutine c)
        {
            coroutines.Add(c);
        }

        internal static void ScheduleDestroy(Object obj, double when)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, when));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                StopCoroutines(go);
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.transform.DetachRaw();
                objects.Remove(go);
                if (mouseTarget == go)
                {
                    mouseTarget = null;
                }
            }
            else if (obj is Component)
            {
                Component c = (Component)obj;
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StopAllCoroutines();
                }
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        // ----- scenes -----

        internal static void RequestLoad(string name)
        {
            pendingLevel = name;
        }

        private static void Load(string name, bool sendLoaded)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Error("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.persistent && !go.prefab)
                {
                    DestroyNow(go);
                }
            }
            overlaps.Clear();
            Application.loadedLevelName = name;
            Application.loadedLevel = sceneOrder.IndexOf(name);
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            FlushAwakes();
            if (sendLoaded)
            {
                Broadcast("OnLevelWasLoaded", Application.loadedLevel, false);
            }
        }

        // ----- the frame -----

        private static void Frame()
        {
            frameCount++;
            // Every frame lasts exactly FrameTime before scaling, unlike the Unity player, whose
            // deltaTime is the measured time of the previous frame.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.now += Time.deltaTime;

            Action[] calls;
            lock (nextFrame)
            {
                calls = nextFrame.ToArray();
                nextFrame.Clear();
            }
            foreach (Action call in calls)
            {
                call();
            }

            RunStarts();
            HandleInput();
            // FixedUpdate and trigger checks run once per frame here. Unity runs them on their own
            // fixed interval, so a frame can have none or several.
            if (Time.timeScale > 0f)
            {
                Broadcast("FixedUpdate", null, true);
                Triggers();
            }
            Broadcast("Update", null, true);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready)
                {
                    c.Resume();
                }
            }
            coroutines.RemoveAll(delegate(Coroutine c) { return c.done; });

            for (int i = 0; i < destroyQueue.Count; i++)
            {
                if (destroyQueue[i].Value <= Time.now + 1e-6)
                {
                    Object obj = destroyQueue[i].Key;
                    destroyQueue.RemoveAt(i--);
                    DestroyNow(obj);
                }
            }

            Input.buttonDown = false;
            Input.keyDown = KeyCode.None;

            if (pendingLevel != null)
            {
                string name = pendingLevel;
                pendingLevel = null;
                Load(name, true);
            }
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.awoken && !mb.started && mb.enabled)
                    {
                        mb.started = true;
                        any = true;
                        Invoke(mb, "Start", null, false);
                    }
                }
            }
        }

        private static void HandleInput()
        {
            if (pendingKey != KeyCode.None)
            {
                Input.keyDown = pendingKey;
                pendingKey = KeyCode.None;
            }
            if (pendingPress)
            {
                pendingPress = false;
                pointerPressed = true;
                Input.buttonDown = true;
                Camera cam = Camera.main;
                RaycastHit hit;
                mouseTarget = null;
                // Only OnMouseDown and OnMouseUp are sent. Unity also sends OnMouseEnter,
                // OnMouseExit, OnMouseOver, OnMouseDrag and OnMouseUpAsButton.
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, float.PositiveInfinity))
                {
                    mouseTarget = hit.collider.gameObject;
                    SendToScripts(mouseTarget, "OnMouseDown", null, false);
                }
            }
            if (pendingRelease && pointerPressed)
            {
                pendingRelease = false;
                pointerPressed = false;
                if (mouseTarget != null)
                {
                    GameObject target = mouseTarget;
                    mouseTarget = null;
                    SendToScripts(target, "OnMouseUp", null, false);
                }
            }
        }

        private static long PairKey(Collider a, Collider b)
        {
            int ia = ColliderId(a);
            int ib = ColliderId(b);
            return ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
        }

        private static int ColliderId(Collider c)
        {
            int id;
            if (!colliderIds.TryGetValue(c, out id))
            {
                id = colliderIds.Count + 1;
                colliderIds[c] = id;
            }
            return id;
        }

        /// <summary>
        /// OnTriggerEnter/OnTriggerExit for every pair with a trigger whose boxes start or stop
        /// overlapping (both objects are told, each given the other's collider).
        /// </summary>
        private static void Triggers()
        {
            List<Collider> live = Colliders();
            HashSet<long> now = new HashSet<long>();
            List<Collider[]> entered = new List<Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    // A pair fires as soon as one collider is a trigger and the two overlap. Unity
                    // also needs a Rigidbody on at least one of the two objects.
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !a.Overlaps(b))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    now.Add(key);
                    if (!overlaps.Contains(key))
                    {
                        entered.Add(new Collider[] { a, b });
                    }
                }
            }
            List<Collider[]> exited = new List<Collider[]>();
            Dictionary<int, Collider> byId = new Dictionary<int, Collider>();
            foreach (KeyValuePair<Collider, int> p in colliderIds)
            {
                byId[p.Value] = p.Key;
            }
            foreach (long key in overlaps)
            {
                if (!now.Contains(key))
                {
                    Collider a = byId[(int)(key >> 32)];
                    Collider b = byId[(int)(key & 0xffffffff)];
                    if (a.Live && b.Live)
                    {
                        exited.Add(new Collider[] { a, b });
                    }
                }
            }
            overlaps.Clear();
            overlaps.UnionWith(now);
            foreach (Collider[] p in exited)
            {
                SendToScripts(p[0].gameObject, "OnTriggerExit", p[1], true);
                SendToScripts(p[1].gameObject, "OnTriggerExit", p[0], true);
            }
            foreach (Collider[] p in entered)
            {
                SendToScripts(p[0].gameObject, "OnTriggerEnter", p[1], true);
                SendToScripts(p[1].gameObject, "OnTriggerEnter", p[0], true);
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        private static void Broadcast(string message, object arg, bool startedOnly)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.destroyed && mb.enabled && mb.awoken && (mb.started || !startedOnly) && mb.gameObject.activeInHierarchy)
                {
                    Invoke(mb, message, arg, arg != null);
                }
            }
        }

        private static void SendToScripts(GameObject go, string message, object arg, bool hasArg)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && mb.enabled)
                {
                    Invoke(mb, message, arg, hasArg);
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo found;
            lock (methods)
            {
                if (methods.TryGetValue(key, out found))
                {
                    return found;
                }
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
            }
            lock (methods)
            {
                methods[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls a script's method by name, as Unity's messages do: the value is converted to the
        /// parameter's type, an IEnumerator result runs as a coroutine, an exception is logged.
        /// </summary>
        internal static void Invoke(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return;
            }
            try
            {
                ParameterInfo[] ps = m.GetParameters();
                object[] args = new object[ps.Length];
                if (ps.Length == 1)
                {
                    args[0] = Convert(arg, ps[0].ParameterType);
                }
                object result = m.Invoke(mb, args);
                if (result is System.Collections.IEnumerator)
                {
                    mb.StartCoroutine((System.Collections.IEnumerator)result);
                }
            }
            catch (Exception e)
            {
                Exception(e);
            }
        }

        private static object Convert(object value, Type type)
        {
            if (value == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
            {
                if (type == typeof(int) && (value is float || value is double))
                {
                    return (int)Math.Round(System.Convert.ToDouble(value));
                }
                return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            return value;
        }
    }
}
