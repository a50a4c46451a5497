// Stand-in for the game's projectiles, orbs, attacks and search: they move, stick, hit and heal with plain geometry.
using System.Collections.Generic;
using System.Linq;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class HitBox : MonoBehaviour { }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes = new HitBox[0];
    }

    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }

    // Hits each enemy hurt box inside a hit box of its group (the box of the hit box's position and scale), once until reset.
    public class OverlapAttack
    {
        public GameObject attacker, inflictor, hitEffectPrefab;
        public TeamIndex teamIndex;
        public float damage, procCoefficient = 1f, pushAwayForce;
        public Vector3 forceVector;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public DamageType damageType;
        private readonly List<HealthComponent> ignored = new List<HealthComponent>();

        public bool Fire()
        {
            bool hit = false;
            if (!hitBoxGroup) return false;
            foreach (var box in hitBoxGroup.hitBoxes.Where(b => b))
                foreach (var hurtBox in HurtBox.live.ToArray())
                {
                    var health = hurtBox.healthComponent;
                    // Each hurt box is tested by its position against the hit box's position and
                    // local scale alone, so rotation and parent scale play no part, unlike the
                    // game, which overlaps rotated boxes. A hit deals damage only, with no force
                    // from forceVector or pushAwayForce and no hit effect.
                    if (!health || ignored.Contains(health) || hurtBox.teamIndex == teamIndex || !Inside(hurtBox.transform.position, box.transform)) continue;
                    ignored.Add(health);
                    health.TakeDamage(new DamageInfo { damage = damage, attacker = attacker, inflictor = inflictor, position = hurtBox.transform.position, crit = isCrit, procCoefficient = procCoefficient, damageType = damageType });
                    hit = true;
                }
            return hit;
        }

        public void ResetIgnoredHealthComponents() => ignored.Clear();

        private static bool Inside(Vector3 point, Transform box)
        {
            var d = point - box.position;
            var half = box.localScale * 0.5f;
            return System.Math.Abs(d.x) <= half.x && System.Math.Abs(d.y) <= half.y && System.Math.Abs(d.z) <= half.z;
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }
        public GameObject attacker, inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float procCoefficient, radius, baseForce, baseDamage;
        public FalloffModel falloffModel;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public AttackerFiltering attackerFiltering;

        // Hits each body of another team whose core is within the radius.
        public void Fire()
        {
            foreach (var health in HurtBox.live.Select(h => h.healthComponent).Where(h => h).Distinct().ToArray())
            {
                // Every body of another team within the radius takes the full baseDamage.
                // falloffModel and baseForce are ignored here, while in the game Linear and
                // SweetSpot falloff lower damage farther from the centre.
                if (health.body.teamComponent.teamIndex == teamIndex || Vector3.Distance(health.body.corePosition, position) > radius) continue;
                if (attackerFiltering == AttackerFiltering.NeverHitSelf && health.gameObject == attacker) continue;
                health.TakeDamage(new DamageInfo { damage = baseDamage, attacker = attacker, inflictor = inflictor, position = position, crit = crit, procCoefficient = procCoefficient, damageColorIndex = damageColorIndex });
            }
        }
    }

    public class BullseyeSearch
    {
        public enum SortMode { None, Distance, Angle }
        public TeamMask teamMaskFilter;
        public bool filterByLoS;
        public float maxDistanceFilter = float.PositiveInfinity, maxAngleFilter = 180f;
        public Vector3 searchOrigin, searchDirection;
        public SortMode sortMode;
        private List<HurtBox> candidates = new List<HurtBox>();

        public void RefreshCandidates()
        {
            // filterByLoS is never read here, so walls block nothing, and SortMode.Angle leaves
            // the results unsorted. The game checks line of sight and sorts by angle for those
            // settings.
            candidates = HurtBox.live.Where(h => h.healthComponent && h.healthComponent.alive && teamMaskFilter.HasTeam(h.teamIndex))
                .Where(h => Vector3.Distance(h.transform.position, searchOrigin) <= maxDistanceFilter
                    && Vector3.Angle(searchDirection, h.transform.position - searchOrigin) <= maxAngleFilter)
                .ToList();
            if (sortMode == SortMode.Distance) candidates = candidates.OrderBy(h => Vector3.Distance(h.transform.position, searchOrigin)).ToList();
        }

        public void FilterOutGameObject(GameObject gameObject) => candidates.RemoveAll(h => h.healthComponent.gameObject == gameObject);
        public IEnumerable<HurtBox> GetResults() => candidates;
    }

    public class Indicator
    {
        public GameObject owner, visualizerPrefab;
        public bool active;
        public Transform targetTransform;
        public Indicator(GameObject owner, GameObject visualizerPrefab) { this.owner = owner; this.visualizerPrefab = visualizerPrefab; }
    }

    public class GenericOwnership : NetworkBehaviour
    {
        public GameObject ownerObject;
    }

    /// <summary>
    /// Nothing here heals the target over time, since healRate only holds a value. The game's beam
    /// heals its target while it lasts.
    /// </summary>
    public class HealBeamController : NetworkBehaviour
    {
        public float healRate;
        public HurtBox target;
        public GenericOwnership ownership => GetComponent<GenericOwnership>();
        public void BreakServer() => Destroy(gameObject);
    }

    /// <summary>
    /// Empty here: radius and maxTargets are stored, but nothing damages nearby bodies as the
    /// game's controller does.
    /// </summary>
    public class SiphonNearbyController : NetworkBehaviour
    {
        public float radius;
        public int maxTargets;
    }

    public class NetworkedBodyAttachment : NetworkBehaviour
    {
        private static readonly List<NetworkedBodyAttachment> instances = new List<NetworkedBodyAttachment>();
        public GameObject attachedBodyObject;
        public CharacterBody attachedBody => attachedBodyObject ? attachedBodyObject.GetComponent<CharacterBody>() : null;

        private void Awake() => instances.Add(this);
        private void OnDestroy() => instances.Remove(this);

        public static void FindBodyAttachments(CharacterBody body, List<NetworkedBodyAttachment> output) =>
            output.AddRange(instances.Where(a => a && a.attachedBody == body));

        public void AttachToGameObjectAndSpawn(GameObject newAttachedBodyObject, string attachmentName = null)
        {
            attachedBodyObject = newAttachedBodyObject;
            transform.SetParent(newAttachedBodyObject.transform);
            transform.localPosition = Vector3.zero;
            NetworkServer.Spawn(gameObject);
        }
    }

    public class BeginRapidlyActivatingAndDeactivating : MonoBehaviour
    {
        public float blinkFrequency = 10f;
        public float delayBeforeBeginningBlinking = 0.5f;
        public GameObject blinkingRootObject;
        public float fixedAge;
        private float blinkStopwatch;

        private void FixedUpdate()
        {
            fixedAge += Time.fixedDeltaTime;
            if (fixedAge < delayBeforeBeginningBlinking || !blinkingRootObject) return;
            blinkStopwatch += Time.fixedDeltaTime;
            if (blinkStopwatch < 1f / blinkFrequency) return;
            blinkStopwatch -= 1f / blinkFrequency;
            blinkingRootObject.SetActive(!blinkingRootObject.activeInHierarchy);
        }
    }

    public class ShakeEmitter : MonoBehaviour { }
    public class ApplyTorqueOnStart : MonoBehaviour { public Vector3 localTorque; public bool randomize; }
}

