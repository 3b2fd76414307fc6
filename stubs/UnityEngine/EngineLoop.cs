// Stand-in for the Unity engine: the frame loop (Awake, Start, Update, LateUpdate, Invoke, OnApplicationQuit).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<(MonoBehaviour target, string method, float time)> Invokes =
            new List<(MonoBehaviour, string, float)>();

        public static IEnumerable<GameObject> Roots => Objects.Where(o => o.transform.parent == null).ToList();

        internal static void Register(GameObject go) => Objects.Add(go);
        internal static void Unregister(GameObject go) => Objects.Remove(go);

        /// <summary>Clears the scene, time and input for a new run.</summary>
        public static void Reset()
        {
            Objects.Clear();
            Invokes.Clear();
            Time.time = 0;
            Input.Reset();
            PlayerPrefs.DeleteAll();
        }

        internal static void Awake(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>()) Awake(mb);
        }

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay) =>
            Invokes.Add((target, method, Time.time + delay));

        private static List<MonoBehaviour> ActiveBehaviours() => Objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();

        /// <summary>Runs one frame of the given length.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in ActiveBehaviours().Where(b => !b.started))
            {
                if (b.destroyed || b.started) continue;
                b.started = true;
                Call(b, "Start");
            }
            foreach (var b in ActiveBehaviours().Where(b => b.started)) if (b.isActiveAndEnabled) Call(b, "Update");
            foreach (var b in ActiveBehaviours().Where(b => b.started)) if (b.isActiveAndEnabled) Call(b, "LateUpdate");
            // An invoke falls due once its time is within 1e-4 of Time.time, so a 0.1 delay
            // scheduled at time 0 runs on the second 0.05 frame despite rounding.
            var due = Invokes.Where(i => i.time <= Time.time + 1e-4f).ToList();
            Invokes.RemoveAll(due.Contains);
            foreach (var i in due) if (!i.target.destroyed) Call(i.target, i.method);
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given seconds.</summary>
        public static void RunFor(float seconds, float frameTime = 0.05f)
        {
            // Unlike Unity, where frame length comes from real time, every frame here lasts
            // exactly frameTime. The 1e-4 margin stops float rounding from adding an extra frame,
            // so 1 second at the default 0.05 gives 20 frames.
            for (float t = 0; t < seconds - 1e-4f; t += frameTime) RunFrame(frameTime);
        }

        public static void Quit()
        {
            foreach (var b in Objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList())
                Call(b, "OnApplicationQuit");
        }

        /// <summary>Calls a method by name at any visibility, also a private one of a base class. An
        /// exception is printed and the frame goes on.</summary>
        public static void Call(object target, string name, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                    BindingFlags.DeclaredOnly, null, args.Select(a => a.GetType()).ToArray(), null);
                if (m == null) continue;
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine($"Exception in {t.Name}.{name}: {e.InnerException}");
                }
                return;
            }
        }
    }
}
