/*
 * Loads the mod's embedded asset bundle and sound bank, and offers helpers that build and register
 * game content from them. Initialize runs the loads in order. LoadAssetBundle also caches the
 * bundle's asset names, which LoadEffect searches before it loads anything, so effects can be
 * found only after the bundle has loaded. New effect prefabs and network sound events are handed
 * to Content for registration. The remaining helpers load survivor models, icons and crosshairs,
 * or prepare renderers for a character model.
 */
using System;
using System.Reflection;
using UnityEngine;
using R2API;
using RoR2;

using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using R2API.Networking;

namespace TF2MedicMod.Modules
{
    internal static class Assets
    {
        private const string assetbundleName = "medicassets";
        private const string csProjName = "TF2MedicMod";
        /// <summary>
        /// Set once by LoadAssetBundle; later calls keep the existing bundle.
        /// </summary>
        internal static AssetBundle mainAssetBundle;



        internal static NetworkSoundEventDef swordHitSoundEvent;

        internal static Shader hotpoo = LegacyResourcesAPI.Load<Shader>("Shaders/Deferred/HGStandard");
        /// <summary>
        /// Empty until the bundle loads, so LoadEffect reports every effect as missing before then
        /// or if loading fails.
        /// </summary>
        private static string[] assetNames = new string[0];

        internal static Material commandoMat;

        internal static void Initialize()
        {
            LoadAssetBundle();
            LoadSoundbank();
            PopulateAssets();
        }

        internal static void LoadAssetBundle()
        {
            if (mainAssetBundle == null)
            {
                // The embedded resource name is the project namespace plus the bundle name.
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TF2MedicMod." + assetbundleName))
                {
                    mainAssetBundle = AssetBundle.LoadFromStream(assetStream);
                }
            }

            if (mainAssetBundle == null)
            {
                Log.Error("Failed to load assetbundle. Make sure your assetbundle name is setup correctly");
                return;
            }
            // Cached for the substring lookup in LoadEffect.
            assetNames = mainAssetBundle.GetAllAssetNames();
        }

