/*
 * Gathers the plug-in's content in static lists and hands it to the game's content manager as one
 * content pack. Initialize subscribes to collectContentPackProviders, so it has to run before the
 * game collects providers. The game then calls LoadStaticContentAsync, which copies every list
 * into the pack, and GenerateContentPackAsync, which copies that pack into the game's output.
 * Anything added to the lists after LoadStaticContentAsync has run is not copied into the pack.
 */
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TF2MedicMod.Modules
{
    /// <summary>
    /// Hands everything collected in Content to the game as this plug-in's content pack.
    /// </summary>
    internal class ContentPacks : IContentPackProvider
    {
        /// <summary>
        /// Filled once by LoadStaticContentAsync, then copied out whenever the game asks for the
        /// pack.
        /// </summary>
        internal ContentPack contentPack = new ContentPack();
        /// <summary>
        /// The game tells providers apart by this identifier, so it takes the plug-in's MODUID.
        /// </summary>
        public string identifier => TF2MedicPlugin.MODUID;

        public void Initialize()
        {
            // Each call adds another handler, so the provider is offered to the game once per
            // call.
            ContentManager.collectContentPackProviders += ContentManager_collectContentPackProviders;
        }

        private void ContentManager_collectContentPackProviders(ContentManager.AddContentPackProviderDelegate addContentPackProvider)
        {
            addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            // ToArray takes a snapshot of each list at load time. An empty list adds an empty
            // array.
            contentPack.bodyPrefabs.Add(Content.bodyPrefabs.ToArray());
            contentPack.survivorDefs.Add(Content.survivorDefs.ToArray());
            contentPack.buffDefs.Add(Content.buffDefs.ToArray());
            contentPack.projectilePrefabs.Add(Content.projectilePrefabs.ToArray());
            contentPack.entityStateTypes.Add(Content.entityStates.ToArray());
            contentPack.skillDefs.Add(Content.skillDefs.ToArray());
            contentPack.skillFamilies.Add(Content.skillFamilies.ToArray());
            contentPack.effectDefs.Add(Content.effectDefs.ToArray());
            contentPack.networkSoundEventDefs.Add(Content.networkSoundEventDefs.ToArray());

            // All the work is done synchronously, so the coroutine reports full progress and ends
            // on its first step.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // Copies the pack built above into the game's output instead of handing over this
            // instance.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            // Nothing is left to do after loading, so this only reports completion.
            args.ReportProgress(1f);
            yield break;
        }
    }

    /// <summary>
    /// Collects the plug-in's content until the game asks for the content pack.
    /// </summary>
    internal static class Content
    {
        /// <summary>
        /// These lists live for the whole process and have no duplicate check, so adding the same
        /// object twice puts it into the pack twice.
        /// </summary>
        internal static List<GameObject> bodyPrefabs = new List<GameObject>();
        internal static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        internal static List<BuffDef> buffDefs = new List<BuffDef>();
        internal static List<GameObject> projectilePrefabs = new List<GameObject>();
        internal static List<Type> entityStates = new List<Type>();
        internal static List<SkillDef> skillDefs = new List<SkillDef>();
        internal static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        internal static List<EffectDef> effectDefs = new List<EffectDef>();
        internal static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        internal static void AddCharacterBodyPrefab(GameObject bprefab) => bodyPrefabs.Add(bprefab);
        internal static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
        internal static void AddBuffDef(BuffDef buffDef) => buffDefs.Add(buffDef);
        internal static void AddProjectilePrefab(GameObject projectilePrefab) => projectilePrefabs.Add(projectilePrefab);
        internal static void AddEntityState(Type entityState) => entityStates.Add(entityState);
        internal static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
        internal static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);
        internal static void AddEffectDef(EffectDef effectDef) => effectDefs.Add(effectDef);
        internal static void AddNetworkSoundEventDef(NetworkSoundEventDef networkSoundEventDef) => networkSoundEventDefs.Add(networkSoundEventDef);
    }
}
