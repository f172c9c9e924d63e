// The stand-in's own frame loop (not a Unity type): the Player calls Start(scene), Frame() and Run(seconds). It keeps the
// object registry, calls the MonoBehaviour lifecycle, runs coroutines, destroys at the end of a frame, loads scenes by name
// (a root object carrying the MonoBehaviour of that name), clones hierarchies for Instantiate and builds placeholder prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameStep = 1f / 30f;
        public static RuntimePlatform Platform = RuntimePlatform.Android;
        public static SystemLanguage Language = SystemLanguage.English;
        public static bool QuitRequested { get; private set; }
        // Outside work still under way (network replies): each frame first gives it real time, up to MaxWaitMs.
        public static Func<bool> Busy;
        public static int MaxWaitMs = 2000;
        internal static int requestsInFlight;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly List<Tuple<string, bool, AsyncOperation>> _pendingLoads = new List<Tuple<string, bool, AsyncOperation>>();
        static readonly Dictionary<Type, MethodInfo[]> _hooks = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> _serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly string[] HookNames = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy" };
        const int Awake = 0, OnEnable = 1, Start_ = 2, FixedUpdate = 3, Update = 4, LateUpdate = 5, OnDisable = 6, OnDestroy = 7;
        static Dictionary<string, Type> _behaviourTypes;
        static int _assemblyCount;
        static string _resourcesPath, _dataRoot;
        static bool _resourcesSearched;

        public static string ResourcesPath
        {
            get
            {
                if (!_resourcesSearched)
                {
                    _resourcesSearched = true;
                    _resourcesPath = _resourcesPath ?? SearchUpward(Directory.GetCurrentDirectory()) ?? SearchUpward(AppContext.BaseDirectory);
                }
                return _resourcesPath;
            }
            set
            {
                _resourcesPath = value;
                _resourcesSearched = true;
            }
        }

        public static string DataRoot
        {
            get
            {
                if (_dataRoot == null)
                {
                    var root = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
                    AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                    {
                        try
                        {
                            Directory.Delete(root, true);
                        }
                        catch (Exception)
                        {
                        }
                    };
                    _dataRoot = root;
                }
                return _dataRoot;
            }
            set { _dataRoot = value; }
        }

        public static GameObject[] Roots
        {
            get { return objects.Where(o => !o.destroyed && !o.asset && o.transform.parentT == null).ToArray(); }
        }

        public static void Start(string sceneName)
        {
            QuitRequested = false;
            // A fixed seed on every Start makes each run repeat the same random values, unlike
            // Unity, which seeds its generator differently at each launch.
            Random.InitState(12345);
            LoadScene(sceneName, false);
        }

        public static void Run(float seconds)
        {
            var frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4);
            for (var i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            // Before each frame the loop blocks for up to MaxWaitMs of wall-clock time while
            // requests are in flight or Busy reports work; Unity never holds back a frame for
            // outside work.
            while ((Volatile.Read(ref requestsInFlight) > 0 || (Busy != null && Busy())) && waited.ElapsedMilliseconds < MaxWaitMs)
            {
                Thread.Sleep(1);
            }
            Time.frames++;
            // Every frame advances game time by exactly FrameStep times timeScale and real time by
            // FrameStep, whatever the wall clock did, the wait above included; in Unity a frame's
            // time is measured from the clock.
            Time.delta = FrameStep * Time.timeScale;
            Time.now += Time.delta;
            Time.real += FrameStep;
            RunStarts();
            while (Time.fixedNow + Time.fixedDeltaTime <= Time.now + 1e-6)
            {
                Time.fixedNow += Time.fixedDeltaTime;
                Time.fixedSteps++;
                Time.inFixed = true;
                try
                {
                    CallAll(FixedUpdate);
                    Coroutine.Run(Coroutine.Phase.Fixed);
                }
                finally
                {
                    Time.inFixed = false;
                }
            }
            CallAll(Update);
            Coroutine.Run(Coroutine.Phase.Update);
            CallAll(LateUpdate);
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            ProcessDestroys();
            ProcessLoads();
            objects.RemoveAll(o => o.destroyed);
            _behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Quit()
        {
            foreach (var b in _behaviours.ToArray())
            {
                var m = FindMethod(b.GetType(), "OnApplicationQuit");
                if (!b.destroyed && m != null)
                {
                    Call(b, m, null);
                }
            }
            // Quitting only calls OnApplicationQuit and stops the loop in Run; the objects stay
            // alive, whereas Unity, on quitting, also tears down the scene's objects, calling
            // OnDisable and OnDestroy.
            QuitRequested = true;
        }

        internal static string DataFolder(string name)
        {
            var path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        static string SearchUpward(string dir)
        {
            for (var d = dir; !string.IsNullOrEmpty(d); d = Path.GetDirectoryName(d))
            {
                var candidate = Path.Combine(d, "001_Assets", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        // Lifecycle

        static MethodInfo Hook(MonoBehaviour b, int which)
        {
            var type = b.GetType();
            if (!_hooks.TryGetValue(type, out var hooks))
            {
                hooks = _hooks[type] = HookNames.Select(n => FindMethod(type, n)).ToArray();
            }
            return hooks[which];
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        internal static MethodInfo FindMessageMethod(Type type, string name, object value)
        {
            MethodInfo best = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var ps = m.Name == name ? m.GetParameters() : null;
                    if (ps == null || ps.Length > 1 || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        return m;
                    }
                    if (best == null || ps.Length == 0)
                    {
                        best = m;
                    }
                }
            }
            return best;
        }

        internal static object Call(MonoBehaviour b, MethodInfo m, object value)
        {
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    args = new[] { pt.IsInstanceOfType(value) ? value : pt.IsValueType ? Activator.CreateInstance(pt) : null };
                }
                return m.Invoke(b, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            return null;
        }

        static void CallHook(MonoBehaviour b, int which)
        {
            var m = Hook(b, which);
            if (m != null)
            {
                var result = Call(b, m, null);
                if (which == Start_ && result is IEnumerator routine && b.Runnable)
                {
                    b.StartCoroutine(routine);
                }
            }
        }

        static void CallAll(int which)
        {
            foreach (var b in _behaviours.ToArray())
            {
                if (b.started && !b.destroyed && Hook(b, which) != null && b.isActiveAndEnabled)
                {
                    CallHook(b, which);
                }
            }
        }

        static void RunStarts()
        {
            for (var round = 0; round < 10; round++)
            {
                var pending = _behaviours.Where(b => b.awakened && !b.started && !b.destroyed && b.isActiveAndEnabled).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (var b in pending)
                {
                    if (!b.started && !b.destroyed && b.isActiveAndEnabled)
                    {
                        b.started = true;
                        CallHook(b, Start_);
                    }
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool was)
        {
            var now = go.activeInHierarchy;
            if (now && !was)
            {
                Activate(go);
            }
            else if (was && !now)
            {
                Deactivate(go);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour b)
                {
                    AwakeAndEnable(b);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        static void AwakeAndEnable(MonoBehaviour b)
        {
            if (!b.awakened && !b.destroyed)
            {
                b.awakened = true;
                CallHook(b, Awake);
            }
            if (b.enabledValue && !b.enableCalled && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableCalled = true;
                CallHook(b, OnEnable);
            }
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    Disable(b);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        static void Disable(MonoBehaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                CallHook(b, OnDisable);
            }
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.go != null && b.go.activeInHierarchy)
            {
                if (b.enabledValue)
                {
                    AwakeAndEnable(b);
                }
                else
                {
                    Disable(b);
                }
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent: cannot add " + type + " to " + go.name);
                return null;
            }
            foreach (RequireComponentAttribute r in type.GetCustomAttributes(typeof(RequireComponentAttribute), true))
            {
                if (r.required != null && !r.required.IsAbstract && go.GetComponent(r.required) == null)
                {
                    AddComponent(go, r.required);
                }
            }
            var c = NewComponent(type, go);
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                AwakeAndEnable(b);
            }
            return c;
        }

        static Component NewComponent(Type type, GameObject go)
        {
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (Exception e)
            {
                Debug.LogException(e.InnerException ?? e);
                c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            }
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour b)
            {
                _behaviours.Add(b);
            }
            return c;
        }

        // Messages

        internal static void Send(GameObject go, string method, object value, SendMessageOptions options, int direction)
        {
            var targets = new List<GameObject> { go };
            if (direction < 0)
            {
                for (var t = go.transform.parentT; t != null; t = t.parentT)
                {
                    targets.Add(t.gameObject);
                }
            }
            else if (direction > 0)
            {
                targets = go.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
            }
            var received = false;
            foreach (var target in targets)
            {
                if (!target.activeInHierarchy)
                {
                    continue;
                }
                foreach (var c in target.components.ToArray())
                {
                    var m = c is MonoBehaviour b && !b.destroyed ? FindMessageMethod(b.GetType(), method, value) : null;
                    if (m != null)
                    {
                        received = true;
                        Call((MonoBehaviour)c, m, value);
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + method + " has no receiver!");
            }
        }

        // Destroy

        internal static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
            }
        }

        static void ProcessDestroys()
        {
            for (var round = 0; round < 10; round++)
            {
                var due = _pendingDestroy.Where(p => p.Value <= Time.now + 1e-6).ToList();
                if (due.Count == 0)
                {
                    return;
                }
                _pendingDestroy.RemoveAll(p => p.Value <= Time.now + 1e-6);
                foreach (var p in due)
                {
                    DestroyNow(p.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform of " + obj.name + " is not allowed; destroy its GameObject");
            }
            else if (obj is GameObject go)
            {
                if (go.dying)
                {
                    return;
                }
                var was = go.activeInHierarchy;
                MarkDying(go);
                if (was)
                {
                    Deactivate(go);
                }
                CallOnDestroy(go);
                go.transform.Link(null);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    b.StopAllCoroutines();
                    Disable(b);
                    if (b.awakened)
                    {
                        CallHook(b, OnDestroy);
                    }
                }
                c.go?.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void MarkDying(GameObject go)
        {
            go.dying = true;
            foreach (var child in go.transform.children)
            {
                MarkDying(child.gameObject);
            }
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && b.awakened && !b.destroyed)
                {
                    b.StopAllCoroutines();
                    CallHook(b, OnDestroy);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                CallOnDestroy(child.gameObject);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components)
            {
                c.destroyed = true;
            }
            foreach (var child in go.transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        // Scenes

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            var op = new AsyncOperation();
            _pendingLoads.Add(Tuple.Create(name, additive, op));
            return op;
        }

        static void ProcessLoads()
        {
            while (_pendingLoads.Count > 0)
            {
                var load = _pendingLoads[0];
                if (!load.Item3.allowSceneActivation)
                {
                    load.Item3.progress = 0.9f;
                    return;
                }
                _pendingLoads.RemoveAt(0);
                // A queued load runs whole at the end of the frame it was queued in, or of the
                // first frame after allowSceneActivation turns true, so isDone comes without the
                // frames of background loading an asynchronous load can take in Unity.
                LoadScene(load.Item1, load.Item2);
                load.Item3.progress = 1f;
                load.Item3.isDone = true;
            }
        }

        static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var root in Roots)
                {
                    if (!root.keepOnLoad)
                    {
                        DestroyNow(root);
                    }
                }
                Application.loadedLevelName = name;
                Time.levelStart = Time.now;
            }
            // A scene's objects stand under its NGUI "UI Root"; an additive scene's are linked where its code puts them.
            var uiRoot = additive ? null : FindBehaviourType("UIRoot");
            var top = uiRoot == null ? null : new GameObject("UI Root", true) { placeholder = true };
            if (top != null)
            {
                AddComponent(top, uiRoot);
            }
            var go = new GameObject(name, true) { placeholder = true };
            go.transform.Link(top?.transform);
            var type = FindBehaviourType(name);
            var content = Resources.FindFile("Scenes/" + name + ".prefab");
            if (type != null && IsPage(type) && FindBehaviourType("PartialScene") != null)
            {
                // A page's partial scene: its PartialScene links the page under its anchor in the root scene.
                var link = AddComponent(go, FindBehaviourType("PartialScene"));
                link.GetType().GetField("SceneName").SetValue(link, name);
                var page = new GameObject(name.Substring(name.IndexOf('_') + 1), true) { placeholder = true };
                page.transform.Link(go.transform);
                AddComponent(page, type);
                AddContent(page, content);
                Fill(page, new HashSet<Type> { type }, 0);
                AddButtons(page);
            }
            else if (type != null)
            {
                AddComponent(go, type);
                AddContent(go, content);
                Fill(go, new HashSet<Type> { type }, 0);
                AddPages(go, name);
                AddButtons(go);
            }
            (top ?? go).asset = false;
            ActivationChanged(top ?? go, false);
        }

        static bool IsDialog(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.Name == "UiDialog")
                {
                    return true;
                }
            }
            return false;
        }

        static bool IsPage(Type type)
        {
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.Name == "PageItem")
                {
                    return true;
                }
            }
            return false;
        }

        // A scene's pages: the page items named <scene>_<page> are the game's partial scenes. The scene root's
        // "Pages" object holds one anchor named <page> each (PartialScenePageAnchor + PartialSceneAnchor with
        // SubSceneName <scene>_<page>), and the page's scene is loaded additively when the page is first shown.
        static void AddPages(GameObject root, string scene)
        {
            var holder = root.components.Select(c => c.GetType().GetField("Pages")?.GetValue(c) as GameObject).FirstOrDefault(p => p != null);
            var pageAnchor = FindBehaviourType("PartialScenePageAnchor");
            var sceneAnchor = FindBehaviourType("PartialSceneAnchor");
            if (holder == null || pageAnchor == null || sceneAnchor == null)
            {
                return;
            }
            foreach (var pair in _behaviourTypes.Where(p => p.Key.StartsWith(scene + "_") && IsPage(p.Value)).OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                var anchor = new GameObject(pair.Key.Substring(scene.Length + 1), true) { placeholder = true };
                anchor.transform.Link(holder.transform);
                AddComponent(anchor, pageAnchor);
                var link = NewComponent(sceneAnchor, anchor);
                link.GetType().GetField("SubSceneName").SetValue(link, pair.Key);
                SerializedDefaults(anchor.GetComponent(pageAnchor));
            }
        }

        internal static Type FindBehaviourType(string name)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (_behaviourTypes == null)
            {
                foreach (var n in new[] { "Assembly-CSharp", "Plugins" })
                {
                    try
                    {
                        Assembly.Load(n);
                    }
                    catch (Exception)
                    {
                    }
                }
                assemblies = AppDomain.CurrentDomain.GetAssemblies();
            }
            if (_behaviourTypes == null || assemblies.Length != _assemblyCount)
            {
                _assemblyCount = assemblies.Length;
                _behaviourTypes = new Dictionary<string, Type>();
                foreach (var a in assemblies.OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1))
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var t in types.OrderBy(t => t.Namespace == null ? 0 : 1))
                    {
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && !_behaviourTypes.ContainsKey(t.Name))
                        {
                            _behaviourTypes[t.Name] = t;
                        }
                    }
                }
            }
            return _behaviourTypes.TryGetValue(name, out var found) ? found : null;
        }

        // Placeholder prefabs

        // A component's lookup of a sibling that a placeholder lacks: the prefab held it, so it is there.
        internal static Component Sibling(GameObject go, Type type)
        {
            if (!go.placeholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters
                || type == typeof(Transform) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
                || (go.absent != null && go.absent.Contains(type)))
            {
                return null;
            }
            // An object is one of a kind of the game's (a tab page, a dialog, an item drop): asked for another of that kind, it has none.
            if (go.components.Any(o => GameBases(o.GetType()).Intersect(GameBases(type)).Any()))
            {
                return null;
            }
            var c = NewComponent(type, go);
            Fill(go, new HashSet<Type> { type }, 0);
            var owner = go.components.FirstOrDefault(o => o != c && o.GetType().Assembly == type.Assembly);
            if (owner != null)
            {
                AddTabs(c, owner.GetType(), new HashSet<Type> { type, owner.GetType() }, 0);
            }
            if (c is MonoBehaviour b && go.activeInHierarchy)
            {
                AwakeAndEnable(b);
            }
            return c;
        }

        static IEnumerable<Type> GameBases(Type type)
        {
            for (var t = type.BaseType; t != null && t.Assembly.GetName().Name == "Assembly-CSharp"; t = t.BaseType)
            {
                yield return t;
            }
        }

        internal static GameObject NewPlaceholder(string name, Type type, string content = null)
        {
            var go = new GameObject(name, true) { placeholder = true };
            var named = FindBehaviourType(name);
            if (named != null)
            {
                AddComponent(go, named);
            }
            if (type != null && type != typeof(GameObject) && !type.IsAbstract && go.GetComponent(type) == null
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
            {
                AddComponent(go, type);
            }
            AddContent(go, content);
            Fill(go, new HashSet<Type>(go.components.Select(c => c.GetType())), 0);
            AddButtons(go);
            return go;
        }

        // The prefab content that no rule gives, from a <path>.prefab.json in Resources: an object is a JSON object whose keys
        // name its components (each with its serialized field values) and "children" (child name -> object). The objects and
        // components come first, then the fields: a field of an object type takes a path in the prefab ("" for its root) to
        // that object or its component of the field's type; a serializable class (NGUI's EventDelegate) takes its fields, an
        // array or list a JSON array, an enum its member's name; a component set to null is one the prefab lacks. Each object gets
        // the buttons its components' On<X>Click wire.
        static void AddContent(GameObject go, string content)
        {
            if (content != null)
            {
                var json = JsonDocument.Parse(File.ReadAllText(content)).RootElement;
                AddContent(go, json, go, false);
                AddContent(go, json, go, true);
            }
        }

        static void AddContent(GameObject go, JsonElement json, GameObject root, bool fields)
        {
            foreach (var p in json.EnumerateObject())
            {
                if (p.Name == "children")
                {
                    foreach (var c in p.Value.EnumerateObject())
                    {
                        var child = go.transform.Find(c.Name)?.gameObject;
                        if (child == null)
                        {
                            child = new GameObject(c.Name, true) { placeholder = true };
                            child.transform.Link(go.transform);
                        }
                        AddContent(child, c.Value, root, fields);
                        if (fields)
                        {
                            Fill(child, new HashSet<Type>(child.components.Select(o => o.GetType())), 1);
                            AddButtons(child);
                            // A dialog in the content starts hidden too, until UiManager.ShowModal shows it; "active": false, an object saved off.
                            child.SetActive(!child.components.Any(o => IsDialog(o.GetType())) && !(c.Value.TryGetProperty("active", out var on) && on.ValueKind == JsonValueKind.False));
                        }
                    }
                    continue;
                }
                if (p.Name == "active")
                {
                    continue;
                }
                // A behaviour by its class name, or an engine component (ParticleSystem, ...).
                var type = FindBehaviourType(p.Name) ?? typeof(Object).Assembly.GetType("UnityEngine." + p.Name);
                if (p.Value.ValueKind == JsonValueKind.Null)
                {
                    // A component set to null: the prefab holds none (a lookup of it finds nothing).
                    (go.absent ??= new HashSet<Type>()).Add(type);
                    continue;
                }
                var component = go.components.FirstOrDefault(c => c.GetType() == type) ?? AddComponent(go, type);
                if (fields)
                {
                    SetFields(component, p.Value, root);
                }
            }
        }

        static void SetFields(object target, JsonElement json, GameObject root)
        {
            foreach (var p in json.EnumerateObject())
            {
                var t = target.GetType();
                FieldInfo f = null;
                for (; f == null && t != null; t = t.BaseType)
                {
                    f = t.GetField(p.Name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                }
                var value = ContentValue(f.FieldType, p.Value, root);
                f.SetValue(target, value);
                // A prefab keeps the dialogs it holds in a field hidden until they are shown (UiManager.ShowModal).
                if (value is Component held && held.gameObject != root && IsDialog(held.GetType()))
                {
                    held.gameObject.SetActive(false);
                }
            }
        }

        static object ContentValue(Type type, JsonElement json, GameObject root)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var path = json.GetString();
                var go = path.Length == 0 ? root : root.transform.Find(path)?.gameObject;
                return go == null || type == typeof(GameObject) ? go : go.components.FirstOrDefault(type.IsInstanceOfType);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.EnumerateArray().Select(e => ContentValue(element, e, root)).ToArray();
                var list = type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(type);
                for (var i = 0; i < items.Length; i++)
                {
                    if (type.IsArray)
                    {
                        list[i] = items[i];
                    }
                    else
                    {
                        list.Add(items[i]);
                    }
                }
                return list;
            }
            if (json.ValueKind == JsonValueKind.Object)
            {
                var o = RuntimeHelpers.GetUninitializedObject(type);
                SetFields(o, json, root);
                return o;
            }
            var text = json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            return type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        // The prefab's buttons wired to its root (NGUI's UIButtonMessage): each public parameterless On<X>Click method of
        // the game's components on the root gets the child <X> (the one a field made, or a new one) carrying a UIButton
        // and a UIButtonMessage that sends On<X>Click to the root.
        static void AddButtons(GameObject go)
        {
            var button = FindBehaviourType("UIButton");
            var message = FindBehaviourType("UIButtonMessage");
            if (button == null || message == null)
            {
                return;
            }
            var methods = go.components.Where(c => c.GetType().Assembly != typeof(Object).Assembly && c.GetType().Assembly != message.Assembly)
                .SelectMany(c => c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                .Where(m => m.Name.Length > 7 && m.Name.StartsWith("On", StringComparison.Ordinal) && m.Name.EndsWith("Click", StringComparison.Ordinal)
                    && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition)
                .Select(m => m.Name).Distinct().ToArray();
            foreach (var method in methods)
            {
                var name = method.Substring(2, method.Length - 7);
                var child = go.transform.children.Select(t => t.gameObject).FirstOrDefault(c => c.name == name);
                if (child == null)
                {
                    child = new GameObject(name, true) { placeholder = true };
                    child.transform.Link(go.transform);
                }
                if (child.components.Any(c => c.GetType() == message && (string)message.GetField("functionName").GetValue(c) == method))
                {
                    continue;
                }
                if (child.GetComponent(button) == null)
                {
                    AddComponent(child, button);
                }
                var sender = AddComponent(child, message);
                message.GetField("target").SetValue(sender, go);
                message.GetField("functionName").SetValue(sender, method);
            }
        }

        // A TabController's tabs: the TabPage classes <X>_<Tab> of the component X that holds it (in a field, or on its object),
        // not <X>_<Tab>_<Sub> (a tab's own), each a child <Tab> of the controller's object in TabPages, with its tab button
        // <Tab>TabButton (NGUI's button, labelled <Tab>) in TabButtons; the first two buttons give the tab styles. Order: an
        // enum of tab indices (nested in X, or named <X>Tab or, for a dialog, <X without Dialog>Tab like MyPageTab) places
        // the tabs its members name; the others take the free indices in name order.
        static void AddTabs(Component controller, Type owner, HashSet<Type> chain, int depth)
        {
            var ct = controller.GetType();
            var buttonsField = ct.GetField("TabButtons");
            var pagesField = ct.GetField("TabPages");
            if (ct.Name != "TabController" || FindBehaviourType(ct.Name) == null || buttonsField == null || pagesField == null || ((Array)buttonsField.GetValue(controller))?.Length > 0 || depth >= 12)
            {
                return;
            }
            var prefix = owner.Name + "_";
            var tabs = _behaviourTypes.Where(p => p.Key.StartsWith(prefix, StringComparison.Ordinal) && pagesField.FieldType.GetElementType().IsAssignableFrom(p.Value))
                .Select(p => p.Key.Substring(prefix.Length)).OrderBy(t => t, StringComparer.Ordinal).ToList();
            tabs.RemoveAll(t => tabs.Any(o => t.StartsWith(o + "_", StringComparison.Ordinal)));
            if (tabs.Count == 0)
            {
                return;
            }
            var stem = owner.Name.EndsWith("Dialog", StringComparison.Ordinal) ? owner.Name.Substring(0, owner.Name.Length - 6) : owner.Name;
            var indices = owner.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic)
                .Concat(new[] { owner.Assembly.GetType(owner.Name + "Tab"), owner.Assembly.GetType(stem + "Tab") })
                .FirstOrDefault(t => t != null && t.IsEnum && Enum.GetNames(t).Any(tabs.Contains));
            var holder = controller.gameObject;
            var order = new string[tabs.Count];
            var given = holder.transform.children.Select(t => t.gameObject.name).Where(tabs.Contains).ToList();
            given.CopyTo(order);
            foreach (var tab in tabs.Where(t => indices != null && Enum.IsDefined(indices, t) && !order.Contains(t)))
            {
                var i = Convert.ToInt32(Enum.Parse(indices, tab));
                order[i >= 0 && i < order.Length && order[i] == null ? i : Array.IndexOf(order, null)] = tab;
            }
            foreach (var tab in tabs.Where(t => !order.Contains(t)))
            {
                order[Array.IndexOf(order, null)] = tab;
            }
            var buttons = new GameObject[order.Length];
            var pages = Array.CreateInstance(pagesField.FieldType.GetElementType(), order.Length);
            for (var i = 0; i < order.Length; i++)
            {
                var type = _behaviourTypes[prefix + order[i]];
                var page = holder.transform.Find(order[i])?.gameObject ?? new GameObject(order[i], true) { placeholder = true };
                page.transform.Link(holder.transform);
                page.activeSelfValue = false;
                pages.SetValue(page.GetComponent(type) ?? AddComponent(page, type), i);
                chain.Add(type);
                Fill(page, chain, depth + 1);
                chain.Remove(type);
                AddButtons(page);
                page.SetActive(true);
                buttons[i] = holder.transform.Find(order[i] + "TabButton")?.gameObject ?? new GameObject(order[i] + "TabButton", true) { placeholder = true };
                buttons[i].transform.Link(holder.transform);
                MakeButton(buttons[i], order[i]);
            }
            buttonsField.SetValue(controller, buttons);
            pagesField.SetValue(controller, pages);
            foreach (var name in new[] { "SelectedTabButton", "NormalTabButton" })
            {
                var f = ct.GetField(name);
                if (f?.GetValue(controller) is GameObject blank && blank.GetComponent(FindBehaviourType("UIButton")) == null)
                {
                    f.SetValue(controller, null);
                    DestroyNow(blank);
                }
            }
        }

        // NGUI's button prefab: a UIButton, and a "Label" child UILabel with the text.
        static void MakeButton(GameObject go, string text)
        {
            AddComponent(go, FindBehaviourType("UIButton"));
            var label = new GameObject("Label", true) { placeholder = true };
            label.transform.Link(go.transform);
            var c = AddComponent(label, FindBehaviourType("UILabel"));
            c.GetType().GetProperty("text").SetValue(c, text ?? string.Empty);
        }

        static void Fill(GameObject go, HashSet<Type> chain, int depth)
        {
            foreach (var c in go.components.ToArray())
            {
                SerializedDefaults(c);
                foreach (var f in SerializedFields(c.GetType()))
                {
                    var ft = f.FieldType;
                    if ((f.GetValue(c) as Object) || depth >= 12 || (ft != typeof(GameObject) && ft != typeof(Transform) && chain.Contains(ft)))
                    {
                        continue;
                    }
                    // Filled inactive, so that its components wake with their own fields in place; where the content made a
                    // child of the field's name (with no components, none of the field's type, or only that one), that child is the field's.
                    var child = go.transform.children.Select(t => t.gameObject).FirstOrDefault(o => o.name == f.Name && (o.components.Count == 1
                        || ft != typeof(GameObject) && ft != typeof(Transform) && (!o.components.Any(ft.IsInstanceOfType) || o.components.Count == 2)));
                    if (child == null)
                    {
                        child = new GameObject(f.Name, true) { placeholder = true };
                        child.transform.Link(go.transform);
                    }
                    child.activeSelfValue = false;
                    Object value = child;
                    var named = ft == typeof(GameObject) ? FindBehaviourType(f.Name) : null;
                    if (named != null && !chain.Contains(named))
                    {
                        // A GameObject field named after a class (a template, a prefab) carries that component.
                        AddComponent(child, named);
                        chain.Add(named);
                        Fill(child, chain, depth + 1);
                        chain.Remove(named);
                        AddButtons(child);
                    }
                    else if (ft == typeof(Transform))
                    {
                        value = child.transform;
                    }
                    else if (ft != typeof(GameObject))
                    {
                        value = child.GetComponent(ft) ?? AddComponent(child, ft);
                        chain.Add(ft);
                        Fill(child, chain, depth + 1);
                        AddTabs((Component)value, c.GetType(), chain, depth + 1);
                        chain.Remove(ft);
                        AddButtons(child);
                    }
                    // A button or option template (a list's item to clone) is NGUI's button.
                    else if (f.Name.EndsWith("ButtonTemplate", StringComparison.Ordinal) || f.Name.EndsWith("OptionTemplate", StringComparison.Ordinal))
                    {
                        MakeButton(child, null);
                    }
                    f.SetValue(c, value);
                    // A prefab keeps the dialogs it holds hidden until they are shown (UiManager.ShowModal).
                    child.SetActive(!IsDialog(ft));
                }
            }
        }

        // As Unity deserializes them, serialized strings, arrays and lists of prefab content are never null.
        static void SerializedDefaults(Component c)
        {
            for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var ft = f.FieldType;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), true)) || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    if (ft == typeof(string))
                    {
                        f.SetValue(c, string.Empty);
                    }
                    else if (ft.IsArray && ft.GetArrayRank() == 1)
                    {
                        f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(ft));
                    }
                }
            }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (!_serialized.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        var ft = f.FieldType;
                        var objectField = ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters
                            && ft != typeof(Component) && ft != typeof(Behaviour) && ft != typeof(MonoBehaviour));
                        if (objectField && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), true)))
                        {
                            list.Add(f);
                        }
                    }
                }
                fields = _serialized[type] = list.ToArray();
            }
            return fields;
        }

        // Instantiate

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                return original.CloneAsset();
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(source, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.Link(parent);
                if (worldPositionStays)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            if (position.HasValue)
            {
                t.position = position.Value;
            }
            if (rotation.HasValue)
            {
                t.rotation = rotation.Value;
            }
            root.asset = false;
            ActivationChanged(root, false);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, true) { activeSelfValue = source.activeSelfValue, layer = source.layer, tag = source.tag, placeholder = source.placeholder, absent = source.absent };
            map[source] = copy;
            var st = source.transform;
            var ct = copy.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (var c in source.components)
            {
                if (!(c is Transform))
                {
                    map[c] = NewComponent(c.GetType(), copy);
                }
            }
            foreach (var child in st.children)
            {
                CopyTree(child.gameObject, map).transform.Link(ct);
            }
            return copy;
        }

        static void CopyFields(Component source, Component copy, Dictionary<object, object> map)
        {
            if (source is Behaviour sb)
            {
                ((Behaviour)copy).enabledValue = sb.enabledValue;
            }
            for (var t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // As Unity serializes: public or [SerializeField] fields, not readonly or [NonSerialized], of a serializable type.
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeFieldAttribute), true)) && !f.IsInitOnly
                        && !f.IsDefined(typeof(NonSerializedAttribute), false) && IsSerializedType(f.FieldType))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        // A primitive, enum, string, Unity object, engine struct or [Serializable] class or struct, or a one-dimensional array or
        // List<T> of one (no nested lists, dictionaries, interfaces or delegates).
        static bool IsSerializedType(Type type, bool element = false)
        {
            if (!element && type.IsArray && type.GetArrayRank() == 1)
            {
                return IsSerializedType(type.GetElementType(), true);
            }
            if (!element && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializedType(type.GetGenericArguments()[0], true);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || (type.IsValueType && type.Assembly == typeof(Object).Assembly)
                || (type.IsSerializable && !type.IsArray && !type.IsGenericType && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                    && type.Assembly != typeof(object).Assembly);
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                // A null value stays null in the copy, whereas Unity's serializer gives a cloned
                // null string, array, list or serializable class field an empty or newly made
                // value.
                return null;
            }
            if (map.TryGetValue(value, out var mapped))
            {
                return mapped;
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType)
                {
                    for (var i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(copy.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)value)
                {
                    list.Add(CopyValue(e, map));
                }
                return list;
            }
            // Unity copies a serializable class (NGUI's EventDelegate) with the object, its references pointing into the copy.
            if (type.IsClass && type.IsSerializable && !(value is Object) && !(value is Delegate) && type.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                // Registering the copy in the map gives one copy per original instance, so fields
                // that shared an instance share its copy; Unity's serializer writes such an
                // instance inline for each field, so each field gets its own copy.
                map[value] = copy;
                for (var t = type; t != null; t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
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
