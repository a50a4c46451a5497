/*
 * Covers the Medic's passive effects. These are the out-of-combat regen tiers he climbs while not
 * hit and loses on a hit, doubled regen and aftercare barrier decay while beaming an ally, and
 * experimental treatment stacks from hits dealt by the patient. The armor buff and the patient
 * tracker's choice of target and indicator are covered too. Expected regen is written as 1 plus a
 * tier bonus of 1.1, 1.65 or 2.2.
 */
using System.Reflection;
using R2API.Networking;
using RoR2;
using TF2MedicMod.Modules;
using UnityEngine;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class PassiveTests : GameTest
    {
        [Fact]
        public void OutOfCombatRegenClimbsATierEverySevenSeconds()
        {
            var medic = SpawnMedic(Vector3.zero);
            Engine.Step(1);
            Assert.True(medic.HasBuff(Buffs.lightCombatHealBuff));
            Assert.Equal(1f + 1.1f, medic.regen, 3);
            // At 2.1 regen, 50 steps raise health from 50 to about 52.1, which ties 50 steps to
            // one second.
            medic.healthComponent.health = 50;
            Engine.Step(50);
            Assert.InRange(medic.healthComponent.health, 52f, 52.2f);
            // At 361 steps, just over seven seconds, the tier climbs to medium. At 721 it is
            // heavy, and medium is removed rather than kept alongside.
            Engine.Step(310);
            Assert.True(medic.HasBuff(Buffs.mediumCombatHealBuff));
            Assert.Equal(1f + 1.65f, medic.regen, 3);
            Engine.Step(360);
            Assert.True(medic.HasBuff(Buffs.heavyCombatHealBuff));
            Assert.False(medic.HasBuff(Buffs.mediumCombatHealBuff));
            Assert.Equal(1f + 2.2f, medic.regen, 3);
        }

        [Fact]
        public void HitPutsTheTierBackToLightAndRestartsTheWait()
        {
            var medic = SpawnMedic(Vector3.zero);
            Engine.Step(721);
            // The hit comes while the heavy tier is active and must drop it straight back to
            // light.
            Hit(medic, 10);
            Assert.True(medic.HasBuff(Buffs.lightCombatHealBuff));
            Assert.False(medic.HasBuff(Buffs.heavyCombatHealBuff));
            // 340 steps after the hit the tier is still light, and by 360 it is medium, so the
            // seven-second wait restarts from the hit.
            Engine.Step(340);
            Assert.True(medic.HasBuff(Buffs.lightCombatHealBuff));
            Engine.Step(20);
            Assert.True(medic.HasBuff(Buffs.mediumCombatHealBuff));
        }

        [Fact]
        public void BeamingAnAllyDoublesRegenAndGivesItAftercare()
        {
            var medic = SpawnMedic(Vector3.zero);
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 10));
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, 0, -10));
            Engine.Step(1);
            Aim(medic, ally.corePosition);
            medic.inputBank.skill1.down = true;
            Engine.Step(12);
            // Regen 4.2 = 2 × (1 + 1.1): the light tier regen is doubled while beaming. The beamed
            // ally decays barrier at 1.5, while the enemy keeps the usual rate, asserted as
            // 110/30.
            Assert.Equal(2f * 2.1f, medic.regen, 3);
            Assert.Equal(1.5f, ally.barrierDecayRate);
            Assert.Equal(110f / 30f, enemy.barrierDecayRate, 3);

            // Each hit from the patient adds one stack, giving two. A hit on the patient from the
            // enemy adds none to the patient.
            Hit(enemy, 5, ally.gameObject);
            Hit(enemy, 5, ally.gameObject);
            Assert.Equal(2, enemy.GetBuffCount(Buffs.experimentalTreatmentDebuff));
            Hit(ally, 5, enemy.gameObject);
            Assert.Equal(0, ally.GetBuffCount(Buffs.experimentalTreatmentDebuff));
        }

        [Fact]
        public void ArmorBuffAddsThreeHundredArmor()
        {
            var body = Spawn(TeamIndex.Player, Vector3.zero);
            // Armor 300 turns 100 damage into 100 × 100 / (100 + 300) = 25, leaving 85 health.
            NetworkingHelpers.ApplyBuff(body, Buffs.armorBuff.buffIndex, 1, -1f);
            Assert.Equal(300f, body.armor);
            Hit(body, 100);
            Assert.Equal(110f - 25f, body.healthComponent.health, 3);
        }

        [Fact]
        public void TrackerFindsTheNearestBodyInAim()
        {
            var medic = SpawnMedic(Vector3.zero);
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 10));
            // A second ally stands behind the first along the same line, so the tracker must pick
            // the nearer one.
            Spawn(TeamIndex.Player, new Vector3(0, 0, 20));
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, 0, -10));
            Spawn(TeamIndex.Monster, new Vector3(35, 0, 0));
            var tracker = medic.GetComponent<PatientTracker>();
            // Reads the tracker's private indicator fields by reflection and returns the transform
            // each one points at, or null.
            Transform Indicated(string field) => ((Indicator)typeof(PatientTracker).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tracker)).targetTransform;

            Aim(medic, ally.corePosition);
            Engine.Step(6);
            Assert.Equal(ally.mainHurtBox, tracker.GetTrackingTarget());
            Assert.Equal(ally.mainHurtBox.transform, Indicated("friendIndicator"));
            Assert.Null(Indicated("enemyIndicator"));

            // Turning the aim to the enemy moves the mark to the enemy indicator and clears the
            // friend indicator.
            Aim(medic, enemy.corePosition);
            Engine.Step(6);
            Assert.Equal(enemy.mainHurtBox, tracker.GetTrackingTarget());
            Assert.Equal(enemy.mainHurtBox.transform, Indicated("enemyIndicator"));
            Assert.Null(Indicated("friendIndicator"));

            // Even with a monster 35 units along the new aim, no target is returned.
            medic.inputBank.aimDirection = Vector3.right;
            Engine.Step(6);
            Assert.Null(tracker.GetTrackingTarget());
        }
    }
}
