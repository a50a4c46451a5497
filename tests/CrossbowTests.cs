/*
 * Tests the medic's crossbow bolt by stepping the engine: most cases spawn the medic and bodies
 * along a line, fire skill2 through Shoot, then check health, buff stacks, Played counts and
 * effects, while the trail case instantiates the bolt prefab itself. Upper bounds a little above
 * the exact figure leave room for regeneration.
 */
using R2API.Networking;
using RoR2;
using RoR2.Projectile;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Modules;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace TF2MedicMod.Tests
{
    public class CrossbowTests : GameTest
    {
        /// <summary>
        /// Aims at the target's core position, presses skill2 and runs the given fixed steps;
        /// returning the target lets a call spawn and shoot in one expression.
        /// </summary>
        private CharacterBody Shoot(CharacterBody medic, CharacterBody target, int steps)
        {
            Aim(medic, target.corePosition);
            Press(ref medic.inputBank.skill2);
            Engine.Step(steps);
            return target;
        }

        [Fact]
        public void BoltHealsTheFirstAllyOnItsPathByOrb()
        {
            var medic = SpawnMedic(Vector3.zero);
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 20));
            var behind = Spawn(TeamIndex.Monster, new Vector3(0, 0, 40));
            // One step runs Start on the new bodies before the hit and the shot.
            Engine.Step(1);
            Hit(ally, 100);
            // Ally is now near 10 of 110; after 14 steps the hit sound has played but health has
            // not risen, so the heal lands later.
            Shoot(medic, ally, 14);
            Assert.Equal(1, Played("CrossbowShoot"));
            Assert.Equal(1, Played("CrossbowHitAlly"));
            Assert.InRange(ally.healthComponent.health, 10f, 10.4f);
            Engine.Step(10);
            // 2 x 12 damage x Lerp(1, 10, 20 / 100) = 67.2, plus regen.
            Assert.InRange(ally.healthComponent.health, 77.4f, 77.8f);
            // The monster further along the same line is untouched, so the bolt stops at the ally.
            Assert.Equal(110f, behind.healthComponent.health);
            Engine.Step(10);
            Assert.Equal(1, Played("SyringeReload"));
        }

        [Fact]
        public void FullAllyIsHealedWithoutTheHitSound()
        {
            var medic = SpawnMedic(Vector3.zero);
            // Full-health ally; 30 steps is more than the 14 a bolt needed to reach 20 units
            // above.
            Shoot(medic, Spawn(TeamIndex.Player, new Vector3(0, 0, 20)), 30);
            Assert.Equal(0, Played("CrossbowHitAlly"));
        }

        [Fact]
        public void EnemyHitDetonatesExperimentalTreatmentOnce()
        {
            var medic = SpawnMedic(Vector3.zero);
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, 0, 20));
            var nearby = Spawn(TeamIndex.Monster, new Vector3(5, 0, 20));
            var ally = Spawn(TeamIndex.Player, new Vector3(-5, 0, 20));
            Engine.Step(1);
            // Enemy left at 50 of 110 before three treatment stacks go on.
            Hit(enemy, 60);
            NetworkingHelpers.ApplyBuff(enemy, Buffs.experimentalTreatmentDebuff.buffIndex, 3, -1f);
            Shoot(medic, enemy, 14);
            Assert.Equal(1, Played("CrossbowHitEnemy"));
            // Blast 3 x 2 x 60 missing / 100 = 3.6, then the bolt 12 x Lerp(1, 10, 0.2) = 33.6.
            Assert.InRange(enemy.healthComponent.health, 50f - 37.2f, 50f - 37.2f + 0.4f);
            // Nearby, 5 units from the enemy, takes only the 3.6 blast: 110 - 3.6 = 106.4.
            Assert.InRange(nearby.healthComponent.health, 106.4f - 0.01f, 106.4f + 0.4f);
            Assert.Equal(110f, ally.healthComponent.health);
            Assert.Equal(0, enemy.GetBuffCount(Buffs.experimentalTreatmentDebuff));
            Assert.Contains(EffectManager.spawnedEffects, e => e.prefab == HealthComponent.AssetReferences.pulverizedEffectPrefab);

            // Later steps may only add regeneration and the hit sound stays at 1, so blast and
            // bolt act once.
            float after = enemy.healthComponent.health;
            Engine.Step(50);
            Assert.InRange(enemy.healthComponent.health, after, after + 1.1f);
            Assert.Equal(1, Played("CrossbowHitEnemy"));
        }

        [Fact]
        public void DamageGrowsWithDistanceUpToAHundredUnits()
        {
            var medic = SpawnMedic(Vector3.zero);
            var near = Shoot(medic, Spawn(TeamIndex.Monster, new Vector3(0, 0, 50)), 60);
            // At 50 units: 12 x Lerp(1, 10, 0.5) = 66.
            Assert.InRange(near.healthComponent.health, 110f - 66f, 110f - 66f + 1.3f);

            var far = Spawn(TeamIndex.Monster, new Vector3(150, 0, 0));
            // Raised to 300 so the 120 damage below fits inside a body that has only 110.
            far.baseMaxHealth = 300;
            far.RecalculateStats();
            far.healthComponent.health = 300;
            Shoot(medic, far, 60);
            // At 150 units Lerp(1, 10, 1.5) clamps to 10, so 12 x 10 = 120, the same as at 100.
            Assert.InRange(far.healthComponent.health, 300f - 120f, 300f - 120f + 1.3f);
        }

        [Fact]
        public void RejectedBoltKeepsTheStacks()
        {
            var medic = SpawnMedic(Vector3.zero);
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, 0, 20));
            Engine.Step(1);
            NetworkingHelpers.ApplyBuff(enemy, Buffs.uberBuff.buffIndex, 1, -1f);
            NetworkingHelpers.ApplyBuff(enemy, Buffs.experimentalTreatmentDebuff.buffIndex, 3, -1f);
            Shoot(medic, enemy, 20);
            Assert.Equal(3, enemy.GetBuffCount(Buffs.experimentalTreatmentDebuff));
            Assert.Equal(110f, enemy.healthComponent.health);
        }

        [Fact]
        public void HealTrailPlaysInFlightAndStopsOnceStuck()
        {
            var medic = SpawnMedic(Vector3.zero);
            Spawn(TeamIndex.Monster, new Vector3(0, 0, 30));
            // Spawned straight from the prefab at the origin facing +z, toward the monster 30
            // units ahead.
            var bolt = Track(Object.Instantiate(Projectiles.boltPrefab, Vector3.zero, Quaternion.LookRotation(Vector3.forward)));
            bolt.GetComponent<ProjectileController>().owner = medic.gameObject;
            var trails = bolt.GetComponentsInChildren<TrailMovementTracker>();
            Assert.NotEmpty(trails);
            Engine.Step(3);
            Assert.All(trails, t => Assert.True(t.particleSys.isPlaying));
            Engine.Step(12);
            Assert.True(bolt.GetComponent<ProjectileStickOnImpact>().stuck);
            Assert.All(trails, t => Assert.False(t.particleSys.isPlaying));
        }
    }
}
