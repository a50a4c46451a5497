/*
 * Tracks which character the owner is aiming at and marks it, with separate markers for teammates
 * and for other teams. FixedUpdate builds up time and, trackerUpdateFrequency times per second,
 * runs a bullseye search along the aim ray. It stores the first hit box found and points one
 * indicator at it based on its team. GetTrackingTarget gives other components the latest result,
 * and OnEnable and OnDisable switch both indicators on and off together.
 */
using RoR2;
using TF2MedicMod.Content.Controllers;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using static RoR2.BulletAttack;

namespace TF2MedicMod
{
    [RequireComponent(typeof(CharacterBody))]
    [RequireComponent(typeof(TeamComponent))]
    [RequireComponent(typeof(InputBankTest))]
    public class PatientTracker : MonoBehaviour
    {
        /// <summary>
        /// Candidates farther than this from the aim origin are dropped by the search.
        /// </summary>
        public float maxTrackingDistance = 30f;

        /// <summary>
        /// Largest angle, in degrees, allowed between the aim direction and a candidate.
        /// </summary>
        public float maxTrackingAngle = 10f;

        /// <summary>
        /// Searches per second; at 10 a search runs every 0.1 s. At zero the interval becomes
        /// infinite, so no search would ever run.
        /// </summary>
        public float trackerUpdateFrequency = 10f;

        /// <summary>
        /// Result of the latest search, held until the next one; null when nothing passed the
        /// filters.
        /// </summary>
        private HurtBox trackingTarget;

        private CharacterBody characterBody;

        private TeamComponent teamComponent;

        private InputBankTest inputBank;

        private float trackerUpdateStopwatch;

        private Indicator enemyIndicator;

        private Indicator friendIndicator;

        private readonly BullseyeSearch search = new BullseyeSearch();

        private void Awake()
        {
            // Both indicators use the same prefab; which one shows depends only on which has a
            // target transform.
            enemyIndicator = new Indicator(gameObject, LegacyResourcesAPI.Load<GameObject>("Prefabs/HuntressTrackingIndicator"));
            friendIndicator = new Indicator(gameObject, LegacyResourcesAPI.Load<GameObject>("Prefabs/HuntressTrackingIndicator"));
        }

        private void Start()
        {
            characterBody = GetComponent<CharacterBody>();
            inputBank = GetComponent<InputBankTest>();
            teamComponent = GetComponent<TeamComponent>();
        }

        public HurtBox GetTrackingTarget()
        {
            return trackingTarget;
        }


        private void OnEnable()
        {
            enemyIndicator.active = true;
            friendIndicator.active = true;
        }

        private void OnDisable()
        {
            friendIndicator.active = false;
            enemyIndicator.active = false;
        }

        //And this indicates the target.
        private void FixedUpdate()
        {
            trackerUpdateStopwatch += Time.fixedDeltaTime;
            // Subtracting the interval instead of resetting to zero keeps leftover time, so the
            // average rate holds even when fixed steps don't divide the interval evenly.
            if (trackerUpdateStopwatch >= (1f / trackerUpdateFrequency))
            {
                trackerUpdateStopwatch -= 1f / trackerUpdateFrequency;
                Ray aimRay = new Ray(inputBank.aimOrigin, inputBank.aimDirection);
                SearchForTarget(aimRay);
                if (trackingTarget)
                {
                    // An ally target lights only the friend marker and any other team only the
                    // enemy marker, so at most one marker shows at a time.
                    if (trackingTarget.teamIndex == characterBody.teamComponent.teamIndex)
                    {
                        enemyIndicator.targetTransform = null;
                        friendIndicator.targetTransform = trackingTarget.transform;
                    }
                    else
                    {
                        enemyIndicator.targetTransform = trackingTarget.transform;
                        friendIndicator.targetTransform = null;
                    }
                }
                else
                {
                    enemyIndicator.targetTransform = null;
                    friendIndicator.targetTransform = null;
                }
            }
        }

        //Purpose: Create a bullseye search for local healing target
        private void SearchForTarget(Ray aimRay)
        {
            // Every team is a candidate so both allies and enemies can be picked; FixedUpdate
            // sorts them by team afterward.
            search.teamMaskFilter = TeamMask.all;
            search.filterByLoS = true;
            search.searchOrigin = aimRay.origin;
            search.searchDirection = aimRay.direction;
            search.sortMode = BullseyeSearch.SortMode.Distance;
            search.maxDistanceFilter = maxTrackingDistance;
            search.maxAngleFilter = maxTrackingAngle;
            search.RefreshCandidates();
            // Removes the owner's own hurt boxes, which would otherwise be nearest under distance
            // sorting.
            search.FilterOutGameObject(base.gameObject);
            // Nearest remaining hit box, or null if none passed the distance, angle and
            // line-of-sight filters.
            trackingTarget = search.GetResults().FirstOrDefault();
        }
    }
}
