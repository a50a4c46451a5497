/*
 * Turns a trail's particle system on while its object moves and off while it rests. Each physics
 * step pushes the current position into a three-slot history. The object counts as moving if any
 * two neighbouring positions are at least 0.1 units apart.
 */
using UnityEngine;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using TF2MedicMod.Modules;
using R2API;
using RoR2;

namespace TF2MedicMod.Content.Controllers
{
    //This is for the crossbow trail
    public class TrailMovementTracker : MonoBehaviour
    {
        public Transform self;
        public ParticleSystem particleSys;

        private float threshold = 0.1f;
        private const int thresholdFrames = 3;

        private Vector3[] previousLocations = new Vector3[thresholdFrames];

        private bool isMoving = false;

        public bool IsTrailMoving()
		{
            return this.isMoving;
        }

        private void Awake()
		{
            for (int i = 0; i < previousLocations.Length; i++)
            {
                // The history starts at the origin, so an object far from it counts as moving for
                // its first steps, until real positions fill all slots.
                previousLocations[i] = Vector3.zero;
            }

            self = base.gameObject.transform;
        }

        private void Start()
        {

        }

        private void FixedUpdate()
        {
            for (int i = 0; i < previousLocations.Length - 1; i++)
            {
                previousLocations[i] = previousLocations[i + 1];
            }
            previousLocations[previousLocations.Length - 1] = self.position;

            // Example: positions 0, 0.05 and 0.2 along one axis give gaps of 0.05 and then 0.15.
            // The second gap reaches 0.1, so the trail is moving.
            for (int i = 0; i < previousLocations.Length - 1; i++)
            {
                if (Vector3.Distance(previousLocations[i], previousLocations[i + 1]) >= this.threshold)
                {
                    this.isMoving = true;
                    break;
                }
                else
                {
                    this.isMoving = false;
                }
            }

            if (this.isMoving)
            {
                if (!this.particleSys.isPlaying)
                {
                    this.particleSys.Play();
                }
            }
            else
			{
                this.particleSys.Stop();
            }
        }
    }
}
