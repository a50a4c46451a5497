using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using TF2MedicMod.Content.NetworkStuff;

namespace TF2MedicMod.Content.Controllers
{
    /*This is awkward naming for a class, I know.
     * We just need to store an object for cloning but it actually works.
     * Whatever, it's good enough for me.
    */
    public class PositionTracker : MonoBehaviour
    {
        float stopwatch = 0f;

        public GameObject self;

        void Start()
        {
            // Keeps a reference to this GameObject that other code can read from the component.
            self = base.gameObject;
        }

        private void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step. The timer wraps to zero
            // after passing 2 seconds.
            stopwatch += Time.deltaTime;
            if (stopwatch > 2f)
            {
                stopwatch = 0f;
            }
        }
    }
}