namespace RoR2.Orbs
{
    public class Orb
    {
        public Vector3 origin;
        public HurtBox target;
        public float duration;
        internal float age;
        public virtual void Begin() { }
        public virtual void OnArrival() { }
    }

    public class HealOrb : Orb
    {
        public float healValue;
        public float overrideDuration = 0.3f;
        public override void Begin() => duration = overrideDuration;
        public override void OnArrival()
        {
            if (target && target.healthComponent) target.healthComponent.Heal(healValue, default);
        }
    }

    // Flies each orb for its duration, then it arrives.
    public class OrbManager : MonoBehaviour
    {
        private static OrbManager _instance;
        private readonly List<Orb> orbs = new List<Orb>();
        public static OrbManager instance => _instance ? _instance : (_instance = new GameObject("OrbManager").AddComponent<OrbManager>());

        public void AddOrb(Orb orb)
        {
            orb.Begin();
            orbs.Add(orb);
        }

        private void FixedUpdate()
        {
            foreach (var orb in orbs.ToArray())
            {
                orb.age += Time.fixedDeltaTime;
                if (orb.age < orb.duration) continue;
                orbs.Remove(orb);
                orb.OnArrival();
            }
        }
    }
}

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab;
        public bool allowPrediction = true;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
    }

    // Moves forward at its speed until stuck, and is destroyed after its lifetime.
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 60f;
        public float lifetime = 5f;
        private float stopwatch;

        private void FixedUpdate()
        {
            var stick = GetComponent<ProjectileStickOnImpact>();
            if (!stick || !stick.stuck) transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= lifetime) Destroy(gameObject);
        }
    }

    // While not stuck, sticks to the first hurt box (not the owner's) within 1 unit of the path of the last step, then follows it.
    public class ProjectileStickOnImpact : MonoBehaviour
    {
        public bool ignoreCharacters, ignoreWorld, alignNormals = true;
        public string stickSoundString;
        public bool stuck { get; private set; }
        public GameObject victim { get; private set; }
        private Vector3 lastPosition;

        private void Awake() => lastPosition = transform.position;

        private void FixedUpdate()
        {
            var position = transform.position;
            // ignoreWorld, alignNormals and stickSoundString have no effect here. Only hurt boxes
            // are struck, no sound plays and the rotation is kept, whereas the game can stick to
            // world geometry, align to the hit surface and play the stick sound.
            if (stuck || ignoreCharacters) return;
            var path = position - lastPosition;
            var owner = GetComponent<ProjectileController>().owner;
            var hit = HurtBox.live
                .Where(h => h.healthComponent && h.healthComponent.gameObject != owner)
                .Select(h => new { h, along = path.magnitude > 0 ? Mathf.Clamp(Vector3.Dot(h.transform.position - lastPosition, path.normalized), 0f, path.magnitude) : 0f })
                .Where(x => Vector3.Distance(lastPosition + path.normalized * x.along, x.h.transform.position) <= 1f)
                .OrderBy(x => x.along).FirstOrDefault();
            lastPosition = position;
            if (hit == null) return;
            stuck = true;
            victim = hit.h.healthComponent.gameObject;
            transform.SetParent(hit.h.transform);
        }
    }

    /// <summary>
    /// Empty here, so the projectile never explodes on impact or when its life ends, unlike the
    /// game's component.
    /// </summary>
    public class ProjectileImpactExplosion : MonoBehaviour { }
    public class ProjectileGhostController : MonoBehaviour { }
    public class ProjectileNetworkTransform : NetworkBehaviour { public bool allowClientsideCollision; }

    // Fires an overlap attack every step for damage x damageCoefficient with the owner's team, resetting its hits every resetInterval.
    [RequireComponent(typeof(ProjectileController))]
    [RequireComponent(typeof(ProjectileDamage))]
    public class ProjectileOverlapAttack : MonoBehaviour
    {
        public float damageCoefficient = 1f;
        public float resetInterval = -1f;
        private OverlapAttack attack;
        private float resetStopwatch;

        private void FixedUpdate()
        {
            var owner = GetComponent<ProjectileController>().owner;
            if (attack == null) attack = new OverlapAttack { hitBoxGroup = GetComponent<HitBoxGroup>(), inflictor = gameObject };
            if (resetInterval > 0f)
            {
                resetStopwatch += Time.fixedDeltaTime;
                if (resetStopwatch >= resetInterval) { resetStopwatch -= resetInterval; attack.ResetIgnoredHealthComponents(); }
            }
            attack.attacker = owner;
            attack.teamIndex = TeamComponent.GetObjectTeam(owner);
            attack.damage = GetComponent<ProjectileDamage>().damage * damageCoefficient;
            attack.isCrit = GetComponent<ProjectileDamage>().crit;
            attack.Fire();
        }
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f)
        {
            // The target argument is never used here, while the game hands it to the projectile's
            // target component.
            var projectile = Object.Instantiate(prefab, position, rotation);
            projectile.GetComponent<ProjectileController>().owner = owner;
            var projectileDamage = projectile.GetComponent<ProjectileDamage>();
            if (projectileDamage)
            {
                projectileDamage.damage = damage;
                projectileDamage.force = force;
                projectileDamage.crit = crit;
                projectileDamage.damageColorIndex = damageColorIndex;
            }
            var simple = projectile.GetComponent<ProjectileSimple>();
            if (simple && speedOverride >= 0f) simple.desiredForwardSpeed = speedOverride;
            NetworkServer.Spawn(projectile);
        }
    }
}
