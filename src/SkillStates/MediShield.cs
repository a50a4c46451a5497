/*
 * Skill state that deploys the medic shield. On the authority's first fixed tick it plays the
 * deploy sound and fires the shield projectile along the aim ray, and the state returns to main 15
 * s after entry. On entry it switches the model to the secondary weapon and holds the aim timer
 * for the same 15 s. It also prepares an OverlapAttack on the model hitbox group named by
 * hitboxName, with the body's damage stat and a crit roll made once at entry. The fired projectile
 * is then run by ActiveMedicShield and FadingMedicShield.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using TF2MedicMod.Content;
using TF2MedicMod.Modules;
using R2API.Networking;
using UnityEngine.Networking;
using TF2MedicMod.Content.Controllers;
using System;

namespace TF2MedicMod.SkillStates
{
    public class MediShield : BaseSkillState
    {
		public static float duration = 0.5f;
		public static float initialSpeedCoefficient = 5f;
		public static float finalSpeedCoefficient = 2.5f;
		protected string hitboxName = "Shield";

		private Animator animator;
		private ChildLocator childLocator;
		private bool hasDeployed;
		private bool hasOwner;
		private float stopwatch;
		private float shieldDuration;
		private OverlapAttack attack;
		[SyncVar]
		private bool hasPlayedFadeSound = false;

		private float attackStopwatch;
		private float attackInterval = 0.125f;
		private float shieldAge;

		public MedicShieldController medicShieldController;
		private GameObject projectileShield;
		private GameObject shieldInstance;
		private NetworkedBodyAttachment bAttachment;

		public override void OnEnter()
        {
            base.OnEnter();

            childLocator = GetModelChildLocator();
            animator = GetModelAnimator();
            animator.SetFloat("weaponIndex", 1f);
            Helpers.SwapToSecondary(base.characterBody);
            stopwatch = 0f;
            attackStopwatch = 0f;
            shieldDuration = 15f;
            base.characterBody.SetAimTimer(shieldDuration);

            HitBoxGroup hitBoxGroup = null;
            Transform modelTransform = GetModelTransform();
            if (modelTransform)
            {
                // Array.Find gives null when no HitBoxGroup has that name; hitBoxGroup also stays
                // null without a model transform, leaving the attack with no group.
                hitBoxGroup = Array.Find(modelTransform.GetComponents<HitBoxGroup>(), element => element.groupName == this.hitboxName);
            }

            this.attack = new OverlapAttack();
            this.attack.damageType = DamageType.Generic;
            this.attack.attacker = this.gameObject;
            this.attack.inflictor = this.gameObject;
            this.attack.teamIndex = this.GetTeam();
            this.attack.damage = this.damageStat;
            this.attack.procCoefficient = 1f;
            this.attack.hitEffectPrefab = null;
            this.attack.forceVector = Vector3.zero;
            this.attack.pushAwayForce = 0f;
            this.attack.hitBoxGroup = hitBoxGroup;
            // Rolled once here, so every hit made through this attack object shares the same crit
            // result.
            this.attack.isCrit = base.RollCrit();

            medicShieldController = base.gameObject.GetComponent<MedicShieldController>();
            shieldAge = 0f;
            hasPlayedFadeSound = false;
            hasDeployed = false;
            hasOwner = false;
        }

        public void LaunchShield()
        {
            // hasDeployed makes the shield fire once per state entry, even though FixedUpdate
            // calls this on every authority tick.
            if (!this.hasDeployed)
            {
                hasDeployed = true;

                if (base.isAuthority)
                {
                    Ray aimRay = GetAimRay();

                    Util.PlaySound("MedigunShieldDeployed", this.gameObject);
                    // Fired with zero damage and force and no crit; ActiveMedicShield sets the
                    // projectile's damage from the owner's damage stat when it enters.
                    ProjectileManager.instance.FireProjectile(Projectiles.medicShieldPrefab, aimRay.origin, Util.QuaternionSafeLookRotation(aimRay.direction), this.gameObject, 0f, 0f, false, DamageColorIndex.Default, null, 0f);
                }

            }

        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.isAuthority)
            {
                LaunchShield();
            }

            // Time.deltaTime inside FixedUpdate is the fixed step, so shieldAge tracks fixed time
            // and reaches shieldDuration 15 s after entry.
            shieldAge += Time.deltaTime;
            if (shieldAge >= shieldDuration)
            {
                outer.SetNextStateToMain();
            }

            // hasOwner becomes true after the first pass whether or not an owner was assigned, so
            // this block runs on the first fixed tick only.
            if (!hasOwner)
            {
                //This shouldn't ever be relevant, but this is to prevent the shield projectile from doing nothing if it spawns without a valid owner. This can happen if the client lags or drops packets while casting the Medigun alt.
                if (this.isAuthority && this.shieldInstance && this.gameObject)
                {
                    ProjectileController pController = this.shieldInstance.GetComponent<ProjectileController>();
                    if (!pController)
                    {
                        pController = this.shieldInstance.AddComponent<ProjectileController>();
                    }

                    if (!pController.owner)
                    {
                        pController.owner = this.gameObject;
                    }
                }

                hasOwner = true;
            }

        }

        public override void OnExit()
        {
            if (shieldInstance)
            {
                shieldInstance.GetComponent<GenericOwnership>().ownerObject = null;
                Destroy(shieldInstance);
            }

            base.OnExit();
        }


    }
}
