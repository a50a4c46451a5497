/*
 * A trigger component that, whenever another collider enters its trigger volume, tells the physics
 * engine to stop resolving contacts between that collider and the assigned mesh collider. The
 * trigger is the Collider on the same GameObject, cached in Awake; if there is none, entry events
 * only write a debug log.
 */
using UnityEngine;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine.Networking;
using EntityStates;
using UnityEngine.AddressableAssets;
using R2API.Networking.Interfaces;
using R2API.Networking;

namespace TF2MedicMod
{
    public class IgnoreFriendlyColliders : MonoBehaviour
    {
        /// <summary>
        /// Must be assigned before any collider enters the trigger, because it is passed straight
        /// to Physics.IgnoreCollision.
        /// </summary>
        public MeshCollider colliderToIgnore;

        private Collider trigger;

        public void Awake()
        {
            trigger = GetComponent<Collider>();
        }

        private void OnTriggerEnter(Collider other)
        {
            //Ignore collisions with any friendly overheal effect that gets between us and the ally.
            if (trigger)
            {
                // Nothing here restores the pair, so the two colliders stay ignored after the
                // other one leaves the trigger.
                Physics.IgnoreCollision(colliderToIgnore, other);

                var stickOnImpact = other.gameObject.GetComponent<ProjectileStickOnImpact>();
                if (stickOnImpact)
                {
                }
            }
            else
            {
                Debug.Log("Something weird happened.");
            }
        }

        private void OnTriggerStay(Collider other)
        {
            var stickOnImpact = other.gameObject.GetComponent<ProjectileStickOnImpact>();
            if (stickOnImpact)
            {
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var stickOnImpact = other.gameObject.GetComponent<ProjectileStickOnImpact>();
            if (stickOnImpact)
            {
            }
        }
    }
}
