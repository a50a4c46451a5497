/*
 * Exercises the uber special, whose charge is the special skill's stock from 0 to 100.
 * ChargedMedic spawns a Medic, steps once and sets the stock to 100. The tests check that
 * activation needs full stock. They check that uber makes the Medic and his beam target reject
 * damage, shown by damage-rejected effects and an overlay. They also measure how fast the stock
 * drains, how long uber lasts once it is empty, and that a rejected hit changes neither barrier,
 * health nor the regen tier.
 */
using System.Linq;
using RoR2;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Modules;
using UnityEngine;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class UberTests : GameTest
    {
        private static bool HasUberOverlay(CharacterBody body) =>
            body.modelLocator.modelTransform.GetComponent<CharacterModel>().currentOverlays.Any(m => m.name == "matUber");

        private CharacterBody ChargedMedic()
        {
            var medic = SpawnMedic(Vector3.zero);
            Engine.Step(1);
            medic.skillLocator.special.stock = 100;
            return medic;
        }

        [Fact]
        public void FullChargeMakesMedicAndHisPatientRejectDamageWhileItDrains()
        {
            var medic = ChargedMedic();
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 10));
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, 0, -10));
            Aim(medic, ally.corePosition);
            medic.inputBank.skill1.down = true;
            // The beam is held for two steps before the press. Within 12 more steps the beamed
            // ally gets the uber buff too.
            Engine.Step(2);
            Press(ref medic.inputBank.skill4);
            Engine.Step(1);
            Assert.True(medic.HasBuff(Buffs.isUberingBuff));
            Assert.Equal(1, Played("UberActivated"));
            Engine.Step(12);
            Assert.True(ally.HasBuff(Buffs.uberBuff));

            // Both 50-damage hits are rejected. Health stays at 110 and exactly one rejected
            // effect is spawned per hit.
            Hit(medic, 50, enemy.gameObject);
            Hit(ally, 50, enemy.gameObject);
            Assert.Equal(110f, medic.healthComponent.health);
            Assert.Equal(110f, ally.healthComponent.health);
            Assert.Equal(2, EffectManager.spawnedEffects.Count(e => e.prefab == HealthComponent.AssetReferences.damageRejectedPrefab));
            Assert.True(HasUberOverlay(medic));
            Assert.True(HasUberOverlay(ally));

            // 620 steps, about 12 seconds at roughly 10 a second, empty the stock. Uber ends
            // within 80 more steps, and the ally's buff, both overlays and the overlay controller
            // within 80 after that.
            Engine.Step(620);
            Assert.Equal(0, medic.skillLocator.special.stock);
            Engine.Step(80);
            Assert.False(medic.HasBuff(Buffs.isUberingBuff));
            Assert.True(Played("UberDeactivated") >= 1);
            Engine.Step(80);
            Assert.False(ally.HasBuff(Buffs.uberBuff));
            Assert.False(HasUberOverlay(medic));
            Assert.False(HasUberOverlay(ally));
            Assert.Null(medic.GetComponent<UberChargeOverlayController>());
        }

        [Fact]
        public void NoUberUnderFullCharge()
        {
            var medic = ChargedMedic();
            // One short of full, the press must neither start uber nor play its sound.
            medic.skillLocator.special.stock = 99;
            Press(ref medic.inputBank.skill4);
            Engine.Step(1);
            Assert.False(medic.HasBuff(Buffs.isUberingBuff));
            Assert.Equal(0, Played("UberActivated"));
        }

        [Fact]
        public void ChargeDrainsAboutTenASecondThenUberLastsOneAndAHalfSeconds()
        {
            var medic = ChargedMedic();
            Press(ref medic.inputBank.skill4);
            Engine.Step(50);
            // Fifty steps, one second, drain about 8 to 10 of the 100.
            Assert.InRange(medic.skillLocator.special.stock, 90, 92);

            // Stock 1 is empty after 6 steps. Uber is still on at 76 steps and off by 86, about
            // 1.5 seconds after emptying, with one deactivation sound.
            medic.skillLocator.special.stock = 1;
            Engine.Step(6);
            Assert.Equal(0, medic.skillLocator.special.stock);
            Engine.Step(70);
            Assert.True(medic.HasBuff(Buffs.isUberingBuff));
            Engine.Step(10);
            Assert.False(medic.HasBuff(Buffs.isUberingBuff));
            Assert.Equal(1, Played("UberDeactivated"));
        }

        [Fact]
        public void RejectedHitLeavesTheOutOfCombatTier()
        {
            var medic = ChargedMedic();
            // 361 steps put the Medic in the medium tier before uber starts.
            Engine.Step(360);
            Assert.True(medic.HasBuff(Buffs.mediumCombatHealBuff));
            Press(ref medic.inputBank.skill4);
            Engine.Step(1);
            medic.healthComponent.barrier = 20;
            // The rejected hit leaves barrier at 20 and health at 110, and the medium tier stays,
            // whereas an accepted hit drops it to light.
            Hit(medic, 50);
            Assert.Equal(20f, medic.healthComponent.barrier);
            Assert.Equal(110f, medic.healthComponent.health);
            Assert.True(medic.HasBuff(Buffs.mediumCombatHealBuff));
        }
    }
}
