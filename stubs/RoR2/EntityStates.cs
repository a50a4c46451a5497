// Stand-in for the game's entity states and skills: EntityState, EntityStateMachine, SkillDef, SkillFamily, GenericSkill and SkillLocator.
using System;
using System.Linq;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        private Type type;
        public SerializableEntityStateType(Type stateType) { type = stateType; }
        public Type stateType => type;
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge { get; protected set; }
        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        /// <summary>
        /// Always true here, so every state acts as if it has authority; in the game it holds only
        /// where the object has local network authority.
        /// </summary>
        public bool isAuthority => true;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);
        public TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);

        public Transform GetModelTransform()
        {
            var locator = GetComponent<ModelLocator>();
            return locator ? locator.modelTransform : null;
        }
        public Animator GetModelAnimator() => GetModelTransform() ? GetModelTransform().GetComponent<Animator>() : null;
        public ChildLocator GetModelChildLocator() => GetModelTransform() ? GetModelTransform().GetComponent<ChildLocator>() : null;

        public void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration)
        {
            var animator = GetModelAnimator();
            if (!animator) return;
            // layerName is ignored and the rate is set to 1 / duration (0.5 s gives 2), whereas
            // the game plays the state on the named layer and scales the rate so the clip's length
            // fits the duration.
            animator.SetFloat(playbackRateParam, 1f / Mathf.Max(duration, 0.001f));
            animator.Play(animationStateName);
        }

        public static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);
        public static T Instantiate<T>(T original) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(original);
        public static T Instantiate<T>(T original, Transform parent) where T : UnityEngine.Object => UnityEngine.Object.Instantiate(original, parent);
    }

    public class BaseState : EntityState
    {
        public float attackSpeedStat = 1f, damageStat, critStat;

        public override void OnEnter()
        {
            if (!characterBody) return;
            attackSpeedStat = characterBody.attackSpeed;
            damageStat = characterBody.damage;
            critStat = characterBody.crit;
        }

        public bool RollCrit() => characterBody && characterBody.RollCrit();
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;

        public bool IsKeyDownAuthority()
        {
            var skills = skillLocator;
            var input = inputBank;
            if (!skills || !input || activatorSkillSlot == null) return false;
            if (activatorSkillSlot == skills.primary) return input.skill1.down;
            if (activatorSkillSlot == skills.secondary) return input.skill2.down;
            if (activatorSkillSlot == skills.utility) return input.skill3.down;
            return activatorSkillSlot == skills.special && input.skill4.down;
        }
    }

    public class Idle : EntityState
    {
        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }

    // Runs each skill whose button is down.
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            // Only the four skill buttons are handled; the game's main state also moves, jumps and
            // sprints the character.
            base.FixedUpdate();
            var skills = skillLocator;
            var input = inputBank;
            if (!skills || !input) return;
            if (input.skill1.down && skills.primary) skills.primary.ExecuteIfReady();
            if (input.skill2.down && skills.secondary) skills.secondary.ExecuteIfReady();
            if (input.skill3.down && skills.utility) skills.utility.ExecuteIfReady();
            if (input.skill4.down && skills.special) skills.special.ExecuteIfReady();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
    }
}

namespace EntityStates.Drone.DroneWeapon
{
    public class HealBeam : BaseState
    {
        public static GameObject healBeamPrefab = LegacyResourcesAPI.Load<GameObject>("RoR2/Base/Drones/HealDroneHealBeam.prefab");
    }
}

namespace RoR2
{
    using EntityStates;

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType;
        public SerializableEntityStateType mainStateType;
        public NetworkStateMachine networker;
        public NetworkIdentity networkIdentity;
        public EntityState state { get; private set; }
        private EntityState nextState;

        private void Start()
        {
            if (initialStateType.stateType != null && state == null) SetState((EntityState)Activator.CreateInstance(initialStateType.stateType));
        }

        private void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        public void SetNextState(EntityState newNextState) => nextState = newNextState;

        public void SetNextStateToMain()
        {
            if (mainStateType.stateType != null) SetNextState((EntityState)Activator.CreateInstance(mainStateType.stateType));
            else SetNextState(new Idle());
        }

        public bool SetInterruptState(EntityState newNextState, InterruptPriority interruptPriority)
        {
            var current = nextState ?? state;
            if (current != null && current.GetMinimumInterruptPriority() > interruptPriority) return false;
            SetNextState(newNextState);
            return true;
        }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);
    }

    public class NetworkStateMachine : NetworkBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }

    public class SkillLocator : MonoBehaviour
    {
        public GenericSkill primary, secondary, utility, special;
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        public SkillDef skillDef => _skillFamily && _skillFamily.variants.Length > 0 ? _skillFamily.variants[_skillFamily.defaultVariantIndex].skillDef : null;
        public int stock { get; set; }
        public int maxStock => skillDef ? skillDef.baseMaxStock : 1;
        private float rechargeStopwatch;

        private void Awake()
        {
            if (skillDef) stock = skillDef.fullRestockOnAssign ? maxStock : 0;
        }

        private void FixedUpdate()
        {
            var def = skillDef;
            if (!def || def.rechargeStock <= 0 || stock >= maxStock) return;
            // baseRechargeInterval is used unscaled and the skill is always the family's default
            // variant, while the game applies cooldown reductions and the loadout's chosen
            // variant.
            rechargeStopwatch += Time.fixedDeltaTime;
            if (rechargeStopwatch < def.baseRechargeInterval) return;
            rechargeStopwatch = 0f;
            stock = Math.Min(maxStock, stock + def.rechargeStock);
        }

        public void AddOneStock() => stock = Math.Min(maxStock, stock + 1);
        public void DeductStock(int count) => stock = Math.Max(0, stock - count);

        public bool ExecuteIfReady()
        {
            var def = skillDef;
            if (!def || stock < def.requiredStock) return false;
            var machine = EntityStateMachine.FindByCustomName(gameObject, def.activationStateMachineName);
            if (!machine) return false;
            var newState = (EntityState)Activator.CreateInstance(def.activationState.stateType);
            if (newState is BaseSkillState skillState) skillState.activatorSkillSlot = this;
            if (!machine.SetInterruptState(newState, def.interruptPriority)) return false;
            DeductStock(def.stockToConsume);
            return true;
        }
    }
}

namespace RoR2.Skills
{
    using EntityStates;

    public class SkillDef : ScriptableObject
    {
        public string skillName, skillNameToken, skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1, rechargeStock = 1, requiredStock = 1, stockToConsume = 1;
        public bool fullRestockOnAssign = true;
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant { public SkillDef skillDef; }
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
    }
}
