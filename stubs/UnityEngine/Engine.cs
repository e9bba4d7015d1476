// Stand-in for Unity 4's UnityEngine (not the real engine): Engine, the driver API (frame loop, scenes, prefabs) and the lifetime rules behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        // Live GameObjects in creation order (prefab templates included; they are inactive in the hierarchy).
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<PendingDestroy> _pendingDestroys = new List<PendingDestroy>();
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        private static readonly List<string> _sceneOrder = new List<string>();
        private static string _pendingLevel;
        private static GameObject _prefabRoot;

        // While above zero (scene build, Instantiate copying) no Awake/OnEnable/OnDisable runs;
        // activation is brought up to date when it drops back to zero.
        private static int _suspend;

        private struct PendingDestroy
        {
            public Object Target;
            public float DueTime;
        }

        // ------------------------------------------------------------------ driver API

        // An inactive GameObject kept across scene loads; prefab templates live under it and never run.
        public static GameObject PrefabRoot
        {
            get
            {
                if (Object.IsNullOrDestroyed(_prefabRoot))
                {
                    _prefabRoot = new GameObject("Prefabs");
                    _prefabRoot.SetActive(false);
                    _prefabRoot.dontDestroyOnLoad = true;
                }
                return _prefabRoot;
            }
        }

        // Puts go under PrefabRoot (local values kept) and returns it.
        public static GameObject MakePrefab(GameObject go)
        {
            go.transform.SetParent(PrefabRoot.transform, false);
            return go;
        }

        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name))
            {
                _sceneOrder.Add(name);
            }
            _scenes[name] = build;
        }

        // Loads a scene at once: every root object not kept by DontDestroyOnLoad is destroyed, the
        // scene is built (no Awake while building), then Awake/OnEnable run for all its objects,
        // then OnLevelWasLoaded(index) on every live MonoBehaviour. Start comes with the next frame.
        public static void LoadLevelNow(string name)
        {
            Action build;
            if (name == null || !_scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            int index = _sceneOrder.IndexOf(name);

            // Objects kept by DontDestroyOnLoad below a root that goes are moved to the root first.
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.destroyed && go.dontDestroyOnLoad && go.transform._parent != null && !IsKept(go.transform.root.gameObject))
                {
                    go.transform.SetParent(null, true);
                }
            }
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.destroyed && go.transform._parent == null && !IsKept(go))
                {
                    DestroyGameObject(go);
                }
            }

            Application.SetLoadedLevel(name, index);

            _suspend++;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                _suspend--;
            }
            RefreshAllRoots();

            object[] args = new object[] { index };
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.destroyed || !go.activated)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.destroyed)
                    {
                        continue;
                    }
                    MethodInfo m = Messages.For(mb.GetType()).OnLevelWasLoaded;
                    if (m != null)
                    {
                        Call(mb, m, args);
                    }
                }
            }
        }

        // One frame of 1/30 s: time, input, pending Starts, trigger messages, Update, coroutines,
        // then end of frame (due destroys, pending scene load, input down/up cleared).
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();

            RunPendingStarts();
            // Physics steps exactly once per frame here, whatever the frame length; Unity runs
            // physics on its fixed timestep, zero or more times per frame, each time with
            // FixedUpdate, which this class never calls.
            Physics2D.Step();
            RunPendingStarts();
            RunUpdates();
            RunCoroutines();

            RunDueDestroys();
            if (_pendingLevel != null)
            {
                string level = _pendingLevel;
                _pendingLevel = null;
                LoadLevelNow(level);
                RunDueDestroys();
            }
            Input.EndFrame();
        }

        // Steps until that much unscaled time has passed (at least one frame for a positive time).
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / Time.FrameStep - 1e-3);
            for (int i = 0; i < frames; i++)
            {
                // While a download is in flight, frames take real time, as in Unity.
                if (_coroutines.Exists(c => !c.done && c.waitingFor is WWW && !((WWW)c.waitingFor).isDone))
                {
                    System.Threading.Thread.Sleep(33);
                }
                Step();
            }
        }

        // Destroys everything (no messages), clears scenes, prefabs, input, time, physics, the
        // PlayerPrefs cache and the pointer flag, and seeds Random with 0.
        public static void Reset()
        {
            foreach (GameObject go in _objects)
            {
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.destroyed = true;
            }
            _objects.Clear();
            _pendingStart.Clear();
            foreach (Coroutine co in _coroutines)
            {
                co.done = true;
            }
            _coroutines.Clear();
            _pendingDestroys.Clear();
            _scenes.Clear();
            _sceneOrder.Clear();
            _pendingLevel = null;
            _prefabRoot = null;
            _suspend = 0;
            Time.ResetTime();
            Input.ResetInput();
            Physics2D.Reset();
            PlayerPrefs.ClearCache();
            Random.seed = 0;
            Application.SetLoadedLevel(null, -1);
            EventSystems.EventSystem.PointerOverUI = false;
        }

        // ------------------------------------------------------------------ objects and components

        internal static void OnGameObjectCreated(GameObject go)
        {
            _objects.Add(go);
            if (_suspend == 0)
            {
                RefreshActivation(go);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (Object.IsNullOrDestroyed(go))
            {
                Debug.LogError("AddComponent on a destroyed GameObject");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                {
                    ReplaceTransform(go, type);
                    return go.transform;
                }
                if (type == typeof(RectTransform))
                {
                    return go.transform;
                }
                Debug.LogError("Can't add component '" + type.Name + "' to " + go.name + " because such a component is already added to the game object!");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && go.GetComponent(t) == null)
                    {
                        AddComponent(go, t);
                    }
                }
            }
            Component c = CreateComponent(type);
            if (c == null)
            {
                return null;
            }
            c._gameObject = go;
            go.components.Add(c);
            if (_suspend == 0 && go.activated)
            {
                ActivateComponent(c);
            }
            return c;
        }

        private static Component CreateComponent(Type type)
        {
            try
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        private static void ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t._gameObject = go;
            t.localPosition = old.localPosition;
            t.localRotation = old.localRotation;
            t.localScale = old.localScale;
            t._parent = old._parent;
            if (old._parent != null)
            {
                int i = old._parent.children.IndexOf(old);
                old._parent.children[i] = t;
            }
            foreach (Transform child in old.children)
            {
                child._parent = t;
                t.children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
            go.components[go.components.IndexOf(old)] = t;
            go._transform = t;
        }

        // Brings the Awake/OnEnable/OnDisable state of go and its children up to date with the active flags.
        internal static void RefreshActivation(GameObject go)
        {
            if (_suspend > 0 || Object.IsNullOrDestroyed(go))
            {
                return;
            }
            bool now = go.activeInHierarchy;
            bool changed = now != go.activated;
            go.activated = now;
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || go.destroyed)
                {
                    continue;
                }
                if (now)
                {
                    if (go.activated)
                    {
                        ActivateComponent(c);
                    }
                }
                else if (changed)
                {
                    DeactivateComponent(c);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshActivation(child.gameObject);
            }
        }

        private static void RefreshAllRoots()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go.destroyed && go.transform._parent == null)
                {
                    RefreshActivation(go);
                }
            }
        }

        // Awake (once) and OnEnable (when enabled) for a component of an activated object.
        private static void ActivateComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.awoken)
            {
                mb.awoken = true;
                MethodInfo awake = Messages.For(mb.GetType()).Awake;
                if (awake != null)
                {
                    Call(mb, awake, null);
                }
            }
            Behaviour b = c as Behaviour;
            if (b != null && b.enabled && !b.enabledState && !b.destroyed && b.gameObject.activated)
            {
                b.enabledState = true;
                if (mb != null)
                {
                    if (!mb.started)
                    {
                        _pendingStart.Add(mb);
                    }
                    MethodInfo onEnable = Messages.For(mb.GetType()).OnEnable;
                    if (onEnable != null)
                    {
                        Call(mb, onEnable, null);
                    }
                }
            }
        }

        private static void DeactivateComponent(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b == null)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopAllCoroutines(mb);
            }
            if (b.enabledState)
            {
                b.enabledState = false;
                if (mb != null)
                {
                    MethodInfo onDisable = Messages.For(mb.GetType()).OnDisable;
                    if (onDisable != null)
                    {
                        Call(mb, onDisable, null);
                    }
                }
            }
        }

        internal static void OnBehaviourEnabledChanged(Behaviour b)
        {
            if (_suspend > 0 || b.destroyed || b.gameObject == null || !b.gameObject.activated)
            {
                return;
            }
            if (b.enabled)
            {
                ActivateComponent(b);
            }
            else if (b.enabledState)
            {
                b.enabledState = false;
                MonoBehaviour mb = b as MonoBehaviour;
                if (mb != null)
                {
                    MethodInfo onDisable = Messages.For(mb.GetType()).OnDisable;
                    if (onDisable != null)
                    {
                        Call(mb, onDisable, null);
                    }
                }
            }
        }

        internal static IEnumerable<Object> FindLiveObjects(Type type)
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c.destroyed || !type.IsInstanceOfType(c))
                    {
                        continue;
                    }
                    if (c is Collider2D && !((Behaviour)c).enabled)
                    {
                        continue;
                    }
                    yield return c;
                }
            }
        }

        internal static void SendMessage(GameObject go, string methodName, object value, bool hasArg)
        {
            if (Object.IsNullOrDestroyed(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                MethodInfo m = Messages.Find(mb.GetType(), methodName, value, hasArg);
                if (m == null)
                {
                    continue;
                }
                Call(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
        }

        // ------------------------------------------------------------------ destroy

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNullOrDestroyed(obj))
            {
                return;
            }
            _pendingDestroys.Add(new PendingDestroy { Target = obj, DueTime = Time.time + Math.Max(0f, t) });
        }

        private static void RunDueDestroys()
        {
            for (int round = 0; round < 16 && _pendingDestroys.Count > 0; round++)
            {
                float now = Time.time + 1e-4f;
                List<Object> due = new List<Object>();
                _pendingDestroys.RemoveAll(p =>
                {
                    if (p.DueTime <= now)
                    {
                        due.Add(p.Target);
                        return true;
                    }
                    return false;
                });
                if (due.Count == 0)
                {
                    break;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNullOrDestroyed(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            GameObject go = c.gameObject;
            MonoBehaviour mb = c as MonoBehaviour;
            if (go != null && go.activated)
            {
                DeactivateComponent(c);
            }
            if (mb != null)
            {
                StopAllCoroutines(mb);
                if (mb.awoken)
                {
                    MethodInfo onDestroy = Messages.For(mb.GetType()).OnDestroy;
                    if (onDestroy != null)
                    {
                        Call(mb, onDestroy, null);
                    }
                }
            }
            c.destroyed = true;
            if (go != null)
            {
                go.components.Remove(c);
            }
        }

        private static void DestroyGameObject(GameObject root)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSubtree(root, subtree);

            foreach (GameObject go in subtree)
            {
                if (go.activated)
                {
                    go.activated = false;
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed)
                        {
                            DeactivateComponent(c);
                        }
                    }
                }
            }
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed && mb.awoken)
                    {
                        MethodInfo onDestroy = Messages.For(mb.GetType()).OnDestroy;
                        if (onDestroy != null)
                        {
                            Call(mb, onDestroy, null);
                        }
                    }
                }
            }
            HashSet<GameObject> gone = new HashSet<GameObject>(ReferenceComparer.Instance);
            foreach (GameObject go in subtree)
            {
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopAllCoroutines(mb);
                    }
                    c.destroyed = true;
                }
                go.destroyed = true;
                gone.Add(go);
            }
            Transform parent = root.transform._parent;
            if (parent != null)
            {
                parent.children.Remove(root.transform);
            }
            _objects.RemoveAll(go => gone.Contains(go));
        }

        private static void CollectSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectSubtree(child.gameObject, into);
            }
        }

        private static bool IsKept(GameObject root)
        {
            return root.dontDestroyOnLoad || ReferenceEquals(root, _prefabRoot);
        }

        internal static void RequestLoadLevel(string name)
        {
            _pendingLevel = name;
        }

        // ------------------------------------------------------------------ instantiate

        internal static Object InstantiateObject(Object original, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNullOrDestroyed(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            if (go != null)
            {
                return CloneGameObject(go, position, rotation, null);
            }
            Component comp = original as Component;
            if (comp != null)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
                CloneGameObject(comp.gameObject, position, rotation, map);
                return map[comp];
            }
            return Cloner.CloneAsset(original);
        }

        private static GameObject CloneGameObject(GameObject src, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            if (map == null)
            {
                map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            }
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone;
            _suspend++;
            try
            {
                clone = CloneNode(src, null, map, pairs);
                Func<Object, Object> remap = o =>
                {
                    if (Object.IsNullOrDestroyed(o))
                    {
                        return null;
                    }
                    Object r;
                    return map.TryGetValue(o, out r) ? r : o;
                };
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    try
                    {
                        pair.Value.CopyFrom(pair.Key, remap);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                Transform t = clone.transform;
                t.localPosition = position ?? src.transform.position;
                t.localRotation = rotation ?? src.transform.rotation;
                t.localScale = src.transform.localScale;
                clone.name = src.name + "(Clone)";
            }
            finally
            {
                _suspend--;
            }
            RefreshActivation(clone);
            return clone;
        }

        private static GameObject CloneNode(GameObject src, GameObject parentClone, Dictionary<Object, Object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, src.transform.GetType(), src.activeSelf);
            go.layer = src.layer;
            go.tag = src.tag;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            if (parentClone != null)
            {
                go.transform._parent = parentClone.transform;
                parentClone.transform.children.Add(go.transform);
            }
            foreach (Component c in src.components.ToArray())
            {
                if (c.destroyed || c is Transform)
                {
                    continue;
                }
                Component copy = CreateComponent(c.GetType());
                if (copy == null)
                {
                    continue;
                }
                copy._gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.children.ToArray())
            {
                if (!child.destroyed)
                {
                    CloneNode(child.gameObject, go, map, pairs);
                }
            }
            return go;
        }

        // ------------------------------------------------------------------ frame phases

        private static void RunPendingStarts()
        {
            for (int round = 0; round < 8 && _pendingStart.Count > 0; round++)
            {
                MonoBehaviour[] batch = _pendingStart.ToArray();
                _pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started || !mb.enabledState || !mb.gameObject.activated)
                    {
                        continue;
                    }
                    mb.started = true;
                    MethodInfo start = Messages.For(mb.GetType()).Start;
                    if (start != null)
                    {
                        object result = Call(mb, start, null);
                        IEnumerator routine = result as IEnumerator;
                        if (routine != null)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
            }
        }

        private static void RunUpdates()
        {
            List<MonoBehaviour> toUpdate = new List<MonoBehaviour>();
            foreach (GameObject go in _objects)
            {
                if (go.destroyed || !go.activated)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.started && mb.enabledState && Messages.For(mb.GetType()).Update != null)
                    {
                        toUpdate.Add(mb);
                    }
                }
            }
            foreach (MonoBehaviour mb in toUpdate)
            {
                if (mb.destroyed || !mb.enabledState || !mb.gameObject.activated)
                {
                    continue;
                }
                Call(mb, Messages.For(mb.GetType()).Update, null);
            }
        }

        // ------------------------------------------------------------------ coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine called with a null routine");
                return null;
            }
            if (owner.destroyed || owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in _coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        private static void Advance(Coroutine co)
        {
            co.lastRunFrame = Time.frameCount;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            co.waitingFor = y;
            WaitForSeconds wait = y as WaitForSeconds;
            if (wait != null)
            {
                co.resumeAtTime = Time.time + wait.seconds;
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            // A coroutine waiting on this one (yield return StartCoroutine(...)) goes on at once.
            foreach (Coroutine waiter in _coroutines.ToArray())
            {
                if (!waiter.done && ReferenceEquals(waiter.waitingFor, co) && waiter.lastRunFrame < Time.frameCount && CanRun(waiter))
                {
                    Advance(waiter);
                }
            }
        }

        private static bool CanRun(Coroutine co)
        {
            return !co.owner.destroyed && co.owner.gameObject != null && co.owner.gameObject.activeInHierarchy;
        }

        private static void RunCoroutines()
        {
            int frame = Time.frameCount;
            foreach (Coroutine co in _coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (!CanRun(co))
                {
                    co.done = true;
                    continue;
                }
                if (co.lastRunFrame >= frame || !IsReady(co))
                {
                    continue;
                }
                Advance(co);
            }
            _coroutines.RemoveAll(c => c.done);
        }

        private static bool IsReady(Coroutine co)
        {
            object y = co.waitingFor;
            if (y == null)
            {
                return true;
            }
            if (y is WaitForSeconds)
            {
                return Time.time + 1e-4f >= co.resumeAtTime;
            }
            WWW www = y as WWW;
            if (www != null)
            {
                return www.isDone;
            }
            Coroutine inner = y as Coroutine;
            if (inner != null)
            {
                return inner.done;
            }
            // Any other yielded value, WaitForEndOfFrame and WaitForFixedUpdate included, resumes
            // on the next frame here; Unity resumes WaitForEndOfFrame at the end of the same
            // frame, after rendering.
            return true;
        }

        // ------------------------------------------------------------------ messages

        internal static object Call(MonoBehaviour target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object x, Object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(Object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }
    }

    // Unity messages of a script type, found by name (private ones and those declared in a base
    // class included, the most derived one wins), cached per type. Only methods count.
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> _cache = new Dictionary<Type, Messages>();
        private static readonly Dictionary<string, MethodInfo[]> _byName = new Dictionary<string, MethodInfo[]>();

        public MethodInfo Awake;
        public MethodInfo OnEnable;
        public MethodInfo Start;
        public MethodInfo Update;
        public MethodInfo OnDisable;
        public MethodInfo OnDestroy;
        public MethodInfo OnLevelWasLoaded;

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Only these seven messages are looked up, so LateUpdate, FixedUpdate and OnGUI, which
        /// Unity calls on its own, are never called by this class; other names are reached only
        /// through SendMessage and Find.
        /// </summary>
        public static Messages For(Type type)
        {
            Messages m;
            if (!_cache.TryGetValue(type, out m))
            {
                m = new Messages();
                m.Awake = FindMethod(type, "Awake", Type.EmptyTypes);
                m.OnEnable = FindMethod(type, "OnEnable", Type.EmptyTypes);
                m.Start = FindMethod(type, "Start", Type.EmptyTypes);
                m.Update = FindMethod(type, "Update", Type.EmptyTypes);
                m.OnDisable = FindMethod(type, "OnDisable", Type.EmptyTypes);
                m.OnDestroy = FindMethod(type, "OnDestroy", Type.EmptyTypes);
                m.OnLevelWasLoaded = FindMethod(type, "OnLevelWasLoaded", new Type[] { typeof(int) });
                _cache[type] = m;
            }
            return m;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(object);
        }

        public static MethodInfo FindMethod(Type type, string name, Type[] parameters)
        {
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Flags, null, parameters, null);
                if (m != null && !m.IsGenericMethodDefinition)
                {
                    return m;
                }
            }
            return null;
        }

        // For SendMessage: the most derived method of that name taking the value (or nothing).
        public static MethodInfo Find(Type type, string name, object value, bool hasArg)
        {
            string key = type.AssemblyQualifiedName + "|" + name;
            MethodInfo[] candidates;
            if (!_byName.TryGetValue(key, out candidates))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                }
                candidates = list.ToArray();
                _byName[key] = candidates;
            }
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    return m;
                }
                if (!hasArg)
                {
                    continue;
                }
                Type pt = ps[0].ParameterType;
                if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
                {
                    return m;
                }
            }
            return null;
        }
    }
}
