using RoR2;
using TF2MedicMod.Modules;
using UnityEngine;
using UnityEngine.Networking;

namespace TF2MedicMod.Content.Controllers
{
    /// <summary>
    /// Removes the uber overlay, and then this component, once the body has neither the uber buff
    /// nor the ubering buff.
    /// </summary>
    [RequireComponent(typeof(CharacterBody))]
    public class UberChargeOverlayController : MonoBehaviour
    {
        public TemporaryOverlay overlay;
        public CharacterBody body;

        // Start is called before the first frame update
        void Start()
        {

        }

        void FixedUpdate()
        {
            //isUberReady is set when we start to uber.
            //isUberReady isn't removed until we deactivate our overlay, meaning this overlay will ultimately yeet itself on all clients at the same time.
            if (!this.body.HasBuff(Buffs.uberBuff) && !this.body.HasBuff(Buffs.isUberingBuff)) 
			{
                Destroy(this.overlay);
                // Removing itself stops the checks once the overlay is gone.
                Destroy(this);
			}
        }
    }
}
