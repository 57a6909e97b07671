// Stand-in for the Unity engine's player loop, driven by a host (the example, or a test). It
// builds the scenes the host registers, calls the scripts' Awake, OnEnable, Start, Update and
// OnDestroy by name as Unity does, runs coroutines, runs what other threads post to the main
// thread's synchronization context (web replies, task continuations scheduled on it) and loads a
// scene at the end of the frame that asked for it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static MainThread mainThread = new MainThread();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static bool building;
        private static int pendingScene = -1;
        private static double clock;
        private static int frame;

        public static int loadedScene { get; private set; } = -1;
        public static bool quitRequested { get; internal set; }

        /// <summary>The scene's objects, in the order they were made, including inactive ones.</summary>
        public static IReadOnlyList<GameObject> sceneObjects => objects;

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>
        /// What a new start of the program leaves: no objects, no keys held, no actions enabled,
        /// and nothing from before run on the main thread (replies to earlier requests are dropped).
        /// </summary>
        public static void Restart()
        {
            objects.ToList().ForEach(Destroy);
            coroutines.Clear();
            held.Clear();
            pressed.Clear();
            InputAction.DisableAll();
            mainThread = new MainThread();
            pendingScene = -1;
            quitRequested = false;
        }

        /// <summary>Takes an object and its children out of the scene, as a prefab asset.</summary>
        public static void MakeAsset(GameObject prefab)
        {
            prefab.asset = true;
            objects.Remove(prefab);
            foreach (Transform child in prefab.transform)
            {
                MakeAsset(child.gameObject);
            }
        }

        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (!isHeld)
            {
                held.Remove(key);
            }
            else if (held.Add(key))
            {
                pressed.Add(key);
            }
        }

        /// <summary>Runs host work (a click, a typed value) as the engine's main thread does.</summary>
        public static void Run(Action action)
        {
            SynchronizationContext previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(mainThread);
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        public static void Step(float deltaTime) => Run(() =>
        {
            frame++;
            clock += deltaTime;
            Time.time = (float)clock;
            Time.deltaTime = deltaTime;
            down = new HashSet<KeyCode>(pressed);
            pressed.Clear();
            InputAction.Fire(down);
            List<Behaviour> behaviours = Live().SelectMany(g => g.components).OfType<Behaviour>().ToList();
            foreach (Behaviour behaviour in behaviours.Where(b => !b.started && Runs(b)))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (Behaviour behaviour in behaviours.Where(b => b.started && Runs(b)))
            {
                Call(behaviour, "Update");
            }
            mainThread.RunQueued();
            foreach (Coroutine routine in coroutines.ToList())
            {
                if (!routine.stopped && routine.frame < frame && clock >= routine.resumeAt)
                {
                    Advance(routine);
                }
            }
            coroutines.RemoveAll(c => c.stopped);
            if (pendingScene >= 0)
            {
                LoadPending();
            }
        });

        internal static TaskScheduler scheduler => TaskScheduler.FromCurrentSynchronizationContext();

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy).ToList();

        internal static void Register(GameObject gameObject) => objects.Add(gameObject);

        internal static AsyncOperation LoadScene(int index)
        {
            pendingScene = index;
            return new AsyncOperation();
        }

        internal static Component Add(GameObject gameObject, Component component)
        {
            component.owner = gameObject;
            gameObject.components.Add(component);
            if (Awake(gameObject) && component is Behaviour behaviour)
            {
                Wake(behaviour);
            }
            return component;
        }

        internal static void SetActive(GameObject gameObject, bool value)
        {
            if (SynchronizationContext.Current != mainThread)
            {
                // Unity throws a UnityException with this message rather than an
                // InvalidOperationException.
                throw new InvalidOperationException("SetActive can only be called from the main thread.");
            }
            bool was = gameObject.activeInHierarchy;
            // Deactivating calls no OnDisable here, unlike Unity, while activating again still
            // calls OnEnable through WakeTree.
            gameObject.active = value;
            if (!was && Awake(gameObject))
            {
                WakeTree(gameObject);
            }
            foreach (Coroutine routine in coroutines.Where(c => !c.owner.gameObject.activeInHierarchy))
            {
                routine.stopped = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Destroy(Object target)
        {
            // Destruction happens at once here, so the object compares equal to null and OnDestroy
            // runs during this call, while Unity delays destruction until after the current Update
            // loop.
            target.destroyed = true;
            if (target is Component component)
            {
                // A destroyed component gets no OnDestroy here and its coroutines keep running,
                // unlike Unity, which calls OnDestroy on a destroyed script and stops its
                // coroutines.
                component.gameObject.components.Remove(component);
                return;
            }
            GameObject gameObject = (GameObject)target;
            foreach (Transform child in gameObject.transform)
            {
                Destroy(child.gameObject);
            }
            foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().Where(b => b.awoken).ToList())
            {
                // Only OnDestroy is called here, while Unity first calls OnDisable on each enabled
                // script of an active object.
                Call(behaviour, "OnDestroy");
            }
            gameObject.components.ForEach(c => c.destroyed = true);
            coroutines.ForEach(c => c.stopped |= c.owner.destroyed);
            objects.Remove(gameObject);
        }

        /// <summary>
        /// Copies an object with its children and components, as Instantiate does: serialized
        /// fields (public or [SerializeField]) are copied, and references into the copied tree
        /// point at the copies.
        /// </summary>
        internal static T Clone<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool wasBuilding = building;
            building = true;
            GameObject copy = CopyTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            object value = field.GetValue(pair.Key);
                            // Only fields are copied, and enabled is an auto-property whose hidden
                            // field is neither public nor marked SerializeField, so a disabled
                            // script's copy comes out enabled, where Unity's Instantiate keeps it
                            // disabled.
                            field.SetValue(pair.Value, value is Object reference && map.TryGetValue(reference, out Object mapped) ? mapped : value);
                        }
                    }
                }
            }
            building = wasBuilding;
            if (Awake(copy))
            {
                WakeTree(copy);
            }
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            copy.transform.parent = parent;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.forward = source.transform.forward;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.components.Where(c => !(c is Transform)))
            {
                map[component] = Add(copy, (Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in source.transform)
            {
                CopyTree(child.gameObject, copy.transform, map);
            }
            return copy;
        }

        private static void LoadPending()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject gameObject in objects.ToList())
            {
                Destroy(gameObject);
            }
            coroutines.Clear();
            building = true;
            try
            {
                scenes[index]();
            }
            finally
            {
                building = false;
            }
            loadedScene = index;
            foreach (GameObject root in objects.Where(g => g.transform.parent == null).ToList())
            {
                if (root.activeInHierarchy)
                {
                    WakeTree(root);
                }
            }
        }

        /// <summary>Whether lifecycle calls are due: a live scene object, active, not mid-build.</summary>
        private static bool Awake(GameObject gameObject) => !building && !gameObject.asset && !gameObject.destroyed && gameObject.activeInHierarchy;

        private static bool Runs(Behaviour behaviour) => behaviour.enabled && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;

        private static void WakeTree(GameObject gameObject)
        {
            foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToList())
            {
                Wake(behaviour);
            }
            foreach (Transform child in gameObject.transform)
            {
                if (child.gameObject.activeSelf)
                {
                    WakeTree(child.gameObject);
                }
            }
        }

        private static void Wake(Behaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled)
            {
                Call(behaviour, "OnEnable");
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            coroutine.stopped |= !more;
            coroutine.frame = frame;
            // A yielded Coroutine or AsyncOperation counts as a one-frame wait here, while Unity
            // waits for the nested coroutine to finish or the load to complete.
            coroutine.resumeAt = clock + (coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
        }

        private static void Call(Behaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Behaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>
        /// The engine's main thread, as its synchronization context: work posted here runs inside
        /// a frame. As in Unity, this is no task scheduler, so a ContinueWith that names none runs
        /// on a pool thread.
        /// </summary>
        private sealed class MainThread : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public void RunQueued()
            {
                for (int count = queue.Count; count > 0 && queue.TryDequeue(out (SendOrPostCallback call, object state) work); count--)
                {
                    work.call(work.state);
                }
            }

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        }
    }
}
