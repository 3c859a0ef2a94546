// Stand-in for Unity's player (not part of Unity's API): the registry of live objects, the player
// loop (Awake/OnEnable/Start/Update/coroutines/OnGUI/end of frame), scene loading, destroying,
// Instantiate's copying, and the driving surface that the host and the tests use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;
#pragma warning disable SYSLIB0050 // Unity-style [Serializable]/[NonSerialized] checks

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();   // creation order
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();  // creation order
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static int seqCounter, buildMark = int.MaxValue, copying;
        internal static int pendingLevel = -1, loadedLevel;
        internal static string loadedLevelName = "";
        internal static bool quit;
        static bool quitSent;
        static GameObject hover, pressed;

        // A label set by Engine.Click for an OnGUI GUILayout.Button; cleared after the next OnGUI pass.
        public static string PendingGuiClick;

        internal static int NextSeq() => ++seqCounter;
        internal static void Register(GameObject go) => objects.Add(go);

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = new KeyValuePair<string, Action>(name, build);

        public static GameObject Prefab(string name) => new GameObject(name) { prefabRoot = true };
        public static bool IsPrefab(GameObject go) => go.tr.root.gameObject.prefabRoot;
        static bool Live(Component c) => !c.destroyed && !c.go.destroyed && !IsPrefab(c.go);
        public static bool QuitRequested => quit;

        // Every live, non-prefab GameObject in hierarchy order (each root followed by its descendants).
        public static GameObject[] AllObjects()
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.go); foreach (Transform c in t.children) Walk(c); }
            foreach (GameObject go in objects.ToArray())
                if (go.tr.parentT == null && !go.prefabRoot) Walk(go.tr);
            return list.ToArray();
        }

        // Runs an action as the loop runs scripts: an exception is printed and raised as LogType.Exception.
        public static void Catch(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
        }

        // ---- components and messages

        internal static Component Create(GameObject go, Type type)
        {
            var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            c.go = go;
            c.seq = NextSeq();
            if (c is Transform t)
            {
                Transform old = go.tr;
                go.tr = t;
                bool replaces = !ReferenceEquals(old, null);
                if (replaces)
                {
                    t.parentT = old.parentT;
                    if (t.parentT != null) t.parentT.children[t.parentT.children.IndexOf(old)] = t;
                    go.components[0] = t;
                    old.destroyed = true;
                }
                else go.components.Insert(0, t);
                type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
                if (replaces)
                {
                    t.lpos = old.lpos; t.lrot = old.lrot; t.lscale = old.lscale;
                    t.children = old.children;
                    foreach (Transform ch in t.children) ch.parentT = t;
                }
                return t;
            }
            go.components.Add(c);
            if (c is Behaviour b) behaviours.Add(b);
            type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(c, null);
            return c;
        }

        static readonly Dictionary<(Type, string), MethodInfo> msgCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Msg(Type type, string name)
        {
            if (msgCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return msgCache[(type, name)] = m;
        }

        // Calls a message on a component if it declares it; an exception is reported, and the loop goes on.
        internal static void Send(Component c, string name)
        {
            MethodInfo m = Msg(c.GetType(), name);
            if (m == null) return;
            object r = null;
            try { r = m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            // Any message that returns an IEnumerator is run as a coroutine here, Awake, OnEnable
            // and Update included, while Unity lets only some messages, such as Start, be
            // coroutines.
            if (r is IEnumerator e2 && c is MonoBehaviour mb) mb.StartCoroutine(e2);
        }

        // SendMessage to every behaviour of an object (disabled ones too, as Unity's SendMessage does).
        internal static void SendAll(GameObject go, string name)
        {
            if (go == null || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour && !c.destroyed) Send(c, name);
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.go); foreach (Transform c in t.children.ToArray()) Walk(c); }
            Walk(go.tr);
            return list;
        }

        // Brings the components' Awake/OnEnable/OnDisable state in line with the objects' active state.
        internal static void Sync(GameObject go, bool subtree = true)
        {
            if (copying > 0 || go.destroyed || IsPrefab(go)) return;
            foreach (GameObject g in subtree ? Subtree(go) : new List<GameObject> { go })
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.seq > buildMark || b.destroyed) continue;
                    if (!b.awoken && g.activeInHierarchy && !g.destroyed) { b.awoken = true; Send(b, "Awake"); }
                    if (b.on && g.activeInHierarchy && !b.destroyed && !g.destroyed)
                    {
                        if (!b.enableCalled) { b.enableCalled = true; Send(b, "OnEnable"); }
                    }
                    else if (b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                    if (!g.activeInHierarchy && b is MonoBehaviour mb) mb.StopAllCoroutines();
                }
        }

        // ---- destroying

        internal static void Destroy(Object o, float t)
        {
            if (o != null) destroys.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray()) Remove(c);
                foreach (GameObject g in all) { g.destroyed = true; objects.Remove(g); }
                go.tr.parentT?.children.Remove(go.tr);
            }
            else if (o is Component c && !(o is Transform))
            {
                if (c is Behaviour b && b.enableCalled) { b.enableCalled = false; Send(b, "OnDisable"); }
                Remove(c);
                c.go.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void Remove(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.awoken && !IsPrefab(c.go)) Send(b, "OnDestroy");
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.go;
            if (go != null) go.tr.root.gameObject.keep = true;
        }

        // ---- Instantiate: copy the hierarchy, then the fields (references inside remapped), then wake it

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                // Anything other than a GameObject or component is cloned shallowly, so reference
                // fields such as arrays stay shared with the original, while Unity's Instantiate
                // of an asset copies its serialized data.
                var clone = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                clone.name = original.name + "(Clone)";
                return clone;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy;
            copying++;
            try
            {
                copy = CloneTree(src, map);
                copy.name = src.name + "(Clone)";
                foreach (var pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform)))
                        CopyFields(c, (Component)pair.Value, map);
                Transform t = copy.tr;
                if (parent != null) { t.parentT = parent; parent.children.Add(t); }
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                else if (parent == null) { t.lpos = src.tr.position; t.lrot = src.tr.rotation; }
            }
            finally { copying--; }
            if (copying == 0) Sync(copy);
            return original is GameObject ? copy : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, src.tr.GetType()) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = g;
            map[src.tr] = g.tr;
            g.tr.lpos = src.tr.lpos; g.tr.lrot = src.tr.lrot; g.tr.lscale = src.tr.lscale;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component d = Create(g, c.GetType());
                map[c] = d;
                if (c is Behaviour b) ((Behaviour)d).on = b.on;
            }
            foreach (Transform ch in src.tr.children)
            {
                GameObject gc = CloneTree(ch.go, map);
                gc.tr.parentT = g.tr;
                g.tr.children.Add(gc.tr);
            }
            return g;
        }

        static readonly Assembly stubs = typeof(Engine).Assembly;
        const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Unity copies serialized fields: public or [SerializeField], of a type it can serialize.
        // The stand-ins' own components keep all their state in fields, so all of theirs are copied.
        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                 && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields))
                    if (t.Assembly == stubs || Serialized(f))
                        f.SetValue(dst, Copy(f.GetValue(src), map, depth + 1));
        }

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, true);

        static bool Serializable(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0;
        static bool SerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return SerializableType(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0], false);
            if (t.IsValueType) return t.Assembly == stubs || Serializable(t);
            return !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && (t.Assembly == stubs || Serializable(t));
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object u) return map.TryGetValue(u, out object m) ? m : u;
            Type t = v.GetType();
            // Past ten levels of nesting, the value is handed over as the same reference rather
            // than copied, while Unity's serializer stops at a depth of ten and leaves deeper data
            // out of the copy.
            if (t.IsValueType || v is string || v is Delegate || depth > 10) return v;
            if (v is Array a)
            {
                Array b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object o in (IList)v) list.Add(Copy(o, map, depth + 1));
                return list;
            }
            if (t.Assembly != stubs && !Serializable(t) || typeof(IEnumerable).IsAssignableFrom(t)) return v;
            object copy = t.Assembly == stubs ? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
            CopyFields(v, copy, map, depth);
            return copy;
        }

        // ---- coroutines

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e, string method)
        {
            if (e == null) return null;
            if (!owner.go.activeInHierarchy || owner.destroyed || IsPrefab(owner.go))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, method = method };
            co.stack.Push(e);
            owner.routines.Add(co);
            routines.Add(co);
            Step(co);
            return co;
        }

        // Runs a coroutine on until it waits for something (or ends).
        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { co.Stop(); Debug.LogException(ex); return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.Stop();
                    if (co.waiters != null) foreach (Coroutine w in co.waiters) if (!w.done) { w.waitFor = null; Step(w); }
                    return;
                }
                object y = e.Current;
                co.frame = Time.frameCount;
                co.resumeAt = float.NegativeInfinity;
                co.endOfFrame = false;
                switch (y)
                {
                    case WaitForSeconds w: co.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: co.endOfFrame = true; return;
                    case Coroutine c when !c.done:
                        co.waitFor = c;
                        (c.waiters ??= new List<Coroutine>()).Add(co);
                        return;
                    case IEnumerator inner: co.stack.Push(inner); continue;
                    default: return; // null or anything else: the next frame
                }
            }
        }

        // ---- the loop

        public static void Frame(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            if (pendingLevel >= 0) LoadNow();
            Input.Apply();

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (Behaviour b in behaviours.ToArray())
                    if (!b.started && b.enableCalled && Live(b)) { b.started = true; any = true; Send(b, "Start"); }
                if (!any) break;
            }

            if (Input.GetKeyDown(KeyCode.Escape)) Cancel();
            MouseEvents();

            // Only Update is sent in this pass, because this loop has no FixedUpdate or LateUpdate
            // step, while Unity calls both each frame.
            foreach (Behaviour b in behaviours.ToArray())
                if (b.started && b.enableCalled && Live(b)) Send(b, "Update");

            foreach (Coroutine co in routines.ToArray())
                if (!co.done && co.waitFor == null && !co.endOfFrame && co.frame < Time.frameCount && Time.time >= co.resumeAt - 1e-4f)
                    Step(co);

            // OnGUI is called once a frame with no event in this stub, while Unity calls it
            // several times a frame, once for each layout, repaint and input event.
            foreach (Behaviour b in behaviours.ToArray())
                if (b.enableCalled && Live(b)) Send(b, "OnGUI");
            PendingGuiClick = null;

            foreach (Coroutine co in routines.ToArray())
                if (!co.done && co.endOfFrame && co.frame <= Time.frameCount) { co.endOfFrame = false; Step(co); }

            FlushDestroys();

            // A quit request only sends OnApplicationQuit once and saves PlayerPrefs, and later
            // Frame calls still run the loop, while Unity stops the player.
            if (quit && !quitSent)
            {
                quitSent = true;
                foreach (Behaviour b in behaviours.ToArray())
                    if (Live(b) && b.awoken) Send(b, "OnApplicationQuit");
                PlayerPrefs.Save();
            }
            if (pendingLevel >= 0) LoadNow();
        }

        static void FlushDestroys()
        {
            foreach (var d in destroys.ToArray())
                if (d.Value <= Time.time + 1e-4f) { destroys.Remove(d); DestroyNow(d.Key); }
        }

        public static void Advance(float seconds, float step = 1f / 30f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-4f) Frame(Math.Min(step, end - Time.time));
        }

        static void LoadNow()
        {
            int index = pendingLevel;
            pendingLevel = -1;
            if (!scenes.TryGetValue(index, out var scene))
            {
                Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.tr.parentT == null && !go.prefabRoot && !go.keep) DestroyNow(go);
            loadedLevel = index;
            loadedLevelName = scene.Key;
            Build(scene.Value);
            FlushDestroys(); // what destroyed itself in Awake is gone before any Start, as in Unity
        }

        // Runs a scene's build action; Awake and then OnEnable of what it added follow when it returns.
        static void Build(Action build)
        {
            int mark = seqCounter;
            buildMark = mark;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { buildMark = int.MaxValue; }
            // Every new behaviour gets Awake before any of them gets OnEnable, while Unity calls
            // OnEnable right after each object's own Awake.
            foreach (Behaviour b in behaviours.ToArray())
                if (b.seq > mark && !b.awoken && Live(b) && b.go.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
            foreach (Behaviour b in behaviours.ToArray())
                if (b.seq > mark && b.on && !b.enableCalled && Live(b) && b.go.activeInHierarchy) { b.enableCalled = true; Send(b, "OnEnable"); }
        }

        public static void Reset()
        {
            Application.ClearHandlers();
            for (int guard = 0; objects.Count > 0 && guard < 10; guard++)
                foreach (GameObject go in objects.ToArray())
                    if (go.tr.parentT == null || go.tr.parentT.destroyed) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); routines.Clear(); destroys.Clear();
            Application.ClearHandlers();
            Time.time = 0; Time.frameCount = 0; Time.deltaTime = 1f / 30f;
            Input.Clear();
            pendingLevel = -1; loadedLevel = 0; loadedLevelName = "";
            quit = quitSent = false;
            hover = pressed = null;
            PendingGuiClick = null;
        }

        // ---- input

        static void Cancel()
        {
            EventSystem es = EventSystem.current;
            GameObject sel = es != null ? es.currentSelectedGameObject : null;
            if (sel == null || !sel.activeInHierarchy) return;
            foreach (ICancelHandler h in sel.GetComponents<ICancelHandler>())
                if (!(h is Behaviour b) || b.enabled) Catch(() => h.OnCancel(new BaseEventData(es)));
        }

        // Unity's mouse messages: the top BoxCollider under the mouse, seen from Camera.main.
        static void MouseEvents()
        {
            GameObject hit = null;
            Camera cam = Camera.main;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit info, float.PositiveInfinity))
                hit = info.collider.gameObject;
            // Only enter and exit are sent when the hovered object changes, because this loop
            // never sends OnMouseOver, while Unity sends it every frame the mouse stays over a
            // collider.
            if (hit != hover)
            {
                GameObject old = hover;
                hover = hit;
                if (old != null) SendAll(old, "OnMouseExit");
                if (hit != null) SendAll(hit, "OnMouseEnter");
            }
            if (Input.GetMouseButtonDown(0)) { pressed = hit; if (hit != null) SendAll(hit, "OnMouseDown"); }
            else if (Input.GetMouseButton(0) && pressed != null) SendAll(pressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                GameObject p = pressed;
                pressed = null;
                SendAll(p, "OnMouseUp");
                if (p == hit) SendAll(p, "OnMouseUpAsButton");
            }
        }

        public static void MouseDown(Vector2 screen) => Input.pending.Add(new KeyValuePair<int, Vector2>(0, screen));
        public static void MouseMove(Vector2 screen) => Input.pending.Add(new KeyValuePair<int, Vector2>(1, screen));
        public static void MouseUp(Vector2 screen) => Input.pending.Add(new KeyValuePair<int, Vector2>(2, screen));
        public static void PressKey(KeyCode key) => Input.pendingKeys.Add(key);

        public static void Tap(Vector2 screen)
        {
            MouseDown(screen); Frame();
            MouseUp(screen); Frame();
        }

        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            MouseDown(from); Frame();
            for (int i = 1; i <= steps; i++) { MouseMove(Vector2.Lerp(from, to, i / (float)steps)); Frame(); }
            MouseUp(to); Frame();
        }

        // Two fingers around the screen's centre move apart by pixels (together when negative).
        public static void Pinch(float pixels)
        {
            const int steps = 5;
            Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
            float gap = Math.Max(200f, -pixels + 100f);
            Touch T(int id, float g, float d, TouchPhase ph) => new Touch
            {
                fingerId = id, phase = ph,
                position = c + new Vector2((id == 0 ? -g : g) / 2, 0),
                deltaPosition = new Vector2((id == 0 ? -d : d) / 2, 0)
            };
            Input.pendingTouches = new[] { T(0, gap, 0, TouchPhase.Began), T(1, gap, 0, TouchPhase.Began) };
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                float d = pixels / steps;
                gap += d;
                Input.pendingTouches = new[] { T(0, gap, d, TouchPhase.Moved), T(1, gap, d, TouchPhase.Moved) };
                Frame();
            }
            Input.pendingTouches = new[] { T(0, gap, 0, TouchPhase.Ended), T(1, gap, 0, TouchPhase.Ended) };
            Frame();
            Frame();
        }
    }
}
