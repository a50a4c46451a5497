// Stand-in for Unity's player loop (fixed steps and message calls), Time, Debug, ScriptableObject and Physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs behaviours in live by fixed steps, doing Start once where due, then FixedUpdate, then
    /// dropping destroyed ones; Send calls a message found by name and argument count, caches it
    /// per type and rethrows its exception unwrapped.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<Behaviour> live = new List<Behaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Advances the game by fixed steps: Start where due, FixedUpdate on every live enabled behaviour.
        public static void Step(int fixedSteps)
        {
            for (int i = 0; i < fixedSteps; i++)
            {
                foreach (var b in Running()) if (!b.started && !b.destroyed) { b.started = true; Send(b, "Start"); }
                foreach (var b in Running()) if (!b.destroyed && b.gameObject.Live) Send(b, "FixedUpdate");
                live.RemoveAll(b => b.destroyed);
            }
        }

        private static Behaviour[] Running() => live.Where(b => !b.destroyed && b.enabled && b.gameObject.Live).ToArray();

        internal static void Send(Component target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                methods[(type, message)] = method;
            }
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Always equals fixedDeltaTime here, while Unity gives the frame time outside FixedUpdate.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public static class Physics
    {
        private static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (ignore) { ignored.Add((collider1, collider2)); ignored.Add((collider2, collider1)); }
            else { ignored.Remove((collider1, collider2)); ignored.Remove((collider2, collider1)); }
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) => ignored.Contains((collider1, collider2));
    }
}
