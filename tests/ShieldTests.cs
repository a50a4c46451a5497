/*
 * Tests the MediShield utility. RaiseShield steps once, presses the utility for one step, steps
 * again and finds the shield among the Medic's children by its clone name. The tests check the
 * shield's position and facing as it follows the Medic, and that it damages enemies inside it but
 * not allies. They also check the retract warning and blinking before the shield is removed, and
 * that the crossbow can take over the Weapon state machine. The trigger that makes colliders
 * ignore the shield, and the controller's RPC methods called directly, are covered as well.
 */
using System;
using System.IO;
using EntityStates;
using RoR2;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Modules;
using TF2MedicMod.SkillStates;
using UnityEngine;
using Xunit;

namespace TF2MedicMod.Tests
{
    public class ShieldTests : GameTest
    {
        private GameObject RaiseShield(CharacterBody medic)
        {
            Engine.Step(1);
            Press(ref medic.inputBank.skill3);
            Engine.Step(1);
            // Looked up under the Medic's transform, so the shield must be parented to the Medic
            // to be found.
            return medic.transform.Find("MedicShield(Clone)").gameObject;
        }

        [Fact]
        public void ShieldRidesMedicAndHitsEnemiesInside()
        {
            var medic = SpawnMedic(Vector3.zero);
            // Both bodies stand where the shield appears, 1.5 below the Medic, so they are inside
            // it as soon as it is raised.
            var enemy = Spawn(TeamIndex.Monster, new Vector3(0, -1.5f, 0));
            var ally = Spawn(TeamIndex.Player, new Vector3(0, -1.5f, 0.2f));
            var shield = RaiseShield(medic);
            Assert.Equal(1, Played("MedigunShieldDeployed"));
            Assert.Equal(new Vector3(0, -1.5f, 0), shield.transform.position);
            // With the Medic facing +z, the shield's right axis is -z, the reverse of his forward.
            // After turning to +x it becomes -x.
            Assert.Equal(new Vector3(0, 0, -1), shield.transform.right);
            // The raise deals 15 (110 to 95), and 7 steps later another 15 lands (to 80). The
            // upper bounds allow for regen, and the ally is left at full health.
            Assert.InRange(enemy.healthComponent.health, 95f, 95.1f);
            Engine.Step(7);
            Assert.InRange(enemy.healthComponent.health, 80f, 80.3f);
            Assert.Equal(110f, ally.healthComponent.health);

            medic.characterDirection.forward = Vector3.right;
            medic.transform.position = new Vector3(5, 0, 0);
            Engine.Step(1);
            Assert.Equal(new Vector3(5, -1.5f, 0), shield.transform.position);
            Assert.Equal(new Vector3(-1, 0, 0), shield.transform.right);
        }

        [Fact]
        public void ShieldFadesAtTwelveAndAHalfSecondsAndGoesAtFifteen()
        {
            var medic = SpawnMedic(Vector3.zero);
            var shield = RaiseShield(medic);
            // RaiseShield's 3 steps plus 620 make 623 with no warning. By 633, about 12.5 seconds,
            // the retract sound has played and the model blinks 7 times a second.
            Engine.Step(620);
            Assert.Equal(0, Played("MedigunShieldRetracted"));
            Engine.Step(10);
            Assert.Equal(1, Played("MedigunShieldRetracted"));
            var blink = shield.GetComponent<BeginRapidlyActivatingAndDeactivating>();
            Assert.Equal(7f, blink.blinkFrequency);
            Assert.Equal("ShieldModel", blink.blinkingRootObject.name);
            Engine.Step(115);
            // A Unity object tests true until destroyed. It survives to step 748 and is gone by
            // 758, about 15 seconds, after which the Weapon machine is back in Idle.
            Assert.True(shield);
            Engine.Step(10);
            Assert.False(shield);
            Assert.IsType<Idle>(EntityStateMachine.FindByCustomName(medic.gameObject, "Weapon").state);
        }

