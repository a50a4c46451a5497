/*
 * Networked component that, on Start, creates the heal trail prefab as a child of its own object
 * so the trail moves along with it.
 */
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace TF2MedicMod.Content.Controllers
{
    public class CrossbowTrailController : NetworkBehaviour
    {
        public GameObject healTrailPrefab;
        public GameObject healTrail;

        [SyncVar]
        private bool hasStarted = false;

        private void Start()
        {
            Instantiate(healTrailPrefab, base.gameObject.transform);
        }

        private void FixedUpdate()
        {

        }
    }
}
