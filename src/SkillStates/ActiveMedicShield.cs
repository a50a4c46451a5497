/*
 * Drives the deployed shield projectile. On entry it takes its damage from the owner's damage
 * stat, parents itself to the owner 1.5 units lower, and sets its overlap attack to hit every
 * 0.125 s at a 1.25× coefficient. Each tick it turns to match the owner's facing. After 12.5 s the
 * server hands it to FadingMedicShield.
 */
using EntityStates;
using R2API.Networking;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace TF2MedicMod.SkillStates
{
    public class ActiveMedicShield : EntityState
    {
		private bool hasDeployed;
		private GameObject ownerObj;

        public override void OnEnter()
        {
            base.OnEnter();

			float resetInterval = 0.125f;
			float damageCoefficient = 1.25f;

			ProjectileOverlapAttack shieldOverlapAttack = base.GetComponent<ProjectileOverlapAttack>();
			ProjectileDamage shieldDamage = base.GetComponent<ProjectileDamage>();
			ProjectileController shieldController = base.GetComponent<ProjectileController>();

			ownerObj = shieldController.owner;


			// Damage and parenting happen only with a live owner; the overlap settings below are
			// applied either way.
			if (shieldDamage && shieldController && shieldController.owner)
            {
				shieldDamage.damage = shieldController.owner.GetComponent<CharacterBody>().damage;
				this.transform.SetParent(ownerObj.transform);
				this.transform.localPosition -= new Vector3(0, 1.5f, 0);
			}

			shieldOverlapAttack.resetInterval = resetInterval;
			shieldOverlapAttack.damageCoefficient = damageCoefficient;
			this.hasDeployed = true;

		}

        public override void FixedUpdate()
        {
            base.FixedUpdate();

			if (ownerObj)
            {
				// Runs every tick so the parented shield keeps turning with the owner, its local
				// right axis pointing opposite the owner's forward.
				base.gameObject.transform.right = ownerObj.GetComponent<CharacterBody>().characterDirection.forward * -1;

			}

			if (this.fixedAge >= 12.5f && NetworkServer.active)
            {
				this.outer.SetNextState(new FadingMedicShield());
            }
			
        }

    }
}
