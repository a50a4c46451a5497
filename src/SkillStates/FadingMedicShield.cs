/*
 * Runs the shield projectile's last 2.5 s after ActiveMedicShield. On entry it plays the retract
 * sound and adds a blinking component that starts at once at frequency 7, on the ShieldModel child
 * when a ChildLocator exists. Each tick it keeps the shield turned to the owner's facing as the
 * active state does. Once fixedAge reaches 2.5 s, the server destroys the whole projectile object.
 */
using EntityStates;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking;
using RoR2;
using TF2MedicMod.Content;
using TF2MedicMod.Modules;
using RoR2.Projectile;
using RoR2.Navigation;
using BepInEx;

namespace TF2MedicMod.SkillStates
{
    public class FadingMedicShield : EntityState
    {
        private float fadeLifetime = 2.5f;
        private GameObject ownerObj;

        public override void OnEnter()
        {
            base.OnEnter();
            BeginRapidlyActivatingAndDeactivating shieldFadeComponent = base.gameObject.AddComponent<BeginRapidlyActivatingAndDeactivating>();
            Util.PlaySound("MedigunShieldRetracted", this.gameObject);

            ProjectileController shieldController = base.GetComponent<ProjectileController>();
            ownerObj = shieldController.owner;

            shieldFadeComponent.delayBeforeBeginningBlinking = 0f;
            shieldFadeComponent.blinkFrequency = 7f;

            ChildLocator shieldChildLocator = base.GetComponent<ChildLocator>();

            // Without a ChildLocator, blinkingRootObject is left unset on the added component.
            if (shieldChildLocator)
            {
                shieldFadeComponent.blinkingRootObject = shieldChildLocator.FindChild("ShieldModel").gameObject;
            }

        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (ownerObj)
            {
                base.gameObject.transform.right = ownerObj.GetComponent<CharacterBody>().characterDirection.forward * -1;

            }
            // The check uses the state's fixedAge, which restarts at this state's entry, so the
            // fade adds 2.5 s after the 12.5 s active phase.
            if (this.fixedAge >= this.fadeLifetime && NetworkServer.active)
            {
                EntityState.Destroy(this.gameObject);
            }


        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
