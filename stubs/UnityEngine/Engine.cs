// Stand-in for the Unity player loop: life cycle (Awake, OnEnable, Start, Update, OnDisable),
// the simulated clock, coroutines, Invoke timers, Destroy, Instantiate's deep copy and the blank
// scene (references the scene would fill get blank objects). The start (host/) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        const float Epsilon = 1e-4f;
        const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static int suspended;
        internal static bool loading { get { return suspended > 0; } }
        internal static int frame;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Action> deferred = new List<Action>();
        static readonly List<Component> loaded = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal sealed class Timer
        {
            public object owner;
            public string methodName;
            public float due;
            public float rate;
            public Action action;
        }

        /// <summary>Forgets every object, timer and tween: a new program run.</summary>
        public static void Reset()
        {
            suspended = 0;
            frame = 0;
            Time.time = 0;
            behaviours.Clear();
            coroutines.Clear();
            timers.Clear();
            pendingDestroy.Clear();
            deferred.Clear();
            loaded.Clear();
            DG.Tweening.DOTween.Clear(true);
            Input.Clear();
            Application.quitRequested = false;
            PlayerPrefs.Reload();
            AdinCubeRewardedEventManager.Reset();
            UTNotifications.Manager.Instance = new UTNotifications.Manager();
            GameAnalyticsSDK.GameAnalytics.events.Clear();
        }

        /// <summary>Scene building: objects made until EndLoad get no life cycle and no blanks yet.</summary>
        public static void BeginLoad() { suspended++; }

        /// <summary>The scene loads: blanks fill what is still null, then active objects wake.</summary>
        public static void EndLoad(params GameObject[] roots)
        {
            suspended--;
            var created = new List<GameObject>();
            foreach (Component c in loaded.ToList()) FillBlanks(c, created, 0);
            loaded.Clear();
            foreach (GameObject root in roots)
                if (root.activeInHierarchy) ActiveChanged(root, true);
        }

        /// <summary>The program ends: live behaviours get OnApplicationQuit, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Runs an action at the end of the next frame (a reply that comes later).</summary>
        public static void Defer(Action action) { deferred.Add(action); }

        public static void Run(float seconds)
        {
            // Every frame lasts exactly 1/30 s of simulated time, where Unity's frame length
            // varies. Run(1f) therefore steps 30 frames, and Run(0.05f) rounds 1.5 frames up to 2.
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.quitRequested; i++) Step();
        }

        public static void Step()
        {
            frame++;
            Time.time += FrameTime;
            Input.BeginFrame();
            // An exception thrown from Start, Update, a coroutine or an Invoke timer leaves Step
            // at once and skips the rest of the frame. Unity instead logs the exception and
            // carries on.
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && !mb.started) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.live && mb.started) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!coroutines.Contains(c) || frame < c.resumeFrame || Time.time + Epsilon < c.resumeAt) continue;
                if (c.waitFor != null && !c.waitFor.done) continue;
                Advance(c);
            }
            foreach (Timer t in timers.ToArray())
            {
                if (!timers.Contains(t) || Time.time + Epsilon < t.due) continue;
                if (t.rate > 0) t.due += t.rate; else timers.Remove(t);
                if (t.action != null) t.action();
                else if (!(t.owner as Object).destroyed) Invoke(t.owner, FindMethod(t.owner.GetType(), t.methodName), null);
            }
            DG.Tweening.DOTween.Update(FrameTime);
            foreach (Action a in deferred.ToArray()) { deferred.Remove(a); a(); }
            foreach (Object o in pendingDestroy.ToArray()) { pendingDestroy.Remove(o); DestroyNow(o); }
            Input.EndFrame();
        }

        internal static void AddTimer(object owner, string methodName, float delay, float rate, Action action)
        {
            timers.Add(new Timer { owner = owner, methodName = methodName, due = Time.time + delay, rate = rate, action = action });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.waitFor = null;
            while (true)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch { Finish(c); throw; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.resumeFrame = frame + 1;
                // Any yielded object that is not a nested IEnumerator, a WaitForSeconds or a
                // Coroutine only waits until the next frame here, whatever its kind.
                c.resumeAt = current is WaitForSeconds w ? Time.time + w.seconds : 0;
                c.waitFor = current as Coroutine;
                return;
            }
        }

        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(AllInstance).Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m != null) Invoke(mb, m, null);
        }

        static void Invoke(object target, MethodInfo m, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (loading || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.live || !mb.enabled || !mb.gameObject.activeInHierarchy) return;
            mb.live = true;
            Call(mb, "OnEnable");
        }

        internal static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (stopCoroutines) coroutines.RemoveAll(c => c.owner == mb);
            if (!mb.live) return;
            mb.live = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loading) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                if (nowActive) Activate(mb); else Deactivate(mb, true);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
        }

        /// <summary>
        /// Unlike Unity, destroying never calls OnDestroy. A behaviour only gets OnDisable, and
        /// behaviours under a destroyed game object are dropped together with their coroutines and
        /// timers.
        /// </summary>
        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActiveChanged(go, false);
                go.transform.parentTransform?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) { Deactivate(mb, true); Forget(mb); }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb) Forget(mb);
            }
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            coroutines.RemoveAll(c => c.owner == mb);
            timers.RemoveAll(t => ReferenceEquals(t.owner, mb));
        }

        internal static GameObject NewChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.transform.parentTransform = parent;
            parent.children.Add(go.transform);
            return go;
        }

        internal static Component Attach(GameObject go, Type type, List<GameObject> created, int depth)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (loading) loaded.Add(c);
            else FillBlanks(c, created, depth);
            return c;
        }

