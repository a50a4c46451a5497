/*
 * Drives the Medigun primary through stepped frames. BeamAt spawns the Medic and a target 10 units
 * ahead, steps once, aims at the target's core and leaves the primary held for the test to step.
 * The tests read health, barrier, buffs, special stock and counts of posted sounds. They cover
 * heal ticks, uber charge gain, damage and debuff stacks on enemies, barrier from surplus healing,
 * the range at which the beam drops, and the no-target sound. The step counts, read against the
 * test names, treat 50 steps as one second.
 */
using RoR2;
using TF2MedicMod.Modules;
using UnityEngine;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class MedigunTests : GameTest
    {
        private (CharacterBody medic, CharacterBody target) BeamAt(TeamIndex team, Vector3 position)
        {
            var medic = SpawnMedic(Vector3.zero);
            var target = Spawn(team, position);
            // One step lets the new bodies run a frame before the aim is taken from the Medic's
            // aim origin.
            Engine.Step(1);
            Aim(medic, target.corePosition);
            medic.inputBank.skill1.down = true;
            return (medic, target);
        }

        [Fact]
        public void HeldPrimaryHealsAnAllyAndBuildsChargeUntilReleased()
        {
            var (medic, ally) = BeamAt(TeamIndex.Player, new Vector3(0, 0, 10));
            // Leaves the ally at 110 - 60 = 50 health, so the first tick is not cut off by full
            // health.
            Hit(ally, 60);
            // Twelve steps reach the first heal tick. The heal sound must play once, not once per
            // step.
            Engine.Step(12);
            Assert.Equal(1, Played("MedigunHeal"));
            Assert.NotEmpty(medic.GetComponentsInChildren<HealBeamController>());
            // One tick: max(0.5 x 12 damage, 1% of 110), not doubled after a recent hit, plus regen.
            Assert.InRange(ally.healthComponent.health, 56.1f, 56.4f);
            Assert.True(ally.HasBuff(Buffs.aftercareBuff));
            Assert.True(medic.HasBuff(Buffs.isHealingOtherBuff));
            // Fifty held steps in total must give a special stock of exactly 2, so charge is
            // gained while healing.
            Engine.Step(38);
            Assert.Equal(2, medic.skillLocator.special.stock);

            // Starting at 99, another 40 steps would add about 1.6 at the rate seen above. Landing
            // on exactly 100 shows the charge stops at the cap, and the charged sound plays once.
            medic.skillLocator.special.stock = 99;
            Engine.Step(40);
            Assert.Equal(100, medic.skillLocator.special.stock);
            Assert.Equal(1, Played("MedigunCharged"));

            // Releasing the button must detach within two steps: the sound plays, the beam objects
            // go and the healing buff is removed.
            medic.inputBank.skill1.down = false;
            Engine.Step(2);
            Assert.Equal(1, Played("MedigunDetach"));
            Assert.Empty(medic.GetComponentsInChildren<HealBeamController>());
            Assert.False(medic.HasBuff(Buffs.isHealingOtherBuff));
        }

        [Fact]
        public void BeamOnAnEnemyDamagesAndStacksExperimentalTreatment()
        {
            var (medic, enemy) = BeamAt(TeamIndex.Monster, new Vector3(0, 0, 10));
            // Fifty steps hold four ticks, at steps 12, 24, 36 and 48, each adding one debuff
            // stack and dealing 12 damage. That gives 110 - 48 = 62, with up to 1.1 allowed for
            // regen. Beaming an enemy also builds charge to 2.
            Engine.Step(50);
            Assert.Equal(4, enemy.GetBuffCount(Buffs.experimentalTreatmentDebuff));
            Assert.InRange(enemy.healthComponent.health, 110 - 4 * 12, 110 - 4 * 12 + 1.1f);
            Assert.Equal(2, medic.skillLocator.special.stock);
        }

        [Fact]
        public void HealDoublesOutOfDanger()
        {
            var medic = SpawnMedic(Vector3.zero);
            var ally = Spawn(TeamIndex.Player, new Vector3(0, 0, 10));
            // At 50 health and left alone for 360 steps, about seven seconds, the ally becomes out
            // of danger before the beam starts.
            ally.healthComponent.health = 50;
            Engine.Step(360);
            Assert.True(ally.outOfDanger);
            float before = ally.healthComponent.health;
            Aim(medic, ally.corePosition);
            medic.inputBank.skill1.down = true;
            Engine.Step(12);
            // The gain of 12.1 to 12.4 is twice the 6 of the first test plus regen, so the heal
            // doubles once the target is out of danger.
            Assert.InRange(ally.healthComponent.health - before, 12.1f, 12.4f);
        }

        [Fact]
        public void SurplusBecomesBarrierOnlyBelowHalfBarrier()
        {
            var (medic, ally) = BeamAt(TeamIndex.Player, new Vector3(0, 0, 10));
            Engine.Step(12);
            // The ally is at full health, so the tick of about 6 becomes barrier. The range ends
            // just below 6 to allow for barrier decay.
            Assert.InRange(ally.healthComponent.barrier, 5.5f, 6f);

            // At 60 barrier, above half of the ally's 110, ten steps must leave the barrier lower,
            // so decay wins over any surplus.
            ally.healthComponent.barrier = 60;
            Engine.Step(10);
            Assert.True(ally.healthComponent.barrier < 60);
        }

        [Fact]
        public void HeldTargetIsDroppedOnlyBeyondSeventyUnits()
        {
            var (medic, ally) = BeamAt(TeamIndex.Player, new Vector3(0, 0, 10));
            Engine.Step(2);
            // At 50 units the target is still held. At 75, past 70, the next steps must drop it,
            // play the detach sound and clear the beam and buff.
            ally.transform.position = new Vector3(0, 0, 50);
            Engine.Step(2);
            Assert.NotEmpty(medic.GetComponentsInChildren<HealBeamController>());
            ally.transform.position = new Vector3(0, 0, 75);
            Engine.Step(2);
            Assert.Equal(1, Played("MedigunDetach"));
            Assert.Empty(medic.GetComponentsInChildren<HealBeamController>());
            Assert.False(medic.HasBuff(Buffs.isHealingOtherBuff));
        }

        [Fact]
        public void NothingInAimPlaysNoTargetEveryHalfSecond()
        {
            var medic = SpawnMedic(Vector3.zero);
            Engine.Step(1);
            // Straight up there is no body to aim at. The first no-target sound comes within 6
            // steps and the second after 26 more, 32 steps in all, about half a second at 50 steps
            // per second.
            medic.inputBank.aimDirection = Vector3.up;
            medic.inputBank.skill1.down = true;
            Engine.Step(6);
            Assert.Equal(1, Played("MedigunNoTarget"));
            Engine.Step(26);
            Assert.Equal(2, Played("MedigunNoTarget"));
        }
    }
}
