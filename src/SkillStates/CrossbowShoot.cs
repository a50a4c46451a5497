/*
 * Skill state for the primary crossbow shot. On entry it scales its duration by attack speed,
 * holds the aim pose, forces the primary weapon model, and plays the shot sound and animation.
 * FixedUpdate fires one bolt projectile once 20% of the duration has passed, and only the
 * authority spawns it. It returns to the main state when the duration ends, and exit plays the
 * reload animation and sound.
 */
using EntityStates;
using RoR2.Projectile;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using TF2MedicMod.Modules;
using RoR2.Skills;

namespace TF2MedicMod.SkillStates
{
    public class CrossbowShoot : BaseSkillState
    {
        public static float damageCoefficient = 1f;
        public static float procCoefficient = 1f;
        /// <summary>
        /// Seconds at an attack speed of 1; at 2 the state lasts 0.3 s.
        /// </summary>
        public static float baseDuration = 0.6f;
        public static float force = 0f;
        public static float recoil = 3f;
        public static float range = 256f;
        public static GameObject tracerEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/Tracers/TracerGoldGat");

        private float duration;
        private float fireTime;
        private bool hasFired;
        private Animator animator;

        public override void OnEnter()
        {
            base.OnEnter();

            // Example: baseDuration 0.6 with attackSpeedStat 1.5 gives a 0.4 s state, with the
            // shot at 0.08 s.
            duration = baseDuration / attackSpeedStat;
            fireTime = 0.2f * duration;

            // Only raises the aim timer and never shortens a longer one already running.
            if (base.characterBody.aimTimer < 2f)
            {
                base.characterBody.SetAimTimer(2f);
            }

            animator = base.GetModelAnimator();

            //Here to ensure that I am using the right weapon model
            Helpers.SwapToPrimary(base.characterBody);
            animator.SetFloat("weaponIndex", 0);

            //Play Crossbow shoot sound cue
            Util.PlaySound("CrossbowShoot", base.gameObject);

            base.PlayAnimation("PrimaryFire, Override", "FireSecondary", "ShootGun.playbackRate", this.duration);
        }

        public override void OnExit()
        {
            //Play reload animation when finished
            base.PlayAnimation("Reload", "Reload", "Reload.playbackRate", duration * 2);

            //Play reload sound cue
            Util.PlaySound("SyringeReload", base.gameObject);

            base.OnExit();
        }

        private void Fire()
        {
            // FixedUpdate calls Fire on every tick after fireTime, so hasFired makes sure only one
            // bolt is fired per state.
            if (!this.hasFired)
            {
                this.hasFired = true;
                // Only the instance with authority spawns the bolt, so it is created once and not
                // once per client.
                if (base.isAuthority)
                {
                    Ray ray = base.GetAimRay();
                    // The last argument overrides the projectile's speed.
                    ProjectileManager.instance.FireProjectile(Projectiles.boltPrefab,
                        ray.origin,
                        Util.QuaternionSafeLookRotation(ray.direction),
                        base.gameObject,
                        damageCoefficient * damageStat * 0f,
                        0f,
                        base.RollCrit(),
                        DamageColorIndex.Default,
                        null,
                        250f);
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (base.fixedAge >= fireTime)
            {
                Fire();
            }
            // Only the authority moves the state machine on to the main state.
            if (base.fixedAge >= duration && base.isAuthority)
            {
                this.outer.SetNextStateToMain();
                return;
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
