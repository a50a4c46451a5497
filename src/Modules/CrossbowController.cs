/*
 * Runs on the server for a crossbow bolt and, once the bolt sticks into a character, either heals
 * or damages it one time. Start caches the owner's body and the sibling projectile components.
 * FixedUpdate then polls ProjectileStickOnImpact each physics step until it reports a stuck victim
 * with a health component. Allies of the owner's team get a HealOrb, and other teams take a
 * DamageInfo; both scale up with the owner-to-victim distance. Two ClientRpc methods play the
 * matching sound on clients.
 */
using UnityEngine;
using UnityEngine.Networking;
using RoR2.Orbs;
using RoR2;
using RoR2.Projectile;

namespace TF2MedicMod.Modules
{
    /// <summary>
    /// The three required components are fetched in Start and read in FixedUpdate, so they must sit
    /// on the same object.
    /// </summary>
    [RequireComponent(typeof(ProjectileDamage))]
    [RequireComponent(typeof(ProjectileController))]
    [RequireComponent(typeof(ProjectileStickOnImpact))]
    class CrossbowController : NetworkBehaviour
    {
        private GameObject owner;
        private CharacterBody ownerbody;

        private GameObject victim;
        private CharacterBody victimbody;
        private HealthComponent victimHealthComponent;

        private ProjectileController projectileController;
        private ProjectileDamage projectileDamage;
        private ProjectileStickOnImpact projectileStick;

        //healing
        float distance;
        /// <summary>
        /// This is the distance in world units at which heal, damage and proc scaling reach their
        /// maximum; farther shots are clamped to it.
        /// </summary>
        float maxDistance = 100;

        //damage
        bool hasHealed;
        /// <summary>
        /// This is set after the first stuck-victim hit of either kind, so one bolt affects its
        /// victim only once.
        /// </summary>
        bool hasDamaged;

        bool printed = false;
        bool playedHitSound;
        bool playedHealSound;
        protected void Start()
        {
            // Clients return before any caching, so the cached fields stay null there; FixedUpdate
            // also returns early on clients and never reads them.
            if (!NetworkServer.active)
            {
                return;
            }
            projectileController = base.GetComponent<ProjectileController>();
            owner = projectileController.owner;
            if(owner) ownerbody = owner.GetComponent<CharacterBody>();
            projectileDamage = base.GetComponent<ProjectileDamage>();
            projectileStick = base.GetComponent<ProjectileStickOnImpact>();
            hasHealed = false;
            hasDamaged = false;
        }

        public void FixedUpdate()
        {
            if (!NetworkServer.active)
            {
                return;
            }
            if (projectileStick.stuck)
            {
                if (!printed)
                {
                    printed = true;
                }

                if (projectileStick.victim)
                {
                    victim = projectileStick.victim;
                    victimbody = victim.GetComponent<CharacterBody>();
                    if (victimbody)
                    {
                        victimHealthComponent = victimbody.healthComponent;

                        if (victimHealthComponent && !hasHealed && !hasDamaged)
                        {
                            // Distance is measured between the owner's and the victim's core
                            // positions when the bolt is stuck, not along the flight path.
                            distance = Vector3.Distance(ownerbody.corePosition, victimbody.corePosition);
                            var victimbodyTeam = victimbody.teamComponent.teamIndex;
                            if (victimbodyTeam == ownerbody.teamComponent.teamIndex)
                            {
                                if (!hasHealed)
                                {
                                    // Heal is owner damage × 2 × a factor from 1 to 10. For
                                    // example, at 50 units InverseLerp gives 0.5 and Lerp gives
                                    // 5.5, so the heal is 11 × owner damage.
                                    var healorb = new HealOrb
                                    {
                                        origin = base.transform.position,
                                        target = victimbody.mainHurtBox,
                                        healValue = ownerbody.damage * 2 * Mathf.Lerp(1, 10, Mathf.InverseLerp(0, maxDistance, Mathf.Clamp(distance, 0, maxDistance))),
                                        overrideDuration = 0.1f
                                    };
                                    OrbManager.instance.AddOrb(healorb);

                                    // The heal sound plays only if the ally's health is below full
                                    // when checked, right after the orb is queued.
                                    if (victimHealthComponent.health < victimHealthComponent.fullHealth)
                                    {
                                        RpcPlayHealSound(victim);
                                    }
                                    hasHealed = true;
                                }
                            }
                            else if (victimbodyTeam != ownerbody.teamComponent.teamIndex && !hasDamaged)
                            {
                                // This uses the same 1–10 distance factor without the ×2, plus a
                                // proc coefficient from 1 to 5. At 50 units, damage is 5.5 × owner
                                // damage with proc coefficient 3.
                                var dmgInfo = new DamageInfo
                                {
                                    attacker = owner,
                                    inflictor = owner,
                                    damage = ownerbody.damage * Mathf.Lerp(1, 10, Mathf.InverseLerp(0, maxDistance, Mathf.Clamp(distance, 0, maxDistance))),
                                    damageColorIndex = DamageColorIndex.Bleed,
                                    damageType = DamageType.Generic,
                                    crit = projectileDamage.crit,
                                    force = Vector3.zero,
                                    position = base.transform.position,
                                    procChainMask = default,
                                    procCoefficient = Mathf.Lerp(1, 5, Mathf.InverseLerp(0, maxDistance, Mathf.Clamp(distance, 0, maxDistance)))
                                };

                                // Tags the hit with TF2MedicPlugin.CrossbowHit through R2API's
                                // DamageAPI before it is applied.
                                R2API.DamageAPI.AddModdedDamageType(dmgInfo, TF2MedicPlugin.CrossbowHit);

                                RpcPlayHitSound(victim);
                                victimHealthComponent.TakeDamage(dmgInfo);
                                // Calling OnHitEnemy after TakeDamage lets on-hit effects run with
                                // the proc coefficient set above.
                                GlobalEventManager.instance.OnHitEnemy(dmgInfo, victimbody.gameObject);
                            }

                            hasDamaged = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The victim object is passed along so each client plays the sound on the hit character.
        /// </summary>
        [ClientRpc]
        private void RpcPlayHitSound(GameObject victimobj)
        {
            Util.PlaySound("CrossbowHitEnemy", victimobj);
        }
        [ClientRpc]
        private void RpcPlayHealSound(GameObject victimobj)
        {
            Util.PlaySound("CrossbowHitAlly", victimobj);
        }
    }
}
