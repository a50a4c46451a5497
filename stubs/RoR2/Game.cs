// Stand-in for the game's services: Util, effects, language, DoTs, survivors and the content load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.ContentManagement;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(forward);
        public static GameObject FindNetworkObject(NetworkInstanceId networkInstanceId) =>
            NetworkServer.spawned.TryGetValue(networkInstanceId.Value, out var go) && go ? go : null;
    }

    public class EffectData { public Vector3 origin; }
    public enum EffectIndex { Invalid = -1 }

    public class EffectDef
    {
        public GameObject prefab;
        public EffectComponent prefabEffectComponent;
        public string prefabName;
        public VFXAttributes prefabVfxAttributes;
        public string spawnSoundEventName;
    }

    public static class EffectManager
    {
        // What was spawned, for reading (stand-in only).
        public static readonly List<(GameObject prefab, EffectData data)> spawnedEffects = new List<(GameObject, EffectData)>();

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            // Only records and logs the effect: no instance of the prefab is created and the
            // transmit flag is ignored, while the game spawns the effect and, when transmit is
            // set, sends it to clients.
            spawnedEffects.Add((effectPrefab, effectData));
            Debug.Log("Effect: " + effectPrefab.name + " at " + effectData.origin);
        }
    }

    public class EffectComponent : MonoBehaviour
    {
        public EffectIndex effectIndex = EffectIndex.Invalid;
        public bool applyScale, parentToReferencedTransform, positionAtReferencedTransform;
        public string soundName;
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Medium, Always }
        public VFXPriority vfxPriority;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        private float age;
        private void FixedUpdate() { age += Time.fixedDeltaTime; if (age >= duration) Destroy(gameObject); }
    }

    public class Tracer : MonoBehaviour { public float speed, length; }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public uint akId;
        public string eventName;
    }

    // On-hit item effects; this stand-in has no items, so there is nothing to proc.
    public class GlobalEventManager
    {
        public static readonly GlobalEventManager instance = new GlobalEventManager();
        public void OnHitEnemy(DamageInfo damageInfo, GameObject victim) { }
    }

    public class Language
    {
        public static string GetString(string token) => R2API.LanguageAPI.strings.TryGetValue(token, out var text) ? text : token;
    }

    public class DotController
    {
        public enum DotIndex { None = -1, Bleed, Burn, Helfire, PercentBurn, Poison, Blight, SuperBleed, Count }

        public class DotDef
        {
            public float interval, damageCoefficient;
            public BuffDef associatedBuff;
            public DamageColorIndex damageColorIndex;
            public bool resetTimerOnAdd;
        }
    }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab, displayPrefab;
        public string displayNameToken, descriptionToken;
    }

    // Named by a using directive in the plug-in only.
    public class BulletAttack { }
}

namespace RoR2.ContentManagement
{
    public class NamedAssetCollection<T> : IEnumerable<T>
    {
        private readonly List<T> assets = new List<T>();
        public void Add(T[] newAssets) => assets.AddRange(newAssets);
        public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ContentPack
    {
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<Skills.SkillDef> skillDefs = new NamedAssetCollection<Skills.SkillDef>();
        public NamedAssetCollection<Skills.SkillFamily> skillFamilies = new NamedAssetCollection<Skills.SkillFamily>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack src, ContentPack dest)
        {
            foreach (var field in typeof(ContentPack).GetFields())
            {
                var items = ((IEnumerable)field.GetValue(src)).Cast<object>().ToArray();
                var typed = Array.CreateInstance(field.FieldType.GetGenericArguments()[0], items.Length);
                Array.Copy(items, typed, items.Length);
                field.FieldType.GetMethod("Add").Invoke(field.GetValue(dest), new object[] { typed });
            }
        }
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public class LoadStaticContentAsyncArgs { public void ReportProgress(float progress) { } }
    public class GetContentPackAsyncArgs { public ContentPack output = new ContentPack(); public void ReportProgress(float progress) { } }
    public class FinalizeAsyncArgs { public void ReportProgress(float progress) { } }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider contentPackProvider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;

        public static SurvivorDef[] survivorDefs = new SurvivorDef[0];
        public static GameObject[] bodyPrefabs = new GameObject[0];
        public static BuffDef[] buffDefs = new BuffDef[0];
        public static GameObject[] projectilePrefabs = new GameObject[0];
        public static Type[] entityStateTypes = new Type[0];
        public static Skills.SkillDef[] skillDefs = new Skills.SkillDef[0];
        public static EffectDef[] effectDefs = new EffectDef[0];
        public static NetworkSoundEventDef[] networkSoundEventDefs = new NetworkSoundEventDef[0];

        // The game's content load after the plug-ins (stand-in only): runs each provider's steps and fills the catalogs.
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            foreach (var provider in providers)
            {
                var args = new GetContentPackAsyncArgs();
                Drain(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                Drain(provider.GenerateContentPackAsync(args));
                Drain(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                var pack = args.output;
                survivorDefs = survivorDefs.Concat(pack.survivorDefs).ToArray();
                bodyPrefabs = bodyPrefabs.Concat(pack.bodyPrefabs).ToArray();
                buffDefs = buffDefs.Concat(pack.buffDefs).ToArray();
                projectilePrefabs = projectilePrefabs.Concat(pack.projectilePrefabs).ToArray();
                entityStateTypes = entityStateTypes.Concat(pack.entityStateTypes).ToArray();
                skillDefs = skillDefs.Concat(pack.skillDefs).ToArray();
                effectDefs = effectDefs.Concat(pack.effectDefs).ToArray();
                networkSoundEventDefs = networkSoundEventDefs.Concat(pack.networkSoundEventDefs).ToArray();
            }
            for (int i = 0; i < buffDefs.Length; i++) buffDefs[i].buffIndex = (BuffIndex)i;
            BuffCatalog.buffDefs = buffDefs;
        }

        private static void Drain(IEnumerator steps)
        {
            while (steps.MoveNext()) if (steps.Current is IEnumerator inner) Drain(inner);
        }
    }
}

// The namespaces below are named in using directives only; each gets one small type.
namespace RoR2.Navigation
{
    public class NodeGraph : ScriptableObject { }
}

namespace RoR2.Networking
{
    public class NetworkManagerSystem { }
}
