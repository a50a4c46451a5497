// Stand-in for MonoMod's generated On.* hooks: each event's handlers wrap the game method, the last added outermost, and the game's own body is orig.
using System.Collections.Generic;
using Body = global::RoR2.CharacterBody;
using Model = global::RoR2.CharacterModel;
using Health = global::RoR2.HealthComponent;

namespace On.RoR2
{
    internal static class Hook
    {
        // Wraps the game's own body in each handler in turn, so the last added runs outermost.
        internal static TOrig Chain<THook, TOrig>(List<THook> hooks, TOrig orig, System.Func<THook, TOrig, TOrig> wrap)
        {
            foreach (var hook in hooks) orig = wrap(hook, orig);
            return orig;
        }
    }

    public static class CharacterBody
    {
        public delegate void orig_Awake(Body self);
        public delegate void hook_Awake(orig_Awake orig, Body self);
        public delegate void orig_FixedUpdate(Body self);
        public delegate void hook_FixedUpdate(orig_FixedUpdate orig, Body self);
        public delegate void orig_RecalculateStats(Body self);
        public delegate void hook_RecalculateStats(orig_RecalculateStats orig, Body self);
        public delegate void orig_OnBuffFirstStackGained(Body self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFirstStackGained(orig_OnBuffFirstStackGained orig, Body self, global::RoR2.BuffDef buffDef);
        public delegate void orig_OnBuffFinalStackLost(Body self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFinalStackLost(orig_OnBuffFinalStackLost orig, Body self, global::RoR2.BuffDef buffDef);

        /// <summary>
        /// Adding a handler here only takes effect where the stubbed game class calls Run, while
        /// MonoMod's generated hooks patch the game method itself.
        /// </summary>
        internal static readonly List<hook_Awake> awake = new List<hook_Awake>();
        internal static readonly List<hook_FixedUpdate> fixedUpdate = new List<hook_FixedUpdate>();
        internal static readonly List<hook_RecalculateStats> recalculateStats = new List<hook_RecalculateStats>();
        internal static readonly List<hook_OnBuffFirstStackGained> onBuffFirstStackGained = new List<hook_OnBuffFirstStackGained>();
        internal static readonly List<hook_OnBuffFinalStackLost> onBuffFinalStackLost = new List<hook_OnBuffFinalStackLost>();

        public static event hook_Awake Awake { add => awake.Add(value); remove => awake.Remove(value); }
        public static event hook_FixedUpdate FixedUpdate { add => fixedUpdate.Add(value); remove => fixedUpdate.Remove(value); }
        public static event hook_RecalculateStats RecalculateStats { add => recalculateStats.Add(value); remove => recalculateStats.Remove(value); }
        public static event hook_OnBuffFirstStackGained OnBuffFirstStackGained { add => onBuffFirstStackGained.Add(value); remove => onBuffFirstStackGained.Remove(value); }
        public static event hook_OnBuffFinalStackLost OnBuffFinalStackLost { add => onBuffFinalStackLost.Add(value); remove => onBuffFinalStackLost.Remove(value); }

        internal static void Run(List<hook_Awake> hooks, orig_Awake orig, Body self) =>
            Hook.Chain(hooks, orig, (hook, inner) => s => hook(inner, s))(self);
        internal static void Run(List<hook_FixedUpdate> hooks, orig_FixedUpdate orig, Body self) =>
            Hook.Chain(hooks, orig, (hook, inner) => s => hook(inner, s))(self);
        internal static void Run(List<hook_RecalculateStats> hooks, orig_RecalculateStats orig, Body self) =>
            Hook.Chain(hooks, orig, (hook, inner) => s => hook(inner, s))(self);
        internal static void Run(List<hook_OnBuffFirstStackGained> hooks, orig_OnBuffFirstStackGained orig, Body self, global::RoR2.BuffDef buffDef) =>
            Hook.Chain(hooks, orig, (hook, inner) => (s, b) => hook(inner, s, b))(self, buffDef);
        internal static void Run(List<hook_OnBuffFinalStackLost> hooks, orig_OnBuffFinalStackLost orig, Body self, global::RoR2.BuffDef buffDef) =>
            Hook.Chain(hooks, orig, (hook, inner) => (s, b) => hook(inner, s, b))(self, buffDef);
    }

    public static class CharacterModel
    {
        public delegate void orig_Awake(Model self);
        public delegate void hook_Awake(orig_Awake orig, Model self);
        public delegate void orig_UpdateOverlays(Model self);
        public delegate void hook_UpdateOverlays(orig_UpdateOverlays orig, Model self);

        internal static readonly List<hook_Awake> awake = new List<hook_Awake>();
        internal static readonly List<hook_UpdateOverlays> updateOverlays = new List<hook_UpdateOverlays>();

        public static event hook_Awake Awake { add => awake.Add(value); remove => awake.Remove(value); }
        public static event hook_UpdateOverlays UpdateOverlays { add => updateOverlays.Add(value); remove => updateOverlays.Remove(value); }

        internal static void Run(List<hook_Awake> hooks, orig_Awake orig, Model self) =>
            Hook.Chain(hooks, orig, (hook, inner) => s => hook(inner, s))(self);
        internal static void Run(List<hook_UpdateOverlays> hooks, orig_UpdateOverlays orig, Model self) =>
            Hook.Chain(hooks, orig, (hook, inner) => s => hook(inner, s))(self);
    }

    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(Health self, global::RoR2.DamageInfo damageInfo);
        public delegate void hook_TakeDamage(orig_TakeDamage orig, Health self, global::RoR2.DamageInfo damageInfo);

        internal static readonly List<hook_TakeDamage> takeDamage = new List<hook_TakeDamage>();

        public static event hook_TakeDamage TakeDamage { add => takeDamage.Add(value); remove => takeDamage.Remove(value); }

        internal static void Run(List<hook_TakeDamage> hooks, orig_TakeDamage orig, Health self, global::RoR2.DamageInfo damageInfo) =>
            Hook.Chain(hooks, orig, (hook, inner) => (s, d) => hook(inner, s, d))(self, damageInfo);
    }
}

// Named by a using directive in the plug-in only.
namespace On.RoR2.Orbs
{
    /// <summary>
    /// Empty here, while the generated On.RoR2.Orbs.OrbManager class has hook events for the game's
    /// OrbManager methods.
    /// </summary>
    public static class OrbManager { }
}
