// Stand-in for the Unity engine's player loop. Unity is the host program and is not rebuilt: this class
// runs what the engine runs for the game's scripts (scene loading, the script messages in Unity's order,
// coroutines, invokes, trigger overlaps, Instantiate and Destroy). The public members are for the host
// only (register and load scenes, make prefabs, step frames, quit); the game's scripts never call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        static List<MonoBehaviour> deferred;
        static int assetDepth;
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static float pendingSince;

        /// <summary>How long an asynchronous scene load takes on the device, its progress rising to 0.9 meanwhile.</summary>
        const float AsyncLoadSeconds = 0.5f;

        /// <summary>Host only: the simulated length of one frame in seconds.</summary>
        public static float FrameDuration = 1f / 30f;

        /// <summary>Host only: set once Application.Quit has been called and the quit messages were sent.</summary>
        public static bool HasQuit { get; private set; }

        internal static bool QuitRequested;

        internal static bool BuildingAsset
        {
            get { return assetDepth > 0; }
        }

        /// <summary>Host only: registers the code that builds a scene's objects (what a scene file holds).</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        /// <summary>Host only: builds a prefab. Objects made inside are assets: not in the scene, no messages,
        /// copied into the scene by Instantiate.</summary>
        public static GameObject Prefab(Func<GameObject> build)
        {
            assetDepth++;
            try
            {
                return build();
            }
            finally
            {
                assetDepth--;
            }
        }

        /// <summary>Host only: loads a scene at once, as the player does for the first scene.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!sceneBuilders.TryGetValue(name, out build))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            foreach (GameObject go in roots.ToArray())
            {
                if (!go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Time.levelLoadTime = Time.time;
            deferred = new List<MonoBehaviour>();
            try
            {
                build();
            }
            finally
            {
                List<MonoBehaviour> queued = deferred;
                deferred = null;
                foreach (MonoBehaviour mb in queued)
                {
                    if (!mb.destroyed && !mb.awoken && mb.gameObject.activeInHierarchy)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            pendingScene = name;
            pendingSince = Time.realtimeSinceStartup;
            pendingOperation = new AsyncOperation();
            return pendingOperation;
        }

        /// <summary>Host only: runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameDuration));
            for (int i = 0; i < frames && !HasQuit; i++)
            {
                Step();
            }
        }

        /// <summary>Host only: one frame of the player loop.</summary>
        public static void Step()
        {
            if (HasQuit)
            {
                return;
            }
            Time.BeginFrame(FrameDuration);
            Input.NextFrame();
            if (pendingScene != null && Time.realtimeSinceStartup - pendingSince < AsyncLoadSeconds)
            {
                pendingOperation.progressValue = 0.9f * (Time.realtimeSinceStartup - pendingSince) / AsyncLoadSeconds;
            }
            else if (pendingScene != null)
            {
                string scene = pendingScene;
                AsyncOperation op = pendingOperation;
                pendingScene = null;
                pendingOperation = null;
                LoadScene(scene);
                op.progressValue = 1f;
                op.done = true;
            }
            RunStarts();
            while (Time.timeScale > 0 && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.BeginFixedStep();
                foreach (MonoBehaviour mb in Live())
                {
                    Resolve(mb);
                    if (mb.fixedUpdateCall != null)
                    {
                        Guard(mb.fixedUpdateCall);
                    }
                }
                Physics.Step();
                ResumeCoroutines(c => c.Waiting is WaitForFixedUpdate);
                Time.EndFixedStep();
            }
            foreach (MonoBehaviour mb in Live())
            {
                Resolve(mb);
                if (mb.updateCall != null)
                {
                    Guard(mb.updateCall);
                }
            }
            ResumeCoroutines(IsReadyInUpdate);
            RunInvokes();
            foreach (MonoBehaviour mb in Live())
            {
                Resolve(mb);
                if (mb.lateUpdateCall != null)
                {
                    Guard(mb.lateUpdateCall);
                }
            }
            ResumeCoroutines(c => c.Waiting is WaitForEndOfFrame);
            // Objects passed to Destroy stay alive until here, after the end-of-frame coroutines
            // have run. Unity destroys them after the Update loop and before rendering, so its
            // WaitForEndOfFrame coroutines no longer see them.
            FlushDestroyed();
            if (QuitRequested)
            {
                Quit();
            }
        }

        /// <summary>Host only: what the device does when the application is closed.</summary>
        public static void Quit()
        {
            if (HasQuit)
            {
                return;
            }
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (!mb.destroyed)
                {
                    Call(mb, "OnApplicationQuit", null);
                }
            }
            HasQuit = true;
            foreach (GameObject go in roots.ToArray())
            {
                DestroyNow(go);
            }
            PlayerPrefs.Save();
        }

        /// <summary>Host only: every object of the loaded scenes, in hierarchy order.</summary>
        public static IEnumerable<GameObject> AllSceneObjects(bool includeInactive)
        {
            foreach (GameObject root in roots.ToArray())
            {
                foreach (GameObject go in Walk(root.transform, includeInactive))
                {
                    yield return go;
                }
            }
        }

        static IEnumerable<GameObject> Walk(Transform t, bool includeInactive)
        {
            if (t.gameObject.destroyed || (!includeInactive && !t.gameObject.activeSelfValue))
            {
                yield break;
            }
            yield return t.gameObject;
            foreach (Transform child in t.children.ToArray())
            {
                foreach (GameObject go in Walk(child, includeInactive))
                {
                    yield return go;
                }
            }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        // ---- lifecycle ----

        static IEnumerable<MonoBehaviour> Live()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.started && !mb.destroyed && mb.enabledValue && mb.gameObject.activeInHierarchy)
                {
                    yield return mb;
                }
            }
        }

        static void Resolve(MonoBehaviour mb)
        {
            if (mb.callsResolved)
            {
                return;
            }
            mb.callsResolved = true;
            mb.updateCall = MakeCall(mb, "Update");
            mb.fixedUpdateCall = MakeCall(mb, "FixedUpdate");
            mb.lateUpdateCall = MakeCall(mb, "LateUpdate");
        }

        static Action MakeCall(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
            {
                return null;
            }
            if (m.ReturnType == typeof(void))
            {
                return (Action)Delegate.CreateDelegate(typeof(Action), mb, m);
            }
            return () => Call(mb, name, null);
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (!mb.started && !mb.destroyed && mb.enabledValue && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        any = true;
                        object result = null;
                        Guard(() => result = Invoke(mb, "Start", null));
                        if (result is IEnumerator)
                        {
                            StartCoroutine(mb, (IEnumerator)result, "Start");
                        }
                    }
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || c.gameObject.isAsset)
            {
                return;
            }
            if (deferred != null)
            {
                deferred.Add(mb);
            }
            else if (c.gameObject.activeInHierarchy)
            {
                AwakeAndEnable(mb);
            }
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Call(mb, "Awake", null);
            }
            if (mb.enabledValue && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable", null);
            }
        }

        internal static void ActiveChanged(GameObject go, bool isActive)
        {
            if (go.isAsset)
            {
                return;
            }
            if (deferred != null && isActive)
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
                if (isActive)
                {
                    if (go.activeInHierarchy)
                    {
                        AwakeAndEnable(mb);
                    }
                }
                else if (mb.awoken)
                {
                    if (mb.enabledValue)
                    {
                        Call(mb, "OnDisable", null);
                    }
                    StopCoroutines(mb, x => true);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelfValue && !child.gameObject.destroyed)
                {
                    ActiveChanged(child.gameObject, isActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy)
            {
                if (mb != null && value && !mb.awoken && deferred == null && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy)
                {
                    AwakeAndEnable(mb);
                }
                return;
            }
            Call(mb, value ? "OnEnable" : "OnDisable", null);
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod);
                if (found != null)
                {
                    break;
                }
            }
            methodCache[key] = found;
            return found;
        }

        internal static object Invoke(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>Calls a message by name, as Unity does; an exception is logged and the loop goes on.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            object result = null;
            Guard(() => result = Invoke(mb, name, arg));
            // Any message whose method returns an IEnumerator becomes a coroutine here, Awake and
            // OnEnable included. Unity does not run Awake or OnEnable as coroutines.
            if (result is IEnumerator && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, (IEnumerator)result, name);
            }
            return true;
        }

        static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Owner == (object)owner && match(c))
                {
                    c.Done = true;
                    coroutines.Remove(c);
                }
            }
        }

        static bool IsReadyInUpdate(Coroutine c)
        {
            object w = c.Waiting;
            if (w == null)
            {
                return true;
            }
            if (w is WaitForSeconds)
            {
                return Time.time >= c.ResumeAt;
            }
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame)
            {
                return false;
            }
            if (w is AsyncOperation)
            {
                return ((AsyncOperation)w).isDone;
            }
            if (w is Coroutine)
            {
                return ((Coroutine)w).Done;
            }
            if (w is WWW)
            {
                return ((WWW)w).isDone;
            }
            return true;
        }

        static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.Done && ready(c))
                {
                    Advance(c);
                }
            }
        }

        static void Advance(Coroutine c)
        {
            while (!c.Done)
            {
                if (c.Owner.destroyed)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c.Stack.Peek();
                bool moved = false;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        Finish(c);
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    c.Stack.Push((IEnumerator)current);
                    continue;
                }
                c.Waiting = current;
                if (current is WaitForSeconds)
                {
                    c.ResumeAt = Time.time + ((WaitForSeconds)current).Seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.Done = true;
            coroutines.Remove(c);
        }

        // ---- invokes ----

        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { Owner = mb, Method = method, Due = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            invokes.RemoveAll(i => i.Owner == (object)mb && (method == null || i.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.OrderBy(i => i.Due).ToArray())
            {
                if (!invokes.Contains(entry) || entry.Due > Time.time)
                {
                    continue;
                }
                if (entry.Owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (entry.Repeat > 0)
                {
                    entry.Due += entry.Repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                Call(entry.Owner, entry.Method, null);
            }
        }

        // ---- destruction ----

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (immediate)
            {
                DestroyNow(obj);
            }
            else
            {
                destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time));
            }
        }

        static void FlushDestroyed()
        {
            foreach (KeyValuePair<Object, float> pair in destroyQueue.ToArray())
            {
                if (pair.Value <= Time.time)
                {
                    destroyQueue.Remove(pair);
                    DestroyNow(pair.Key);
                }
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.activeSelfValue = false;
                    ActiveChanged(go, false);
                }
                MarkDestroyed(go);
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                roots.Remove(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    if (mb.enabledValue && mb.gameObject.activeInHierarchy)
                    {
                        Call(mb, "OnDisable", null);
                    }
                    Call(mb, "OnDestroy", null);
                }
                Forget(c);
                c.gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                MarkDestroyed(child.gameObject);
            }
            go.transform.children.RemoveAll(t => t.destroyed); // as in Unity, destroyed children no longer count in childCount
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.awoken)
                {
                    Call(mb, "OnDestroy", null);
                }
                Forget(c);
            }
            go.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                behaviours.Remove(mb);
                StopCoroutines(mb, x => true);
                CancelInvokes(mb, null);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject cloneRoot = CloneTree(sourceRoot.transform, map, parent);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in map.ToArray())
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                    ((Component)pair.Value).OnCloned();
                }
            }
            if (!cloneRoot.isAsset && cloneRoot.activeInHierarchy)
            {
                if (deferred != null)
                {
                    foreach (MonoBehaviour mb in cloneRoot.GetComponentsInChildren<MonoBehaviour>(true))
                    {
                        deferred.Add(mb);
                    }
                }
                else
                {
                    ActiveChanged(cloneRoot, true);
                }
            }
            return (Object)map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<object, object> map, Transform parent)
        {
            GameObject sourceGo = source.gameObject;
            GameObject go = new GameObject(sourceGo.name);
            go.activeSelfValue = sourceGo.activeSelfValue;
            go.tag = sourceGo.tag;
            go.layer = sourceGo.layer;
            map[sourceGo] = go;
            map[source] = go.transform;
            if (parent != null)
            {
                RemoveRoot(go);
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.transform.CopyLocalFrom(source);
            foreach (Component c in sourceGo.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = Create(c.GetType());
                copy.Attach(go);
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.children)
            {
                CloneTree(child, map, go.transform);
            }
            return go;
        }

        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            bool engineType = type.Assembly == typeof(Engine).Assembly && !type.IsSubclassOf(typeof(MonoBehaviour));
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engineType && !IsSerialized(f))
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
            if (source is Behaviour)
            {
                ((Behaviour)target).enabledValue = ((Behaviour)source).enabledValue;
            }
        }

        /// <summary>A script's instance: through its parameterless constructor, or, where it has none, created
        /// as Unity's native side does, running only the engine's own base constructors.</summary>
        internal static Component Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return (Component)Activator.CreateInstance(type, true);
            }
            Component c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            Type baseType = type.BaseType;
            while (baseType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                baseType = baseType.BaseType;
            }
            baseType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
            return c;
        }

        /// <summary>As Unity's serializer does for a new script: serialized fields of a [Serializable] class,
        /// an array or a List are never null.</summary>
        internal static void FillSerializedFields(object target)
        {
            if (!(target is MonoBehaviour))
            {
                return;
            }
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null || typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(string))
                    {
                        continue;
                    }
                    if (f.FieldType.IsArray)
                    {
                        f.SetValue(target, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    }
                    else if (!f.FieldType.IsValueType && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        f.SetValue(target, Activator.CreateInstance(f.FieldType));
                    }
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                // Recurses on the element type, so an array of arrays or a List of Lists counts as
                // serialized here and is copied by Instantiate; Unity does not serialize such
                // nested containers.
                return IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract)
            {
                return false;
            }
            // Any struct counts as serialized here, so Instantiate copies its value to the clone.
            // Unity serializes a custom struct only when it is marked [Serializable], and
            // otherwise leaves it at its default on the clone.
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null array, List or [Serializable] class field stays null on the clone. Unity's
            // serializer never leaves such a field null and gives the clone a new empty instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !value.GetType().IsValueType && value.GetType().GetConstructor(Type.EmptyTypes) != null)
            {
                // A [Serializable] class instance reached twice inside the copied hierarchy maps
                // to one shared copy, and cycles end here. Unity serializes such classes inline by
                // value, so each field gets its own copy and shared references are not kept.
                if (map.TryGetValue(value, out mapped))
                {
                    return mapped;
                }
                object copy = Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), map));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