        [Fact]
        public void CrossbowInterruptingTheShieldIsNotCutShort()
        {
            var medic = SpawnMedic(Vector3.zero);
            RaiseShield(medic);
            // The crossbow press replaces the shield state on the Weapon machine, and one step
            // later CrossbowShoot is still running.
            Press(ref medic.inputBank.skill2);
            Engine.Step(1);
            Assert.IsType<CrossbowShoot>(EntityStateMachine.FindByCustomName(medic.gameObject, "Weapon").state);
        }

        [Fact]
        public void WhatEntersTheTriggerNoLongerCollidesWithTheShield()
        {
            var medic = SpawnMedic(Vector3.zero);
            var allyCollider = Spawn(TeamIndex.Player, new Vector3(0, 0, 3)).GetComponent<CapsuleCollider>();
            var locator = RaiseShield(medic).GetComponent<ChildLocator>();
            var shieldCollisions = locator.FindChild("ShieldCollisions").GetComponent<MeshCollider>();
            // SendMessage calls the trigger's OnTriggerEnter directly with the ally's capsule,
            // without waiting for physics to report an overlap.
            locator.FindChildGameObject("ShieldDisableCollisions2").SendMessage("OnTriggerEnter", allyCollider);
            Assert.True(Physics.GetIgnoreCollision(shieldCollisions, allyCollider));
        }

        [Fact]
        public void TriggerWithoutAColliderIgnoresNothing()
        {
            var allyCollider = Spawn(TeamIndex.Player, Vector3.zero).GetComponent<CapsuleCollider>();
            // The trigger object has no collider of its own, only a mesh collider set as the one
            // to ignore.
            var trigger = Track(new GameObject("Trigger")).AddComponent<IgnoreFriendlyColliders>();
            trigger.colliderToIgnore = new GameObject("Mesh").AddComponent<MeshCollider>();
            var output = new StringWriter();
            var console = Console.Out;
            // Console output is captured to read the logged message. The original writer is
            // restored in finally so later output is not lost.
            Console.SetOut(output);
            try
            {
                trigger.gameObject.SendMessage("OnTriggerEnter", allyCollider);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Something weird happened.", output.ToString());
            // The only effect must be the log line: no ignore pair is set between the mesh and the
            // ally.
            Assert.False(Physics.GetIgnoreCollision(trigger.colliderToIgnore, allyCollider));
        }

        [Fact]
        public void ControllerSpawnsDeploysExtendsCancelsAndWarns()
        {
            var medic = SpawnMedic(Vector3.zero);
            Engine.Step(1);
            var controller = medic.GetComponent<MedicShieldController>();
            // Called with null as the last argument. The shield must still end up owned by and
            // parented to the Medic, placed 0.5 below him.
            var shield = Track(controller.SpawnMedicShield(Projectiles.medicShieldPrefab, medic.transform.position, null));
            Assert.Equal(medic.gameObject, shield.GetComponent<GenericOwnership>().ownerObject);
            Assert.Equal(medic.transform, shield.transform.parent);
            Assert.Equal(new Vector3(0, -0.5f, 0), shield.transform.position);

            // The RPC methods are invoked as plain calls. Deploying sets the blink to start after
            // 13 seconds at 5 blinks a second.
            controller.RpcDeployMediShield();
            Assert.True(controller.isDeployed);
            var flicker = shield.GetComponent<BeginRapidlyActivatingAndDeactivating>();
            Assert.Equal(13f, flicker.delayBeforeBeginningBlinking);
            Assert.Equal(5f, flicker.blinkFrequency);
            Engine.Step(10);
            // After 10 steps, extending resets the blink component's age to 0, restarting its
            // countdown.
            controller.RpcExtendMediShield();
            Assert.Equal(0f, flicker.fixedAge);

            // Cancelling clears the deployed flag, deactivates the shield and leaves the blink
            // component gone.
            controller.RpcCancelMediShield();
            Assert.False(controller.isDeployed);
            Assert.False(shield.activeInHierarchy);
            Assert.False(flicker);

            // The warning plays the retract sound on the Medic's own object, not on the shield.
            controller.RpcPlayWarning();
            Assert.Contains(AkSoundEngine.postedEvents, e => e.eventName == "MedigunShieldRetracted" && e.gameObject == medic.gameObject);
        }
    }
}
