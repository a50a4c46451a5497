/*
 * Channels the medigun. On entry it searches for the nearest body near the aim line, and each
 * fixed tick UpdateHealTarget keeps, drops or reacquires that target. While a target is held and
 * in range, the server attaches a beam to it. On a timer scaled by attack speed,
 * MedicHealController heals allies (adding aftercare, plus uber while the doctor is ubering) or
 * harms other teams. The authority also adds special stocks to build uber and leaves the state
 * when the key is released. currentTarget ties search, range checks and teardown together and is
 * sent through serialization.
 */
using EntityStates;
using On.RoR2.Orbs;
using RoR2;
using UnityEngine;
using static RoR2.BulletAttack;
using UnityEngine.Networking;
using System.Collections.Generic;
using TF2MedicMod.Content;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Modules;
using R2API.Networking;
using System.Linq;
using RoR2.Orbs;
using RoR2.Skills;
using UnityEngine.AddressableAssets;

namespace TF2MedicMod.SkillStates
{
    public class Medigun : BaseSkillState
    {
		protected DamageType damageType = DamageType.Generic;
		protected float damageCoefficient = 3.5f;
		protected float procCoefficient = 1f;
		protected float pushForce = 300f;
		protected Vector3 bonusForce = Vector3.zero;
		protected float baseDuration = 1f;
		protected float attackStartTime = 0.2f;
		protected float attackEndTime = 0.4f;
		protected float baseEarlyExitTime = 0.4f;
		protected float hitStopDuration = 0.012f;
		protected float attackRecoil = 0.75f;
		protected float hitHopVelocity = 4f;
		protected bool cancelled = false;
		public GameObject medibeamPrefab = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Drones/HealDroneHealBeam.prefab").WaitForCompletion();

		/// <summary>
		/// Base range; OutOfRange doubles it while a target is held, whereas FindPatient only
		/// acquires within 30 units.
		/// </summary>
		private float maxDistance = 35f;
		private float tickInterval = 0.2f;
		/// <summary>
		/// Divided by attack speed: at 1.0 one special stock is added every 0.35 s, so 100 stocks
		/// take 35 s of beam time.
		/// </summary>
		private float uberTickInterval = 0.35f;
		private float failSoundStopwatchInterval = 0.5f;

		public float duration;
		private bool hasFired;
		private Animator animator;
		private HurtBox currentTarget;
		private HealBeamController beamController;
		private bool targetFound;

		public GameObject medigunNozzle;
		public GameObject medibeamObject;
		public MedicHealController healController;
		private float stopwatch;
		private float uberStopwatch;
		private float failSoundStopwatch;
		private NetworkedBodyAttachment bodyAttachment;

		public override void OnEnter()
        {
			base.OnEnter();

			// In this state duration only sets the animation playback length; at attack speed 2 it
			// is 1 / 2 = 0.5 s.
			this.duration = baseDuration / this.attackSpeedStat;
			targetFound = false;
			animator = GetModelAnimator();
			animator.SetFloat("weaponIndex", 1f);
			Helpers.SwapToSecondary(base.characterBody);

			healController = base.characterBody.GetComponent<MedicHealController>();
			stopwatch = 0f;
			// Starting at 0.4 of the 0.5 s interval makes the first no-target sound play about 0.1
			// s after entry rather than a full interval later.
			failSoundStopwatch = failSoundStopwatchInterval - 0.1f;

			medigunNozzle = base.characterBody.modelLocator.modelTransform.gameObject.GetComponent<CharacterModel>().childLocator.FindChildGameObject("MedibeamOrigin");
			AttemptSearch(GetAimRay());
        }

        public void BuildUber()
        {
			this.skillLocator.special.AddOneStock();
			// The charged sound plays only on the step that brings the stock to exactly 100.
			if (base.characterBody.skillLocator.special.stock == 100)
			{
				Util.PlaySound("MedigunCharged", this.gameObject);
			}
		}

		public override void FixedUpdate()
		{
			base.FixedUpdate();
			this.PlayAnimation("Gesture, Override", "FireMedigun", "ShootGun.playbackRate", this.duration);

			UpdateHealTarget(base.characterBody, GetAimRay());

			if (base.isAuthority)
            {
				uberStopwatch += Time.fixedDeltaTime;
				// Uber builds only with a target, below max stock and while not already ubering.
				// uberStopwatch keeps growing otherwise, so a stock can be added on the very tick
				// a target is gained.
				if (currentTarget && uberStopwatch >= (uberTickInterval / base.characterBody.attackSpeed) && base.characterBody.skillLocator.special.stock < base.characterBody.skillLocator.special.maxStock && !base.characterBody.HasBuff(Buffs.isUberingBuff))
                {
					uberStopwatch = 0;
					BuildUber();
				}
            }

			if (base.isAuthority && !base.IsKeyDownAuthority())
			{
				this.outer.SetNextStateToMain();
			}
		}

