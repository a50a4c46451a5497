/*
 * Manages one character's deployable shield object across the network. SpawnMedicShield must run
 * first: it instantiates the shield, makes this object its owner, spawns it on the network and
 * keeps it. Only after that can the deploy, extend and cancel RPCs act on the shield. Deploy shows
 * the shield and gives it a blink component that starts blinking after 13 seconds. Extend restarts
 * that countdown, and cancel hides the shield and removes the blink component so the next deploy
 * adds a fresh one.
 */
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using R2API;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using EntityStates;
using RoR2.Networking;

namespace TF2MedicMod.Content.Controllers
{
    [RequireComponent(typeof(CharacterBody))]
    public class MedicShieldController : NetworkBehaviour
    {
        public bool isDeployed;

        [SyncVar]
        private bool hasPlayedFadeSound = false;

        [SyncVar]
        private float shieldAge;

        [SyncVar]
        private CharacterBody medicBody;

        private GameObject projectileShield;

        [SyncVar]
        private BeginRapidlyActivatingAndDeactivating shieldFlicker;

        private void Start()
        {
            this.medicBody = base.GetComponent<CharacterBody>();
        }

        [ClientRpc]
        public void RpcDeployMediShield()
        {
            // Needs a spawned shield and no current deployment, so a second deploy while already
            // deployed does nothing.
            if (this.projectileShield && !this.isDeployed)
            {
                this.isDeployed = true;
                hasPlayedFadeSound = false;

                this.projectileShield.SetActive(true);

                this.shieldFlicker = projectileShield.GetComponent<BeginRapidlyActivatingAndDeactivating>();
                // An existing blink component is reused. The delay and frequency are set only when
                // the component is newly added.
                if (!this.shieldFlicker)
				{
                    this.shieldFlicker = projectileShield.AddComponent<BeginRapidlyActivatingAndDeactivating>();
                    this.shieldFlicker.delayBeforeBeginningBlinking = 13f;
                    this.shieldFlicker.blinkFrequency = 5f;
                }
            }
        }

        [ClientRpc]
        public void RpcExtendMediShield()
        {
            if (this.isDeployed)
            {
                this.shieldAge = 0f;
                if (this.shieldFlicker)
				{
                    // Resetting the blink component's age restarts its 13-second wait before
                    // blinking.
                    this.shieldFlicker.fixedAge = 0f;
                }
            }
        }

        [ClientRpc]
        public void RpcCancelMediShield()
        {
            if (this.projectileShield)
            {
                this.isDeployed = false;

                // The shield is hidden rather than destroyed, so the same object is shown again on
                // the next deploy.
                this.projectileShield.SetActive(false);

                if (this.shieldFlicker)
				{
                    // Removing the component means a later deploy starts a new one at zero age.
                    Destroy(this.shieldFlicker);
                }
            }
        }

		[ClientRpc]
        public void RpcPlayWarning()
		{
            Util.PlaySound("MedigunShieldRetracted", medicBody.gameObject);
            this.hasPlayedFadeSound = true;

        }

        public GameObject SpawnMedicShield(GameObject prefab, Vector3 spawnPos, Transform t)
        {
            var spawnedObject = Instantiate(prefab, spawnPos, Quaternion.identity, t);
            spawnedObject.GetComponent<GenericOwnership>().ownerObject = this.gameObject;
            NetworkServer.Spawn(spawnedObject);
            this.projectileShield = spawnedObject;

            spawnedObject.GetComponent<MedicShieldNetworkController>().RpcPosition(this.gameObject); //done for the sheer heck of it
            return spawnedObject;
        }
    }
}
