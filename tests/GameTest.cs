/*
 * Shared xunit base for the Medic tests. The static constructor runs once: it marks the server
 * active, adds the plug-in component to a new object, loads game content, and looks up the Medic
 * survivor by its body's name token. Each test instance clears the recorded sound events and
 * spawned effects, so counts start at zero for that test. The spawn helpers record every object
 * they create, and Dispose destroys those objects and steps once before the next test. Parallel
 * test runs are switched off because this static and recorded state is shared by every test.
 */
using System;
using System.Collections.Generic;
using RoR2;
using RoR2.ContentManagement;
using TF2MedicMod;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TF2MedicMod.Tests
{
    // Loads the plug-in once, as the chainloader and the game's content load do, and spawns bodies per test.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Objects destroyed in Dispose. Only objects passed through Track end up here.
        /// </summary>
        private readonly List<GameObject> spawned = new List<GameObject>();
        protected static readonly SurvivorDef Survivor;

        static GameTest()
        {
            // Set before the plug-in is added and content loads, so everything that runs
            // afterwards sees an active server.
            NetworkServer.active = true;
            new GameObject("BepInEx_Manager").AddComponent<TF2MedicPlugin>();
            ContentManager.LoadContent();
            // Array.Find yields null when no survivor body carries this token, and LoadTests
            // asserts against that.
            Survivor = Array.Find(ContentManager.survivorDefs, s => s.bodyPrefab.GetComponent<CharacterBody>().baseNameToken == "SYTAVIO_TF2MEDIC_BODY_NAME");
        }

        protected GameTest()
        {
            AkSoundEngine.postedEvents.Clear();
            EffectManager.spawnedEffects.Clear();
        }

        protected CharacterBody SpawnMedic(Vector3 position)
        {
            // The master object is tracked as well as the spawned body, so both are destroyed
            // after the test.
            var master = Track(new GameObject("MedicMaster")).AddComponent<CharacterMaster>();
            master.bodyPrefab = Survivor.bodyPrefab;
            return Track(master.SpawnBody(position, Quaternion.identity).gameObject).GetComponent<CharacterBody>();
        }

        protected CharacterBody Spawn(TeamIndex team, Vector3 position)
        {
            // Every non-Medic body is a Commando instance with its team overwritten. The tests'
            // 110 health and barrier figures come from this body.
            var prefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            var body = Track(Object.Instantiate(prefab, position, Quaternion.identity)).GetComponent<CharacterBody>();
            body.teamComponent.teamIndex = team;
            return body;
        }

        protected GameObject Track(GameObject gameObject)
        {
            spawned.Add(gameObject);
            return gameObject;
        }

        protected static void Aim(CharacterBody medic, Vector3 at) => medic.inputBank.aimDirection = (at - medic.inputBank.aimOrigin).normalized;

        /// <summary>
        /// Holds the button for exactly one step and then releases it, so skills see a single short
        /// press.
        /// </summary>
        protected static void Press(ref InputBankTest.ButtonState button)
        {
            button.down = true;
            Engine.Step(1);
            button.down = false;
        }

        protected static void Hit(CharacterBody victim, float damage, GameObject attacker = null) =>
            victim.healthComponent.TakeDamage(new DamageInfo { damage = damage, attacker = attacker, position = victim.corePosition });

        /// <summary>
        /// Counts only events posted since this test began, because the constructor clears the
        /// list.
        /// </summary>
        protected static int Played(string eventName) => AkSoundEngine.postedEvents.FindAll(e => e.eventName == eventName).Count;

        public void Dispose()
        {
            foreach (var gameObject in spawned) Object.Destroy(gameObject);
            // One step after destroying, so the removals take effect before the next test spawns
            // anything.
            Engine.Step(1);
        }
    }
}
