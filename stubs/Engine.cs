// Stand-in for Unity's player loop and its static services (Time, SceneManager, Application,
// PlayerPrefs, Debug, coroutines). Engine is the host's handle: it registers scene builders,
// loads a scene and runs one frame. One static world, as in a running player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        private sealed class Routine
        {
            public MonoBehaviour m_owner;
            public IEnumerator m_steps;
            public long m_resumeAt;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> s_colliders = new List<Collider>();
        internal static readonly List<Camera> s_cameras = new List<Camera>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly List<Routine> s_routines = new List<Routine>();
        private static readonly List<Object> s_toDestroy = new List<Object>();
        private static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        private static string s_sceneToLoad;
        private static bool s_building;
        internal static long s_micros;

        /// <summary>The colliders that take part in physics now: alive and on active objects.</summary>
        internal static IEnumerable<Collider> LiveColliders => s_colliders.Where(c => !c.m_destroyed && c.gameObject.activeInHierarchy);

        /// <summary>True once Application.Quit() was called.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>The live objects of the current scene, in creation order.</summary>
        public static IEnumerable<GameObject> Objects => s_objects.Where(o => !o.m_destroyed);

        public static void RegisterScene(string name, Action builder) => s_scenes[name] = builder;

        /// <summary>
        /// Destroys the current scene and runs the named builder. As when a scene file loads,
        /// Awake waits until the builder has set every field, and every Awake runs before any Start.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out Action builder))
            {
                Debug.Log($"Scene '{name}' couldn't be loaded: it is not one of the registered scenes");
                return;
            }
            foreach (GameObject o in s_objects.ToList())
            {
                DestroyNow(o);
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_colliders.Clear();
            s_cameras.Clear();
            s_routines.Clear();
            s_toDestroy.Clear();
            s_touching.Clear();
            s_building = true;
            try
            {
                builder();
            }
            finally
            {
                s_building = false;
            }
            foreach (GameObject o in s_objects.ToList())
            {
                Activated(o);
            }
            StartNew();
        }

        /// <summary>
        /// One frame: Start for new scripts, trigger contacts, Update, coroutines, then the
        /// destroys and the scene load asked for during the frame.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            s_micros += (long)Math.Round(deltaTime * 1e6);
            Time.frameCount++;
            StartNew();
            CheckTriggers();
            int count = s_behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour behaviour = s_behaviours[i];
                if (behaviour.m_started && Runs(behaviour))
                {
                    Call(behaviour, "Update");
                }
            }
            foreach (Routine routine in s_routines.ToList())
            {
                bool alive = routine.m_owner != null && routine.m_owner.gameObject.activeInHierarchy;
                if (!alive || (s_micros >= routine.m_resumeAt && !Step(routine)))
                {
                    s_routines.Remove(routine);
                }
            }
            while (s_toDestroy.Count > 0)
            {
                Object target = s_toDestroy[0];
                s_toDestroy.RemoveAt(0);
                DestroyNow(target);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
            s_objects.RemoveAll(o => o.m_destroyed);
            if (s_sceneToLoad != null)
            {
                string name = s_sceneToLoad;
                s_sceneToLoad = null;
                LoadScene(name);
            }
        }

        internal static void RequestLoad(string name) => s_sceneToLoad = name;
        internal static void Quit() => QuitRequested = true;

        private static bool Runs(MonoBehaviour behaviour)
        {
            return !behaviour.m_destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        private static void StartNew()
        {
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                MonoBehaviour behaviour = s_behaviours[i];
                if (!behaviour.m_started && behaviour.m_awoken && Runs(behaviour))
                {
                    behaviour.m_started = true;
                    Call(behaviour, "Start");
                }
            }
        }

        internal static void Added(Component component)
        {
            switch (component)
            {
                case Camera camera:
                    s_cameras.Add(camera);
                    break;
                case MonoBehaviour behaviour:
                    s_behaviours.Add(behaviour);
                    if (!s_building && component.gameObject.activeInHierarchy)
                    {
                        Awake(behaviour);
                    }
                    break;
                case Collider collider:
                    s_colliders.Add(collider);
                    break;
            }
        }

        /// <summary>
        /// Wakes the scripts of an object that has become active, and of its active children.
        /// </summary>
        internal static void Activated(GameObject gameObject)
        {
            if (s_building || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in gameObject.m_components.OfType<MonoBehaviour>().ToList())
            {
                Awake(behaviour);
            }
            foreach (Transform child in gameObject.transform.m_children.ToList())
            {
                Activated(child.gameObject);
            }
        }

        /// <summary>
        /// Sends only Awake. OnEnable is never sent in this stub, unlike Unity, which calls
        /// OnEnable right after Awake and OnDisable on deactivation.
        /// </summary>
        private static void Awake(MonoBehaviour behaviour)
        {
            if (!behaviour.m_awoken)
            {
                behaviour.m_awoken = true;
                Call(behaviour, "Awake");
            }
        }

        /// <summary>
        /// Calls a message method such as Update by name, public or private, as Unity does.
        /// Like Unity, an exception in a script is logged and the frame goes on.
        /// </summary>
        private static void Call(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            Type type = behaviour.GetType();
            if (!s_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == arguments.Length);
                }
                s_methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.Log(exception.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { m_owner = owner, m_steps = steps };
            if (Step(routine))
            {
                s_routines.Add(routine);
            }
            return new Coroutine();
        }

        /// <summary>
        /// Runs a coroutine to its next yield; false when it has ended.
        /// </summary>
        private static bool Step(Routine routine)
        {
            if (!routine.m_steps.MoveNext())
            {
                return false;
            }
            float wait = routine.m_steps.Current is WaitForSeconds seconds ? seconds.m_seconds : 0;
            routine.m_resumeAt = s_micros + Math.Max(1, (long)Math.Round(wait * 1e6));
            return true;
        }

        /// <summary>
        /// Sends OnTriggerEnter to both objects when a collider starts to overlap a trigger.
        /// </summary>
        private static void CheckTriggers()
        {
            List<Collider> live = LiveColliders.ToList();
            HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
            // Every live collider is tested against every trigger, with no Rigidbody needed,
            // unlike Unity, which sends trigger messages only when one of the pair has a
            // Rigidbody. Only OnTriggerEnter is sent here; there is no OnTriggerStay or
            // OnTriggerExit, unlike Unity.
            foreach (Collider trigger in live.Where(c => c.isTrigger))
            {
                foreach (Collider other in live)
                {
                    if (other == trigger || !trigger.Overlaps(other))
                    {
                        continue;
                    }
                    (Collider, Collider) pair = trigger.m_id < other.m_id ? (trigger, other) : (other, trigger);
                    if (touching.Add(pair) && !s_touching.Contains(pair))
                    {
                        Send(trigger.gameObject, other);
                        Send(other.gameObject, trigger);
                    }
                }
            }
            s_touching = touching;
        }

        private static void Send(GameObject gameObject, Collider other)
        {
            foreach (MonoBehaviour behaviour in gameObject.m_components.OfType<MonoBehaviour>().ToList())
            {
                if (behaviour.m_awoken && !behaviour.m_destroyed)
                {
                    Call(behaviour, "OnTriggerEnter", other);
                }
            }
        }

        internal static void Destroy(Object target)
        {
            if (target is not null && !target.m_destroyed)
            {
                s_toDestroy.Add(target);
            }
        }

        private static void DestroyNow(Object target)
        {
            if (target.m_destroyed)
            {
                return;
            }
            // A destroyed component is only marked and detached; no OnDestroy is sent for it in
            // this stub, unlike Unity, which calls OnDestroy on a MonoBehaviour destroyed by
            // itself.
            if (target is Component component)
            {
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)target;
            foreach (Transform child in gameObject.transform.m_children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            foreach (Component part in gameObject.m_components)
            {
                if (part is MonoBehaviour behaviour && behaviour.m_awoken)
                {
                    Call(behaviour, "OnDestroy");
                }
                part.m_destroyed = true;
            }
            gameObject.m_destroyed = true;
            gameObject.transform.SetParent(null);
        }

        internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, clone =>
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            });
        }

        internal static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        /// <summary>
        /// Copies the whole hierarchy with the field values of its components; references to
        /// objects inside the copied hierarchy point at the copies. The clone wakes at once.
        /// </summary>
        private static T Instantiate<T>(T original, Action<GameObject> place) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            bool building = s_building;
            s_building = true;
            GameObject clone = Copy(source, copies);
            s_building = building;
            clone.name = source.name + "(Clone)";
            place?.Invoke(clone);
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (pair.Value is Component part && pair.Value is not Transform)
                {
                    CopyFields(pair.Key, part, copies);
                }
            }
            Activated(clone);
            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.SetActive(source.activeSelf);
            if (source.transform is RectTransform rect)
            {
                copy.ReplaceTransform(new RectTransform { sizeDelta = rect.sizeDelta });
            }
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.rotation = source.transform.rotation;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            foreach (Component part in source.m_components.Where(c => c is not Transform && !c.m_destroyed))
            {
                Component copied = (Component)Activator.CreateInstance(part.GetType());
                copy.Attach(copied);
                Added(copied);
                copies[part] = copied;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = Copy(child.gameObject, copies);
                childCopy.transform.m_parent = copy.transform;
                copy.transform.m_children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Object source, Component target, Dictionary<Object, Object> copies)
        {
            if (source is Behaviour behaviour)
            {
                ((Behaviour)target).enabled = behaviour.enabled;
            }
            Type type = source.GetType();
            if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                List<FieldInfo> found = new List<FieldInfo>();
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                {
                    found.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                }
                fields = s_fields[type] = found.Where(f => !f.IsInitOnly).ToArray();
            }
            // Every field that is not readonly is copied, including private fields with no
            // SerializeField, and lists or other plain objects are shared with the original.
            // Unity's Instantiate, in contrast, copies only serialized fields and gives the clone
            // its own copies of serialized lists.
            foreach (FieldInfo field in fields)
            {
                object value = field.GetValue(source);
                field.SetValue(target, value is Object o && copies.TryGetValue(o, out Object copy) ? copy : value);
            }
        }
    }

    public sealed class Coroutine
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time => Engine.s_micros / 1e6f;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static void Quit() => Engine.Quit();
    }

    /// <summary>
    /// Kept in memory for the run.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, float> s_floats = new Dictionary<string, float>();

        public static float GetFloat(string key) => s_floats.TryGetValue(key, out float value) ? value : 0f;
        public static void SetFloat(string key, float value) => s_floats[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        /// <summary>Draws nothing: there is no scene view.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
