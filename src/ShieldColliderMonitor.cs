/*
 * Component that receives Unity collision enter and exit callbacks for its GameObject; Awake and
 * both callbacks have empty bodies.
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
    public class ShieldColliderMonitor : MonoBehaviour
    {
        public void Awake()
        {

        }

        private void OnCollisionEnter(Collision other)
        {

        }

        private void OnCollisionExit(Collision other)
        {

        }
    }
}
