// Stand-in for Unity's player loop and scene: it holds the scene's objects and runs frames of a
// fixed, simulated length (Start, FixedUpdate, Update, invokes and coroutines, LateUpdate, then
// destroys), delivers device messages (UnitySendMessage) and key presses. The start and the tests
// drive the game through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Every frame advances game time by exactly this step. Unity instead takes Time.deltaTime
        /// from the real length of each frame.
        /// </summary>
        public const float DeltaTime = 1f / 30f;
        /// <summary>
        /// This matches Unity's default fixed step of 0.02 s, but here it is a constant, whereas
        /// Unity's Time.fixedDeltaTime can be set at run time.
        /// </summary>
        public const float FixedDeltaTime = 0.02f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<KeyValuePair<double, Object>> destroys = new List<KeyValuePair<double, Object>>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<double, Action>> scheduled = new List<KeyValuePair<double, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static double fixedTime;

        /// <summary>Exceptions thrown by game code during the loop; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested { get; internal set; }
        /// <summary>Raised by Reset, so that other stand-ins drop their own scene state.</summary>
        public static event Action Resetting;

        class Invocation { public MonoBehaviour target; public string method; public double at; }

        /// <summary>Runs game time, frame by frame, until the span has passed or the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / DeltaTime);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance(DeltaTime);
            RunScheduled();
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!Live(b) || b.started) continue;
                b.started = true;
                MethodInfo start = FindMethod(b.GetType(), "Start", 0);
                if (start != null) Call(() => { object r = start.Invoke(b, null); if (r is IEnumerator e) ((MonoBehaviour)b).StartCoroutine(e); });
            }
            for (fixedTime += DeltaTime; fixedTime >= FixedDeltaTime - 1e-9; fixedTime -= FixedDeltaTime)
            {
                Time.inFixedStep = true;
                foreach (Behaviour b in behaviours.ToArray()) if (b.fixedUpdate != null && Live(b) && b.started) Call(b.fixedUpdate);
                Time.inFixedStep = false;
            }
            foreach (Behaviour b in behaviours.ToArray()) if (b.update != null && Live(b) && b.started) Call(b.update);
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.at > Time.timeAsDouble + 1e-6) continue;
                invokes.Remove(inv);
                if (inv.target.destroyed) continue;
                MethodInfo m = FindMethod(inv.target.GetType(), inv.method, 0);
                if (m != null) Call(() => m.Invoke(inv.target, null));
            }
            foreach (Behaviour b in behaviours.ToArray())
            {
                if (!(b is MonoBehaviour mb) || mb.coroutines.Count == 0 || b.destroyed || !b.gameObject.activeInHierarchy) continue;
                foreach (Coroutine c in mb.coroutines.ToArray()) if (c.Ready) c.Step();
            }
            foreach (Behaviour b in behaviours.ToArray()) if (b.lateUpdate != null && Live(b) && b.started) Call(b.lateUpdate);
            foreach (KeyValuePair<double, Object> d in destroys.ToArray())
            {
                if (d.Key > Time.timeAsDouble + 1e-6) continue;
                destroys.Remove(d);
                DestroyNow(d.Value);
            }
            Input.EndFrame();
        }

        /// <summary>A message from the device, as UnitySendMessage delivers it: at the next frame.</summary>
        public static void SendMessage(string objectName, string method, string arg)
        {
            Schedule(0, () =>
            {
                GameObject go = Find(objectName);
                if (go == null) Debug.LogError("UnitySendMessage: no object " + objectName);
                else go.SendMessage(method, arg);
            });
        }

        /// <summary>Runs an action at the first frame after the delay (in game time).</summary>
        public static void Schedule(float delay, Action action)
        {
            scheduled.Add(new KeyValuePair<double, Action>(Time.timeAsDouble + delay, action));
        }

        public static void PressKey(KeyCode key)
        {
            if (key != KeyCode.Escape || !Android.UnityPlayerActivity.BackPressed()) Input.Press(key);
            Frame();
        }

        /// <summary>Drops the whole scene at once, as if the program had ended, and rewinds time.</summary>
        public static void Reset()
        {
            if (Resetting != null) Resetting();
            foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
            objects.Clear(); behaviours.Clear(); destroys.Clear(); invokes.Clear(); scheduled.Clear(); Errors.Clear();
            fixedTime = 0;
            QuitRequested = false;
            Time.Reset();
            Input.EndFrame();
            PlayerPrefs.Reload();
            Resources.Clear();
        }

        static void RunScheduled()
        {
            while (true)
            {
                int index = scheduled.FindIndex(s => s.Key <= Time.timeAsDouble + 1e-6);
                if (index < 0) return;
                Action a = scheduled[index].Value;
                scheduled.RemoveAt(index);
                Call(a);
            }
        }

        static bool Live(Behaviour b) => !b.destroyed && b.enableCalled && b.gameObject.activeInHierarchy;

        internal static void Call(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Errors.Add(e);
                Debug.LogException(e);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int n = m.GetParameters().Length;
                    if (m.Name == name && (n == args || (args < 0 && n <= 1)) && (found == null || n == 0)) found = m;
                }
            return methods[key] = found;
        }

        internal static void AddObject(GameObject go) => objects.Add(go);

        internal static void Register(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            b.update = Bind(b, "Update");
            b.lateUpdate = Bind(b, "LateUpdate");
            b.fixedUpdate = Bind(b, "FixedUpdate");
        }

        static Action Bind(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            return m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), b, m);
        }

        internal static void RefreshActive(GameObject root)
        {
            if (!root.InScene) return;
            foreach (GameObject go in root.Hierarchy().ToList())
                foreach (Component c in go.components.ToArray()) RefreshComponent(c);
        }

        internal static void RefreshComponent(Component c)
        {
            if (!(c is MonoBehaviour b) || !c.gameObject.InScene || b.destroyed) return;
            GameObject go = c.gameObject;
            if (go.activeInHierarchy && !b.awoken)
            {
                b.awoken = true;
                CallLifecycle(b, "Awake");
            }
            bool on = !b.destroyed && b.enabled && go.activeInHierarchy;
            if (on && !b.enableCalled) { b.enableCalled = true; CallLifecycle(b, "OnEnable"); }
            else if (!on && b.enableCalled) { b.enableCalled = false; CallLifecycle(b, "OnDisable"); }
            if (!go.activeInHierarchy) b.StopAllCoroutines();
        }

        static void CallLifecycle(Behaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name, 0);
            if (m != null) Call(() => m.Invoke(b, null));
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            // Destroying a prefab asset is skipped silently here. Unity also refuses to destroy
            // assets, but it logs an error when asked to.
            if (obj is GameObject go && go.isAsset) return;
            destroys.Add(new KeyValuePair<double, Object>(Time.timeAsDouble + delay, obj));
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is Component comp)
            {
                // Destroying a Transform is ignored silently here. Unity also refuses this, but it
                // logs an error.
                if (comp is Transform) return;
                EndComponent(comp);
                comp.gameObject.components.Remove(comp);
                return;
            }
            var root = (GameObject)obj;
            List<GameObject> all = root.Hierarchy().ToList();
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray()) EndComponent(c);
            foreach (GameObject go in all) { go.destroyed = true; objects.Remove(go); }
            if (root.transform.parent != null) root.transform.parent.children.Remove(root.transform);
        }

        static void EndComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (b.enableCalled) { b.enableCalled = false; CallLifecycle(b, "OnDisable"); }
                if (b.awoken) CallLifecycle(b, "OnDestroy");
            }
            c.destroyed = true;
            if (c is Behaviour be) behaviours.Remove(be);
        }

        /// <summary>
        /// Only whole names are matched here. Unlike Unity's GameObject.Find, a name containing '/'
        /// is not read as a path through the hierarchy.
        /// </summary>
        internal static GameObject Find(string name)
        {
            foreach (GameObject go in objects)
                if (go.name == name && !go.destroyed && go.activeInHierarchy) return go;
            return null;
        }

        /// <summary>
        /// Components on inactive objects are returned as well. Unity's
        /// FindObjectsOfType&lt;T&gt;() leaves those out by default.
        /// </summary>
        internal static IEnumerable<T> FindAll<T>() where T : Component
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) yield return t;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.timeAsDouble + delay });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.target == target && (method == null || i.method == method));
        }

        internal static void Quit()
        {
            QuitRequested = true;
            PlayerPrefs.Save();
        }
    }
}