        internal static void LoadSoundbank()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("TF2MedicMod.TF2MedicSounds.bnk"))
            {
                // The whole bank is read into one buffer sized to the stream and added to
                // SoundAPI's bank list.
                var bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                SoundAPI.SoundBanks.Add(bytes);
            }
        }

        internal static void PopulateAssets()
        {
            // Only checks that the bundle exists; a missing bundle is logged here as well as in
            // LoadAssetBundle.
            if (!mainAssetBundle)
            {
                Log.Error("There is no AssetBundle to load assets from.");
                return;
            }
        }

      

        private static GameObject CreateTracer(string originalTracerName, string newTracerName)
        {
            // Returns null before any clone is made when the named game tracer doesn't exist.
            if (LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/" + originalTracerName) == null) return null;
            GameObject newTracer = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/" + originalTracerName), newTracerName);
            // Each component is added only if the clone lacks it, so existing settings are kept.
            if (!newTracer.GetComponent<EffectComponent>()) newTracer.AddComponent<EffectComponent>();
            if (!newTracer.GetComponent<VFXAttributes>()) newTracer.AddComponent<VFXAttributes>();
            if (!newTracer.GetComponent<NetworkIdentity>()) newTracer.AddComponent<NetworkIdentity>();
            // Every tracer made here gets speed 250 and length 50, whatever the source tracer
            // used.
            newTracer.GetComponent<Tracer>().speed = 250f;
            newTracer.GetComponent<Tracer>().length = 50f;

            AddNewEffectDef(newTracer);

            return newTracer;
        }

        internal static NetworkSoundEventDef CreateNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef networkSoundEventDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            // The Wwise id is derived from the event name, so both fields refer to the same event.
            networkSoundEventDef.akId = AkSoundEngine.GetIDFromString(eventName);
            networkSoundEventDef.eventName = eventName;

            Content.AddNetworkSoundEventDef(networkSoundEventDef);

            return networkSoundEventDef;
        }

        internal static void ConvertAllRenderersToHopooShader(GameObject objectToConvert)
        {
            if (!objectToConvert) return;

            foreach (Renderer i in objectToConvert.GetComponentsInChildren<Renderer>())
            {
                // Null renderers and renderers without a material are skipped, so those parts stay
                // unchanged.
                if (!i) continue;
                if (!i.material) continue;

                Materials.SetHopooMaterial(i.material);
            }
        }

        internal static CharacterModel.RendererInfo[] SetupRendererInfos(GameObject obj)
        {
            // Only MeshRenderer components are gathered, so skinned renderers get no entry. Each
            // entry casts shadows and accepts overlays.
            MeshRenderer[] mr = obj.GetComponentsInChildren<MeshRenderer>();
            CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[mr.Length];

            for (int i = 0; i < mr.Length; i++)
            {
                rendererInfos[i] = new CharacterModel.RendererInfo
                {
                    defaultMaterial = mr[i].material,
                    renderer = mr[i],
                    defaultShadowCastingMode = ShadowCastingMode.On,
                    ignoreOverlays = false
                };
            }

            return rendererInfos;
        }

        public static GameObject LoadSurvivorModel(string modelName)
        {
            var model = mainAssetBundle.LoadAsset<GameObject>(modelName);
            if (model == null)
            {
                Log.Error("Trying to load a null model- check to see if the name in your code matches the name of the object in Unity");
                return null;
            }
            // The clone keeps the model's name and is not registered for networking.
            return PrefabAPI.InstantiateClone(model, model.name, false);
        }

        internal static Texture LoadCharacterIconGeneric(string characterName)
        {
            // For the character name Medic, this loads texMedicIcon.
            return mainAssetBundle.LoadAsset<Texture>("tex" + characterName + "Icon");
        }

        internal static GameObject LoadCrosshair(string crosshairName)
        {
            // Unknown names fall back to the standard crosshair; Huntress, for example, is looked
            // up as Prefabs/Crosshair/HuntressCrosshair.
            if (LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair") == null) return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/StandardCrosshair");

            return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
        }

        private static GameObject LoadEffect(string resourceName)
        {
            // The short overloads fill in no sound and no parenting.
            return LoadEffect(resourceName, "", false);
        }

        private static GameObject LoadEffect(string resourceName, string soundName)
        {
            return LoadEffect(resourceName, soundName, false);
        }

        private static GameObject LoadEffect(string resourceName, bool parentToTransform)
        {
            return LoadEffect(resourceName, "", parentToTransform);
        }

        private static GameObject LoadEffect(string resourceName, string soundName, bool parentToTransform)
        {
            bool flag = false;

            for (int i = 0; i < assetNames.Length; i++)
            {
                // Matching is a substring test of the lowercased name against the cached lowercase
                // asset paths, so the name only needs to appear somewhere in a path.
                if (assetNames[i].Contains(resourceName.ToLowerInvariant()))
                {
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                Log.Error("Failed to load effect: " + resourceName + " because it does not exist in the AssetBundle");
                return null;
            }

            var newEffect = mainAssetBundle.LoadAsset<GameObject>(resourceName);
            // The effect is removed 12 seconds after spawning and always passes the VFX priority
            // check. It is positioned at the transform the effect data refers to, and optionally
            // parented to it.
            newEffect.AddComponent<DestroyOnTimer>().duration = 12;
            newEffect.AddComponent<NetworkIdentity>();
            newEffect.AddComponent<VFXAttributes>().vfxPriority = VFXAttributes.VFXPriority.Always;
            var effect = newEffect.AddComponent<EffectComponent>();
            effect.applyScale = false;
            effect.effectIndex = EffectIndex.Invalid;
            effect.parentToReferencedTransform = parentToTransform;
            effect.positionAtReferencedTransform = true;
            effect.soundName = soundName;

            AddNewEffectDef(newEffect, soundName);

            return newEffect;
        }

        private static void AddNewEffectDef(GameObject effectPrefab)
        {
            AddNewEffectDef(effectPrefab, "");
        }

        private static void AddNewEffectDef(GameObject effectPrefab, string soundName)
        {
            // The def takes the prefab's EffectComponent and VFXAttributes as found, so those must
            // be added before this is called, as CreateTracer and LoadEffect do.
            EffectDef newEffectDef = new EffectDef();
            newEffectDef.prefab = effectPrefab;
            newEffectDef.prefabEffectComponent = effectPrefab.GetComponent<EffectComponent>();
            newEffectDef.prefabName = effectPrefab.name;
            newEffectDef.prefabVfxAttributes = effectPrefab.GetComponent<VFXAttributes>();
            newEffectDef.spawnSoundEventName = soundName;

            Content.AddEffectDef(newEffectDef);
        }
    }
}