		public override void OnExit()
		{
			// DestroyBeam also drops the target and the healing buff; the body attachment is
			// destroyed separately here because DestroyBeam leaves it.
			DestroyBeam();
			if (bodyAttachment)
            {
				Destroy(bodyAttachment.gameObject);
            }
			bodyAttachment = null;
			base.OnExit();
		}

		/// <summary>
		/// Server only: replaces any previous attachment so at most one exists, then parents the
		/// heal beam to it. healRate is 0 because healing and harm come from the tick in
		/// UpdateHealTarget, not from the beam itself.
		/// </summary>
		public void SetBeamObjects(HurtBox patient, CharacterBody doctor)
		{
			if (NetworkServer.active)
			{
				List<NetworkedBodyAttachment> bodyAttachments = new List<NetworkedBodyAttachment>();

				NetworkedBodyAttachment.FindBodyAttachments(doctor, bodyAttachments);

				if (bodyAttachment)
				{
					Destroy(bodyAttachment.gameObject);
					bodyAttachment = null;
				}

				bodyAttachment = Instantiate(LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/BodyAttachments/SiphonNearbyBodyAttachment")).GetComponent<NetworkedBodyAttachment>();
				bodyAttachment.gameObject.GetComponent<SiphonNearbyController>().radius = base.characterBody.radius * -1f;
				bodyAttachment.gameObject.GetComponent<SiphonNearbyController>().maxTargets = 0;
				bodyAttachment.AttachToGameObjectAndSpawn(doctor.gameObject, "MedicMedigunBeamNozzle");

				Transform t = bodyAttachment.gameObject.transform;

				if (t && patient)
				{
					// Parenting the beam to the attachment means destroying the attachment also
					// removes the beam.
					medibeamObject = Instantiate(EntityStates.Drone.DroneWeapon.HealBeam.healBeamPrefab, t);
					beamController = medibeamObject.GetComponent<HealBeamController>();
					beamController.healRate = 0f;
					beamController.target = patient;
					beamController.ownership.ownerObject = base.gameObject;

					NetworkServer.Spawn(medibeamObject);
				}
			}
		}
		public void DestroyBeam()
		{
			if (beamController)
			{
				if (NetworkServer.active)
				{
					beamController.BreakServer();
				}
			}

			if (medibeamObject)
			{
				Destroy(medibeamObject);
			}

			// The detach sound plays only when a target was actually held, so repeated calls stay
			// silent.
			if (currentTarget)
			{
				currentTarget = null;
				Util.PlaySound("MedigunDetach", this.gameObject);
			}

			if (base.characterBody.HasBuff(Buffs.isHealingOtherBuff))
			{
				NetworkingHelpers.ApplyBuff(base.characterBody, Buffs.isHealingOtherBuff.buffIndex, 0, -1f);
			}
		}
		public void UpdateHealTarget(CharacterBody doctor, Ray aimRay)
		{
			// Each tick runs three steps. It searches if nothing is held, drops a target that is
			// dead or beyond range, and then either runs the heal/harm tick or, with no valid
			// target, clears the buff and advances the no-target sound timer.
			if (!currentTarget)
            {
				AttemptSearch(aimRay);

			}
			if (currentTarget && (OutOfRange(currentTarget) || !currentTarget.healthComponent.alive))
			{
				
				// DestroyBeam nulls currentTarget, so the next check fails and the else branch
				// runs on this same tick.
				DestroyBeam();
				if (doctor.HasBuff(Buffs.isHealingOtherBuff))
				{
					NetworkingHelpers.ApplyBuff(doctor, Buffs.isHealingOtherBuff.buffIndex, 0, -1f);
				}
			}
			if (currentTarget && !OutOfRange(currentTarget) && currentTarget.healthComponent.alive)
			{
				// Rebuilt whenever missing; SetBeamObjects only creates objects on the server.
				if (!medibeamObject)
                {
					SetBeamObjects(currentTarget, doctor);
				}

				if (medibeamObject && doctor.modelLocator.modelTransform.gameObject.GetComponent<CharacterModel>().childLocator.FindChildGameObject("MedibeamOrigin"))
				{
					medibeamObject.transform.position = doctor.modelLocator.modelTransform.gameObject.GetComponent<CharacterModel>().childLocator.FindChildGameObject("MedibeamOrigin").transform.position;
				}

				if (!doctor.HasBuff(Buffs.isHealingOtherBuff))
				{
					NetworkingHelpers.ApplyBuff(doctor, Buffs.isHealingOtherBuff.buffIndex, 1, -1f);
				}

				if (doctor.aimTimer < 1)
				{
					doctor.SetAimTimer(1f);
				}

				stopwatch += Time.fixedDeltaTime;
				// At attack speed 1.5 the tick interval is 0.2 / 1.5 ≈ 0.133 s.
				if (stopwatch >= (tickInterval / doctor.attackSpeed))
                {
					stopwatch = 0f;
					// Same team heals and adds a 20 s aftercare buff. While the doctor is ubering,
					// the patient also gets a 1.5 s uber buff, which ticks every 0.2 s at attack
					// speed 1 renew well before it lapses. Any other team is harmed instead.
					if (currentTarget.teamIndex == doctor.teamComponent.teamIndex)
					{
						healController.RpcMedigunHeal(doctor, currentTarget);
						if (currentTarget.healthComponent.body)
                        {
							NetworkingHelpers.ApplyBuff(currentTarget.healthComponent.body, Buffs.aftercareBuff.buffIndex, 1, 20f);
						}
						if (doctor.HasBuff(Buffs.isUberingBuff))
                        {
							NetworkingHelpers.ApplyBuff(currentTarget.healthComponent.body, Buffs.uberBuff.buffIndex, 1, 1.5f);
						}
					}

					else
					{
						//Damage
						healController.RpcMedigunHarm(doctor, currentTarget);
					}

				}
				
			}

			else
			{
				if (doctor.HasBuff(Buffs.isHealingOtherBuff))
				{
					NetworkingHelpers.ApplyBuff(doctor, Buffs.isHealingOtherBuff.buffIndex, 0, -1f);
				}
				failSoundStopwatch += Time.deltaTime;
				// With no valid target, the no-target sound repeats every 0.5 s.
				if (failSoundStopwatch >= failSoundStopwatchInterval)
                {
					failSoundStopwatch = 0f;
					Util.PlaySound("MedigunNoTarget", this.gameObject);
				}
				
			}
		}
		public HurtBox GetCurrentTarget()
        {
			return currentTarget;
        }
		/// <summary>
		/// Searches all teams within 30 units and 10° of the aim ray, with line of sight, nearest
		/// first and excluding the doctor; it returns null when nothing matches.
		/// </summary>
		private HurtBox FindPatient(Ray aimRay)
		{
			BullseyeSearch search = new BullseyeSearch();

			search.teamMaskFilter = TeamMask.all;
			search.filterByLoS = true;
			search.maxDistanceFilter = 30f;
			search.maxAngleFilter = 10f;
			search.searchOrigin = aimRay.origin;
			search.searchDirection = aimRay.direction;
			search.sortMode = BullseyeSearch.SortMode.Distance;
			search.RefreshCandidates();
			search.FilterOutGameObject(gameObject);

			return search.GetResults().FirstOrDefault();
		}
		public void AttemptSearch(Ray aimRay)
        {
			currentTarget = FindPatient(aimRay);
			if (currentTarget)
			{
				Util.PlaySound("MedigunHeal", this.gameObject);
				SetBeamObjects(currentTarget, base.characterBody);
			}

		}
		public bool OutOfRange(HurtBox h)
        {
			// The limit depends on whether currentTarget is set. Both calls in UpdateHealTarget
			// hold a target, so there the limit is 35 × 2 = 70 units; with none held it would be
			// 35.
			float range = Vector3.Distance(base.characterBody.corePosition, h.healthComponent.body.corePosition);
			if (currentTarget)
            {
				return range > (maxDistance * 2);
            }

			else
				return range > maxDistance;
		}
		public override void OnSerialize(NetworkWriter writer)
        {
			base.OnSerialize(writer);
			// Written as a HurtBoxReference so remote copies of this state resolve the same
			// HurtBox.
			HurtBoxReference.FromHurtBox(this.currentTarget).Write(writer);
		}

		public override void OnDeserialize(NetworkReader reader)
        {
			base.OnDeserialize(reader);
			HurtBoxReference hurtBoxReference = default(HurtBoxReference);
			hurtBoxReference.Read(reader);
			GameObject targetObject = hurtBoxReference.ResolveGameObject();
			// An unresolved reference leaves currentTarget null, which UpdateHealTarget then
			// treats as no target.
			this.currentTarget = targetObject != null ? targetObject.GetComponent<HurtBox>() : null;
		}
	}
}
