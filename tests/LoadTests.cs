/*
 * Checks what loading the plug-in produces. The Medic survivor is found and named, ten buffs
 * exist, each of the four skill slots starts the expected entity state, and both projectile
 * prefabs are registered. Turning the config entry off stops Initialize from adding a survivor and
 * is written to the config file. The character-select display posts its menu sound on itself, and
 * the four controller components appear on Medic bodies only.
 */
using System.Linq;
using RoR2;
using RoR2.ContentManagement;
using TF2MedicMod.Modules;
using TF2MedicMod.Modules.Survivors;
using TF2MedicMod.SkillStates;
using UnityEngine;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class LoadTests : GameTest
    {
        [Fact]
        public void AwakeAndContentLoadPutMedicInTheGame()
        {
            Assert.NotNull(Survivor);
            Assert.Equal("Medic", Language.GetString(Survivor.displayNameToken));
            Assert.Equal(10, ContentManager.buffDefs.Length);
            var skills = Survivor.bodyPrefab.GetComponent<SkillLocator>();
            Assert.Equal(typeof(Medigun), skills.primary.skillDef.activationState.stateType);
            Assert.Equal(typeof(CrossbowShoot), skills.secondary.skillDef.activationState.stateType);
            Assert.Equal(typeof(MediShield), skills.utility.skillDef.activationState.stateType);
            Assert.Equal(typeof(UseUber), skills.special.skillDef.activationState.stateType);
            Assert.Contains(Projectiles.boltPrefab, ContentManager.projectilePrefabs);
            Assert.Contains(Projectiles.medicShieldPrefab, ContentManager.projectilePrefabs);
        }

        [Fact]
        public void DisabledInTheConfigMedicAddsNoSurvivor()
        {
            // The entry is switched off and restored in finally, so the shared static content
            // keeps Medic enabled for later tests even when an assertion here fails.
            var entry = Config.CharacterEnableConfig("Medic");
            int survivors = Modules.Content.survivorDefs.Count;
            entry.Value = false;
            try
            {
                // Initialize runs again with the entry off. The survivor count must stay where it
                // was, so nothing is added.
                new Medic().Initialize();
                Assert.Equal(survivors, Modules.Content.survivorDefs.Count);
                // Reads the file from disk, so this passes only if setting Value has already saved
                // the config.
                Assert.Contains("Enable Medic = False", System.IO.File.ReadAllText(TF2MedicPlugin.instance.Config.ConfigFilePath));
            }
            finally
            {
                entry.Value = true;
            }
        }

        [Fact]
        public void CharacterSelectDisplayPlaysTheMenuNote()
        {
            // Instantiating the display prefab alone must post the sound, with the event tied to
            // that display object.
            var display = Track(Object.Instantiate(Survivor.displayPrefab));
            Assert.Contains(AkSoundEngine.postedEvents, e => e.eventName == "MedicMenuNote" && e.gameObject == display);
        }

        [Fact]
        public void OnlyMedicGetsTheControllers()
        {
            var medic = SpawnMedic(Vector3.zero);
            // A Commando on the Medic's own team is the control case: sharing the team must not
            // give it any of these components.
            var other = Spawn(TeamIndex.Player, Vector3.one);
            foreach (var type in new[] { typeof(PatientTracker), typeof(Content.Controllers.OutOfCombatController), typeof(Content.Controllers.MedicHealController), typeof(Content.Controllers.MedicShieldController) })
            {
                Assert.NotNull(medic.GetComponent(type));
                Assert.Null(other.GetComponent(type));
            }
        }
    }
}