#pragma warning disable SYSLIB0050 // [NonSerialized] is how Unity scripts mark fields the serializer skips.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(AllInstance))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.Attributes.HasFlag(FieldAttributes.NotSerialized) && !f.IsInitOnly && !f.IsLiteral)
                        yield return f;
        }
#pragma warning restore SYSLIB0050

        static bool IsBlankable(Type t)
        {
            return t == typeof(GameObject) || t == typeof(Sprite) || t == typeof(AudioClip)
                || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>
        /// The blank scene: each serialized reference still null gets a blank (a child named after
        /// the field, holding the component, or a blank asset); lists and arrays are never null and
        /// their empty slots get blanks too.
        /// </summary>
        static void FillBlanks(Component c, List<GameObject> created, int depth)
        {
            // Nested blanks stop after six levels, so the components of a blank that deep keep
            // their null references.
            if (depth > 6) return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector))) continue;
                Type ft = f.FieldType;
                object value = f.GetValue(c);
                if (IsBlankable(ft))
                {
                    if (value as Object == null) f.SetValue(c, Blank(ft, c.gameObject, f.Name, created, depth));
                    continue;
                }
                Type element = ElementType(ft);
                if (element == null) continue;
                if (value == null)
                {
                    value = ft.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(ft);
                    f.SetValue(c, value);
                }
                if (!IsBlankable(element)) continue;
                var list = (IList)value;
                for (int i = 0; i < list.Count; i++)
                    if (list[i] as Object == null) list[i] = Blank(element, c.gameObject, f.Name + i, created, depth);
            }
        }

        static object Blank(Type type, GameObject owner, string name, List<GameObject> created, int depth)
        {
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            GameObject child = NewChild(owner.transform, name);
            created.Add(child);
            if (type == typeof(GameObject)) return child;
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            return Attach(child, type, created, depth + 1);
        }

        /// <summary>Instantiate: a deep copy of the hierarchy whose references inside it point at the copies.</summary>
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<object, object>();
            suspended++;
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
            suspended--;
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            var created = new List<GameObject>();
            foreach (var pair in map.ToList())
                if (pair.Value is Component cc && !(cc is Transform)) FillBlanks(cc, created, 0);
            if (copy.activeInHierarchy) ActiveChanged(copy, true);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            Transform st = source.transform, ct = copy.transform;
            map[st] = ct;
            // Only position, scale, rotation and sizeDelta are copied. Any other transform setting
            // keeps its default, where Unity's Instantiate copies it.
            ct.localPosition = st.localPosition;
            ct.localScale = st.localScale;
            ct.localRotation = st.localRotation;
            ((RectTransform)ct).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObject = copy;
                copy.components.Add(cc);
                if (c is Behaviour b) ((Behaviour)cc).isEnabled = b.isEnabled;
                if (cc is MonoBehaviour mb) behaviours.Add(mb);
                map[c] = cc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parentTransform = ct;
                ct.children.Add(cg.transform);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            // A UnityEvent is not copied. The clone gets a fresh empty one and loses the listeners
            // saved on the original, where Unity keeps them.
            if (value is Events.UnityEventBase) return Activator.CreateInstance(value.GetType());
            Type element = ElementType(value.GetType());
            // Any other value, such as an instance of a plain serializable class, is shared by the
            // original and the copy, where Unity's Instantiate gives the copy its own instance.
            if (element == null) return value;
            var source = (IList)value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            var list = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in source) list.Add(Remap(item, map));
            return list;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int resumeFrame;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal bool done;
    }
}
