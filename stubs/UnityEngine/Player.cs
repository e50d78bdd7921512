// Stand-in for the Unity player itself (not a Unity API): scene loading, the frame loop with its messages and
// coroutines, Instantiate/Destroy, and a text console standing in for screen, mouse and keyboard.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        // Raised at the start of every frame, before Update (stand-ins deliver received messages here).
        public static event Action BeforeUpdate;
        // Raised by Reset, so stand-ins with global state can drop it.
        public static event Action Resetting;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;
        static bool loading;

        // ---- scene ----

        // Objects created inside `build` get no messages until it returns; then every active object gets Awake and
        // OnEnable in hierarchy order. Application.version becomes the version of the assembly declaring `build`.
        public static void LoadScene(Action build)
        {
            loading = true;
            try { build(); }
            finally { loading = false; }
            Application.version = VersionOf(build.Method.DeclaringType.Assembly);
            foreach (var root in roots.ToArray()) Refresh(root);
        }

        // Marks a hierarchy as a prefab asset: outside the scene, no messages; Instantiate makes scene objects of it.
        public static GameObject Prefab(GameObject root)
        {
            root.prefab = true;
            roots.Remove(root);
            foreach (var g in root.Tree(true))
            {
                g.live = false;
                foreach (var b in g.components.OfType<Behaviour>()) b.onEnabled = false;
                StopCoroutines(g);
            }
            return root;
        }

        internal static string VersionOf(Assembly assembly)
        {
            var v = assembly?.GetName().Version;
            return v == null ? "1.0.0" : v.Revision > 0 ? v.ToString() : v.ToString(3);
        }

        internal static IEnumerable<GameObject> SceneObjects() => roots.ToArray().SelectMany(r => r.Tree(false)).Where(g => !g.destroyed);
        internal static IEnumerable<Component> SceneComponents() => SceneObjects().SelectMany(g => g.components.ToArray());

        // ---- activation: Awake once when first active, OnEnable/OnDisable on every change ----

        internal static void Refresh(GameObject go)
        {
            if (go.destroyed) return;
            var parent = go.m_Transform.parentT;
            bool now = !loading && go.m_Active && (parent == null ? !go.prefab : parent.go.live);
            if (now == go.live) return;
            go.live = now;
            foreach (var b in go.components.OfType<Behaviour>().ToArray())
            {
                if (go.live != now) return;
                if (now) Activate(b); else Deactivate(b);
            }
            if (!now) StopCoroutines(go);
            foreach (var child in go.m_Transform.children.ToArray())
                if (go.live == now) Refresh(child.go);
        }

        internal static void Activate(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Send(b, Messages.Of(b).Awake); }
            if (b.enabled && b.go.live && !b.onEnabled && !b.destroyed) { b.onEnabled = true; Send(b, Messages.Of(b).OnEnable); }
        }

        internal static void Deactivate(Behaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Send(b, Messages.Of(b).OnDisable);
        }

        internal static void Reparent(Transform t, Transform parent)
        {
            if (ReferenceEquals(t.parentT, parent)) return;
            if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(t.go);
            t.parentT = parent;
            if (parent != null) parent.children.Add(t); else roots.Add(t.go);
            Refresh(t.go);
        }

        // AddComponent<RectTransform>: the Transform becomes a RectTransform, keeping its place and children.
        internal static RectTransform MakeRect(GameObject go)
        {
            var old = go.m_Transform;
            var rect = new RectTransform { go = go, parentT = old.parentT, children = old.children, position = old.position };
            foreach (var child in rect.children) child.parentT = rect;
            if (old.parentT != null) old.parentT.children[old.parentT.children.IndexOf(old)] = rect;
            go.components[go.components.IndexOf(old)] = rect;
            go.m_Transform = rect;
            old.destroyed = true;
            return rect;
        }

        // ---- messages, found by name on the script's class (private or public) ----

        sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, Focus, Pause, Quit;
            static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

            public static Messages Of(Behaviour b)
            {
                var type = b.GetType();
                if (!cache.TryGetValue(type, out var m))
                    cache[type] = m = new Messages
                    {
                        Awake = Find(type, "Awake"), OnEnable = Find(type, "OnEnable"), Start = Find(type, "Start"),
                        Update = Find(type, "Update"), LateUpdate = Find(type, "LateUpdate"), OnDisable = Find(type, "OnDisable"),
                        OnDestroy = Find(type, "OnDestroy"), Focus = Find(type, "OnApplicationFocus", typeof(bool)),
                        Pause = Find(type, "OnApplicationPause", typeof(bool)), Quit = Find(type, "OnApplicationQuit"),
                    };
                return m;
            }

            static MethodInfo Find(Type type, string name, params Type[] parameters)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                {
                    var method = t.GetMethod(name, flags, null, parameters, null);
                    if (method != null) return method;
                }
                return null;
            }
        }

        // An exception in a message is logged and the loop goes on, as in Unity.
        static object Send(Behaviour b, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        static void Safely(Action action)
        {
            try { action?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- the frame ----

        // BeforeUpdate; Start for new behaviours (then OnApplicationPause(false), OnApplicationFocus(true) as a starting
        // object gets); Update; coroutines; LateUpdate; then the objects passed to Destroy are destroyed.
        public static void RunFrame()
        {
            // Frames here are at least 10 ms apart, so there are at most about 100 a second,
            // whatever vSync or a target frame rate would give in Unity.
            double wait = lastFrame + 0.01 - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, Time.maximumDeltaTime);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            Input.BeginFrame();

            foreach (var handler in BeforeUpdate?.GetInvocationList() ?? new Delegate[0]) Safely((Action)handler);
            foreach (var b in behaviours.ToArray())
            {
                if (!b.onEnabled || b.started || b.destroyed) continue;
                b.started = true;
                var m = Messages.Of(b);
                if (Send(b, m.Start) is IEnumerator routine && b is MonoBehaviour mb) StartCoroutine(mb, routine);
                Send(b, m.Pause, false);
                Send(b, m.Focus, true);
            }
            foreach (var b in behaviours.ToArray()) if (b.onEnabled && b.started) Send(b, Messages.Of(b).Update);
            foreach (var c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.ToArray()) if (b.onEnabled && b.started) Send(b, Messages.Of(b).LateUpdate);

            Input.Clear();
            var doomed = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in doomed) DestroyNow(o);
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void RunFor(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do RunFrame(); while (clock.Elapsed.TotalSeconds < end);
        }

        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds >= end) return false;
                RunFrame();
            }
            return true;
        }

        // OnApplicationQuit to every active behaviour, then PlayerPrefs.Save().
        public static void Quit()
        {
            // Only OnApplicationQuit is sent here. Unity then also tears down the scene, calling
            // OnDisable and OnDestroy, which Quit does not do.
            foreach (var b in behaviours.ToArray()) if (b.go.live && b.awoken && !b.destroyed) Send(b, Messages.Of(b).Quit);
            PlayerPrefs.Save();
        }

        // Destroys every scene object at once, raises Resetting, clears Time, Input and the PlayerPrefs cache.
        public static void Reset()
        {
            foreach (var root in roots.ToArray()) DestroyNow(root);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Selectable.selected = null;
            loading = false;
            foreach (var handler in Resetting?.GetInvocationList() ?? new Delegate[0]) Safely((Action)handler);
            clock = Stopwatch.StartNew();
            lastFrame = 0;
            Time.deltaTime = Time.time = 0;
            Time.frameCount = 0;
            Input.Clear();
            PlayerPrefs.ClearCache();
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.live)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        // Runs the coroutine up to its next wait.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                var y = c.waitingFor = top.Current;
                c.yieldFrame = Time.frameCount;
                // WaitForEndOfFrame resumes on the next frame here, not at the end of the same
                // frame after rendering as in Unity. Any other yielded object that Unity would
                // wait on, such as an AsyncOperation or WaitForFixedUpdate, also waits just one
                // frame.
                switch (y)
                {
                    case WaitForSeconds w: c.resumeTime = Time.time + w.seconds; return;
                    case CustomYieldInstruction custom: if (custom.keepWaiting) return; break;
                    case Coroutine inner: if (!inner.done) return; break;
                    case IEnumerator nested: c.stack.Push(nested); break;
                    default: return;  // null, WaitForEndOfFrame: the next frame
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            try
            {
                switch (c.waitingFor)
                {
                    case WaitForSeconds _: return Time.time >= c.resumeTime && Time.frameCount > c.yieldFrame;
                    case CustomYieldInstruction custom: return !custom.keepWaiting;
                    case Coroutine inner: return inner.done;
                    default: return Time.frameCount > c.yieldFrame;
                }
            }
            catch (Exception e) { Debug.LogException(e); c.done = true; return false; }
        }

        static void StopCoroutines(GameObject go) { foreach (var c in coroutines) if (c.owner.go == go) c.done = true; }

        // ---- Instantiate and Destroy ----

        // Clones the hierarchy with all components; fields are copied, and references to objects inside the original
        // hierarchy (also UnityEvent listeners' targets) are pointed at their clones.
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.go ?? throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();

            GameObject CloneTree(GameObject from, string name, bool active)
            {
                var to = new GameObject(name, from.m_Transform is RectTransform, active) { tag = from.tag };
                map[from] = to;
                foreach (var c in from.components)
                {
                    var copy = c is Transform ? to.m_Transform : to.AddRaw(c.GetType());
                    map[c] = copy;
                    pairs.Add((c, copy));
                }
                foreach (var child in from.m_Transform.children)
                    Reparent(CloneTree(child.go, child.go.name, child.go.m_Active).m_Transform, to.m_Transform);
                return to;
            }

            var root = CloneTree(source, source.name + "(Clone)", false);
            object Map(object value)
            {
                switch (value)
                {
                    case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                    case Events.UnityEventBase e: return e.Clone(Map);
                    case Array a when a.Rank == 1:
                        var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) array.SetValue(Map(a.GetValue(i)), i);
                        return array;
                    case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                        var copy = (IList)Activator.CreateInstance(value.GetType());
                        foreach (var item in list) copy.Add(Map(item));
                        return copy;
                    default: return value;
                }
            }
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            // Unity copies only serialized fields: public or [SerializeField] fields of
            // serializable types, and not readonly ones. Here every instance field except
            // [NonSerialized] fields and delegates is copied, private and readonly ones included.
            // Instances of plain classes and dictionaries are shared between the original and the
            // clone rather than deep-copied. Only Objects, UnityEvents, one-dimensional arrays and
            // List<> are remapped or copied.
            foreach (var (from, to) in pairs)
                for (var t = from.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(fields))
                        if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            f.SetValue(to, Map(f.GetValue(from)));

            if (parent != null) Reparent(root.m_Transform, parent);
            root.m_Active = source.m_Active;
            Refresh(root);
            return (T)map[original];
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var t = go.m_Transform;
                    if (t.parentT != null) t.parentT.children.Remove(t); else roots.Remove(go);
                    var tree = go.Tree(true).ToList();
                    foreach (var g in tree)
                    {
                        if (g.live) { g.live = false; foreach (var b in g.components.OfType<Behaviour>().ToArray()) Deactivate(b); }
                        StopCoroutines(g);
                    }
                    foreach (var g in tree)
                    {
                        foreach (var c in g.components.ToArray()) DestroyComponent(c);
                        g.destroyed = true;
                    }
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component; destroy its GameObject instead.");
                    break;
                case Component c:
                    c.go.components.Remove(c);
                    if (c is Behaviour b2) Deactivate(b2);
                    DestroyComponent(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.awoken) Send(b, Messages.Of(b).OnDestroy);
                foreach (var co in coroutines) if (co.owner == (object)b) co.done = true;
            }
            if (ReferenceEquals(Selectable.selected, c)) Selectable.selected = null;
            c.destroyed = true;
        }

        // ---- the console ----

        // Prints the screen, reads commands from `input` (on a background reader) while frames run all the time
        // (~60 a second), until `quit` or the end of input; then Quit().
        public static void RunConsole(TextReader input, TextWriter output)
        {
            var lines = new ConcurrentQueue<string>();
            bool ended = false;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Enqueue(line);
                Volatile.Write(ref ended, true);
            }) { IsBackground = true };
            reader.Start();

            RunFrame();
            output.Write(Look());
            output.Flush();
            while (true)
            {
                if (lines.TryDequeue(out var line))
                {
                    if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase)) break;
                    output.Write(Execute(line));
                    output.Flush();
                }
                else if (Volatile.Read(ref ended) && lines.IsEmpty) break;
                double wait = lastFrame + 1.0 / 60 - clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                RunFrame();
            }
            Quit();
        }

        // The screen: every active Text, InputField, Toggle, Button and Dropdown in hierarchy order; controls numbered.
        public static string Look()
        {
            var sb = new StringBuilder("--- screen ---\n");
            int n = 0;
            foreach (var (control, text) in ScreenItems())
                sb.Append(control == null ? text : $"[{++n}] {Describe(control)}").Append('\n');
            return sb.ToString();
        }

        static List<(Selectable control, string text)> ScreenItems()
        {
            var items = new List<(Selectable, string)>();
            void Collect(GameObject go, bool insideControl)
            {
                if (!go.live) return;
                foreach (var c in go.components)
                {
                    if (insideControl) break;
                    if (c is Selectable s && s.isActiveAndEnabled && (s is Button || s is Toggle || s is InputField || s is Dropdown))
                    {
                        items.Add((s, null));
                        insideControl = true;
                    }
                    else if (c is Text t && t.isActiveAndEnabled && t.PlainText.Trim().Length > 0)
                        items.Add((null, t.PlainText.Trim().Replace("\n", "\n    ")));
                }
                foreach (var child in go.m_Transform.children.ToArray()) Collect(child.go, insideControl);
            }
            foreach (var root in roots.ToArray()) Collect(root, false);
            return items;
        }

        static string Label(Selectable s)
        {
            var label = string.Join(" ", s.GetComponentsInChildren<Text>().Where(t => t.isActiveAndEnabled)
                .Select(t => t.PlainText.Trim()).Where(t => t.Length > 0));
            return label.Length > 0 ? label : s.name;
        }

        static string Describe(Selectable s)
        {
            string text;
            switch (s)
            {
                case Button _: text = $"<{Label(s)}>"; break;
                case Toggle t: text = $"[{(t.isOn ? "x" : " ")}] {Label(s)}"; break;
                case InputField f:
                    text = $"{f.name}: \"{f.ShownText}\"";
                    if (f.text.Length == 0 && f.placeholder is Text p && p.text.Length > 0) text += $" ({p.PlainText})";
                    if (f.isFocused) text += " (focused)";
                    break;
                case Dropdown d: text = $"{d.name}: <{d.ShownText}> (option {d.value} of 0-{d.options.Count - 1})"; break;
                default: text = s.name; break;
            }
            return s.IsInteractable() ? text : text + " (disabled)";
        }

        static Selectable FindControl(string target, out string error)
        {
            var controls = ScreenItems().Where(i => i.control != null).Select(i => i.control).ToList();
            Selectable found = int.TryParse(target, out int n)
                ? (n >= 1 && n <= controls.Count ? controls[n - 1] : null)
                : controls.FirstOrDefault(c => c.name == target)
                  ?? controls.FirstOrDefault(c => string.Equals(Label(c), target, StringComparison.OrdinalIgnoreCase))
                  ?? controls.FirstOrDefault(c => string.Equals(c.name, target, StringComparison.OrdinalIgnoreCase));
            error = found == null ? $"no element '{target}' on the screen\n" : !found.IsInteractable() ? $"'{target}' is disabled\n" : null;
            return error == null ? found : null;
        }

        const string Help = "commands: click N|name, type N|name text, pick N|name index, key Tab|Return, wait seconds, look, quit\n";

        // Executes one console command the way the console does and returns what the console prints.
        public static string Execute(string command)
        {
            var line = (command ?? "").Trim();
            if (line.Length == 0) return "";
            int space = line.IndexOf(' ');
            string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant(), rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            string error;
            switch (verb)
            {
                case "look":
                    return Look();
                case "quit":
                    Quit();
                    return "";
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return "usage: wait seconds\n";
                    RunFor(seconds);
                    return Look();
                case "key":
                    if (!Enum.TryParse(rest, true, out KeyCode key) || key == KeyCode.None) return "usage: key Tab|Return\n";
                    Input.Press(key);
                    break;
                case "click":
                    var control = FindControl(rest, out error);
                    if (control == null) return error;
                    if (control is Dropdown) return "use: pick N|name index\n";
                    control.Select();
                    Safely(() => { if (control is Button b) b.Press(); else if (control is Toggle t) t.Click(); });
                    break;
                case "type":
                    int split = rest.IndexOf(' ');
                    var field = FindControl(split < 0 ? rest : rest.Substring(0, split), out error);
                    if (field == null) return error;
                    if (!(field is InputField input)) return "not an input field\n";
                    var text = split < 0 ? "" : rest.Substring(split + 1);
                    Safely(() => { input.Select(); input.text = text; input.onEndEdit.Invoke(input.text); });
                    break;
                case "pick":
                    split = rest.LastIndexOf(' ');
                    if (split < 0 || !int.TryParse(rest.Substring(split + 1), out int index)) return "usage: pick N|name index\n";
                    var picked = FindControl(rest.Substring(0, split), out error);
                    if (picked == null) return error;
                    if (!(picked is Dropdown dropdown)) return "not a dropdown\n";
                    Safely(() => { dropdown.Select(); dropdown.value = index; });
                    break;
                default:
                    return "unknown command '" + verb + "'\n" + Help;
            }
            RunFrame();
            return Look();
        }
    }
}
