/*
 * Holds a character's medigun heal and harm effects as client RPCs whose bodies run only where the
 * server is active. Awake caches the character's own body as the doctor; SyncBeamStuff can later
 * replace the doctor and set the current target. RpcMedigunHeal restores health and turns any
 * excess into barrier. RpcMedigunHarm deals the doctor's damage and adds one stack of the
 * experimental treatment debuff, which Buffs ties to a damage-over-time.
 */
using System.Linq;
using RoR2;
using RoR2.Orbs;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using TF2MedicMod.Content.NetworkStuff;
using RoR2.Skills;
using UnityEngine.AddressableAssets;
using TF2MedicMod.Modules;

namespace TF2MedicMod.Content.Controllers
{
    public class MedicHealController : NetworkBehaviour
    {
        public GameObject medibeamObject;
        /// <summary>
        /// Loaded synchronously each time an instance is created, because WaitForCompletion blocks
        /// until the addressable asset is ready.
        /// </summary>
        public GameObject medibeamPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Drones/HealDroneHealBeam.prefab").WaitForCompletion();
        private HealBeamController beamController;
        private float maxDistance = 35f;
        private float stopwatch;
        private float tickInterval = 0.2f;
        private float uberStopwatch;
        private float uberTickInterval = 0.35f;
        private float failSoundStopwatch;
        private float failSoundStopwatchInterval = 0.5f;

        public HurtBox currentTarget;
        public CharacterBody doctorBody;

        private void Awake()
        {
            this.stopwatch = 0f;
            this.uberStopwatch = 0f;
            this.failSoundStopwatch = 0f;
            this.doctorBody = base.gameObject.GetComponent<CharacterBody>();
		}

        private void FixedUpdate()
		{
		}

        [ClientRpc]
        public void RpcMedigunHeal(CharacterBody doctor, HurtBox patient)
        {
            // A pure client receiving the RPC returns here, so health, barrier and damage change
            // only on the server or host.
            if (!NetworkServer.active)
            {
                return;
            }

            // The heal is the larger of half the doctor's damage or 1% of the patient's max
            // health, doubled out of danger. The part past full health becomes barrier. Example:
            // damage 12 and max health 110 give max(6, 1.1) = 6, doubled to 12. With 4 missing, 8
            // goes to barrier if barrier is under half of full barrier.
            float missingHealth = patient.healthComponent.fullHealth - patient.healthComponent.health;
            float healAmount = Mathf.Max(doctor.damage * 0.5f, patient.healthComponent.body.maxHealth * 0.01f);
            if (patient.healthComponent.body && patient.healthComponent.body.outOfDanger)
            {
                healAmount *= 2f;
            }

            // Clamped between 0 and full health. A heal of 500 on a full 110-health patient gives
            // 500, which is capped to 110.
            float overheal = Mathf.Clamp(healAmount - missingHealth, 0f, patient.healthComponent.fullHealth);
            patient.healthComponent.Heal(healAmount, default(ProcChainMask), true);
            // Once barrier reaches half of full barrier, later ticks add none until it falls below
            // that mark again.
            if (overheal > 0f && patient.healthComponent.barrier < patient.healthComponent.fullBarrier * 0.5f)
            {
                patient.healthComponent.AddBarrier(overheal);
            }
        }

        [ClientRpc]
        public void RpcMedigunHarm(CharacterBody doctor, HurtBox patient)
        {
            if (!NetworkServer.active)
            {
                return;
            }

            // Multiplier on the doctor's damage. At 1, a doctor with 12 damage deals a 12-damage
            // hit.
            var effectiveness = 1f;

            var dinfo = new DamageInfo
            {
                damage = doctor.damage * effectiveness,
                force = Vector3.zero,
                position = patient.transform.position,
                damageColorIndex = DamageColorIndex.Default,
                crit = doctor.RollCrit(),
                attacker = this.gameObject,
                inflictor = this.gameObject,
                damageType = DamageType.Generic,
                procCoefficient = 0.7f,
            };

            dinfo.procChainMask = default(ProcChainMask);
            NetworkingHelpers.DealDamage(dinfo, patient, true, true);

            //Apply debuff
            if (patient.healthComponent && patient.healthComponent.body)
            {
                // Passes the stack count read here plus one, so each call adds one stack. A
                // patient with 2 stacks is set to 3.
                NetworkingHelpers.ApplyBuff(patient.healthComponent.body, Buffs.experimentalTreatmentDebuff.buffIndex, patient.healthComponent.body.GetBuffCount(Buffs.experimentalTreatmentDebuff.buffIndex) + 1, -1f);
            }
        }
    }
}
