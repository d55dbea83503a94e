// Stand-in for the Unity engine: the level, the frame loop, messages, coroutines, input and level loading.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public static class Engine {
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<GameObject> destroyed = new();
        static readonly List<Coroutine> coroutines = new();

        // Ends the running level, builds the named one and wakes its objects.
        public static void Load(string name) {
            Application.loading = null;
            objects.ForEach(o => o.gone = true);
            objects.Clear();
            coroutines.Clear();
            Application.levels[name]();
            Enter(objects.ToList());
        }

        // Takes a template out of the level: it gets no messages and no physics until it is instantiated.
        public static GameObject Prefab(GameObject template) {
            foreach (GameObject o in template.Tree()) {
                objects.Remove(o);
            }
            return template;
        }

        // One frame of game time.
        public static void Step() {
            Time.frame++;
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && !b.started)) {
                b.started = true;
                Run(b, Call(b, "Start"));
            }
            Broadcast("FixedUpdate");
            Physics.Simulate();
            Broadcast("Update");
            foreach (Coroutine c in coroutines.ToArray()) {
                if (!c.owner.Gone && c.frame < Time.frame && Time.time >= c.wake - 0.001f && (c.waitFor == null || c.waitFor.done)) {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done || c.owner.Gone);
            Broadcast("LateUpdate");
            foreach (GameObject o in destroyed.SelectMany(o => o.Tree()).ToList()) {
                o.transform.parent?.children.Remove(o.transform);
                o.gone = true;
                objects.Remove(o);
            }
            destroyed.Clear();
            if (Application.loading != null) {
                Load(Application.loading);
            }
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();

        static void Broadcast(string message) {
            foreach (MonoBehaviour b in Live<MonoBehaviour>().Where(b => b.enabled && b.started)) {
                Call(b, message);
            }
        }

        internal static void Enter(IEnumerable<GameObject> entering) {
            foreach (MonoBehaviour b in entering.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList()) {
                Call(b, "Awake");
            }
        }

        internal static void Send(GameObject target, string message, object argument) {
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) {
                Call(b, message, argument);
            }
        }

        internal static object Call(MonoBehaviour b, string method, params object[] arguments) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, arguments);

        internal static Coroutine Run(MonoBehaviour owner, object routine) {
            if (routine is not IEnumerator enumerator) {
                return null;
            }
            var coroutine = new Coroutine { owner = owner, routine = enumerator };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        static void Advance(Coroutine c) {
            c.frame = Time.frame;
            c.waitFor = null;
            c.wake = Time.time;
            if (!c.routine.MoveNext()) {
                c.done = true;
            } else if (c.routine.Current is WaitForSeconds wait) {
                c.wake += wait.seconds;
            } else {
                c.waitFor = c.routine.Current as Coroutine;
            }
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal float wake;
        internal Coroutine waitFor;
        internal bool done;
    }

    public record WaitForSeconds(float seconds);

    public static class Input {
        // Set by the host: axes and buttons by name; a button is down while its value is not 0.
        public static readonly Dictionary<string, float> values = new();
        /// <summary>
        /// An axis name that was never set gives 0 here, whereas Unity throws an ArgumentException
        /// for an axis missing from its input settings; GetButton behaves the same way.
        /// </summary>
        public static float GetAxis(string axisName) => values.GetValueOrDefault(axisName);
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
    }

    public static class Application {
        // The host registers how each level is built.
        public static readonly Dictionary<string, System.Action> levels = new();
        internal static string loading;

        public static void LoadLevel(string name) => loading = name;
    }
}
