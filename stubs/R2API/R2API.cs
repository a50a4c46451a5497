// Replacement for R2API: prefab cloning, language tokens, sound banks, network messages, DoTs, modded damage types and the networking helpers.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class R2APISubmoduleDependency : Attribute
    {
        public string[] SubmoduleNames;
        public R2APISubmoduleDependency(params string[] submoduleName) { SubmoduleNames = submoduleName; }
    }

    public static class PrefabAPI
    {
        internal static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        // An inert, renamed copy of the prefab.
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            var holder = new GameObject(nameToSet + "Holder", true);
            var clone = UnityEngine.Object.Instantiate(g, holder.transform);
            clone.inert = true;
            clone.transform.SetParent(null);
            clone.name = nameToSet;
            // Registering only records the clone in networkPrefabs; R2API registers such prefabs
            // with Unity networking, but nothing here makes the clone spawnable over the network.
            if (registerNetwork) RegisterNetworkPrefab(clone);
            return clone;
        }

        public static void RegisterNetworkPrefab(GameObject g)
        {
            if (!networkPrefabs.Contains(g)) networkPrefabs.Add(g);
        }
    }

    public static class LanguageAPI
    {
        internal static readonly Dictionary<string, string> strings = new Dictionary<string, string>();
        public static void Add(string key, string value) => strings[key] = value;
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            private static readonly List<byte[]> banks = new List<byte[]>();
            public static uint Add(byte[] bank)
            {
                banks.Add(bank);
                // Returns the bank's 1-based position in the list and loads nothing, whereas R2API
                // loads the bank into the sound engine and returns that bank's ID.
                return (uint)banks.Count;
            }
        }
    }

    public static class DotAPI
    {
        private static readonly List<DotController.DotDef> customDots = new List<DotController.DotDef>();

        public static DotController.DotIndex RegisterDotDef(DotController.DotDef dotDef)
        {
            customDots.Add(dotDef);
            return DotController.DotIndex.Count + customDots.Count - 1;
        }
    }

    public static class DamageAPI
    {
        public enum ModdedDamageType { }
        private static int reserved;
        private static readonly ConditionalWeakTable<DamageInfo, HashSet<ModdedDamageType>> types = new ConditionalWeakTable<DamageInfo, HashSet<ModdedDamageType>>();

        public static ModdedDamageType ReserveDamageType() => (ModdedDamageType)(++reserved);
        public static void AddModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) => types.GetOrCreateValue(damageInfo).Add(moddedDamageType);
        public static bool HasModdedDamageType(this DamageInfo damageInfo, ModdedDamageType moddedDamageType) =>
            types.TryGetValue(damageInfo, out var set) && set.Contains(moddedDamageType);
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { NoNeedForSync, EveryoneMustHaveMod }
    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public class NetworkCompatibility : Attribute
    {
        public CompatibilityLevel CompatibilityLevel;
        public VersionStrictness VersionStrictness;
        public NetworkCompatibility(CompatibilityLevel compatibility = CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness versionStrictness = VersionStrictness.DifferentModVersionsAreOk)
        {
            CompatibilityLevel = compatibility;
            VersionStrictness = versionStrictness;
        }
    }
}

namespace R2API.Networking
{
    public static class NetworkingAPI
    {
        private static readonly Dictionary<int, Type> messageTypes = new Dictionary<int, Type>();

        // Registers the message under the hash of its type name; false when it was already registered.
        public static bool RegisterMessageType<TMessage>() where TMessage : INetMessage, new()
        {
            int hash = StableHash(typeof(TMessage).FullName);
            if (messageTypes.ContainsKey(hash)) return false;
            messageTypes[hash] = typeof(TMessage);
            return true;
        }

        private static int StableHash(string text)
        {
            int hash = 17;
            foreach (char c in text) hash = hash * 31 + c;
            return hash;
        }
    }

    public static class NetworkingHelpers
    {
        // duration < 0: the buff count becomes `stacks`; else the buff becomes `stacks` timed stacks of that duration. 0 stacks removes it.
        public static void ApplyBuff(this CharacterBody body, BuffIndex buff, int stacks = 1, float duration = -1f)
        {
            // Off the server this returns without effect; R2API instead sends a message asking the
            // server to apply the buff.
            if (!NetworkServer.active) return;
            if (duration < 0f) body.SetBuffCount(buff, stacks);
            else body.SetTimedBuff(buff, stacks, duration);
        }

        public static void DealDamage(this DamageInfo damage, HurtBox target, bool callDamage, bool callHitEnemy, bool callHitWorld = false)
        {
            if (!NetworkServer.active || !target || !target.healthComponent) return;
            if (callDamage) target.healthComponent.TakeDamage(damage);
            // callHitWorld is ignored and clients do nothing here; R2API runs world-hit handling
            // for callHitWorld and sends the damage to the server from a client.
            if (callHitEnemy) GlobalEventManager.instance.OnHitEnemy(damage, target.healthComponent.gameObject);
        }
    }
}

namespace R2API.Networking.Interfaces
{
    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }
}
