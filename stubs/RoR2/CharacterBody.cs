// Stand-in for the game's character: CharacterBody, HealthComponent, teams, input, model, hurt boxes, buffs and masters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum BuffIndex { None = -1 }

    public class BuffDef : ScriptableObject
    {
        public BuffIndex buffIndex = BuffIndex.None;
        public Color buffColor;
        public bool canStack;
        public bool isDebuff;
        public EliteDef eliteDef;
        public Sprite iconSprite;
    }

    public class EliteDef : ScriptableObject { }

    public static class BuffCatalog
    {
        internal static BuffDef[] buffDefs = new BuffDef[0];
        public static BuffDef GetBuffDef(BuffIndex buffIndex) => buffIndex >= 0 && (int)buffIndex < buffDefs.Length ? buffDefs[(int)buffIndex] : null;
    }

    public class CharacterBody : MonoBehaviour
    {
        public string baseNameToken;
        public Texture portraitIcon;
        public GameObject _defaultCrosshairPrefab;
        public float baseMaxHealth = 110f, baseRegen = 1f, baseDamage = 12f, baseAttackSpeed = 1f, baseArmor = 0f, baseCrit = 1f;
        public HurtBox mainHurtBox;

        public float maxHealth { get; set; }
        public float regen { get; set; }
        public float damage { get; set; }
        public float attackSpeed { get; set; }
        public float armor { get; set; }
        public float crit { get; set; }
        public float barrierDecayRate { get; set; }
        public float aimTimer { get; private set; }
        public float outOfDangerStopwatch { get; internal set; }
        public bool outOfDanger => outOfDangerStopwatch >= 7f;

        public HealthComponent healthComponent { get; private set; }
        public TeamComponent teamComponent { get; private set; }
        public SkillLocator skillLocator { get; private set; }
        public InputBankTest inputBank { get; private set; }
        public CharacterDirection characterDirection { get; private set; }
        public ModelLocator modelLocator { get; private set; }
        public CharacterMaster master { get; internal set; }
        public Vector3 corePosition => transform.position;
        public float radius => GetComponent<CapsuleCollider>() ? GetComponent<CapsuleCollider>().radius : 1f;

        private readonly Dictionary<BuffIndex, int> buffs = new Dictionary<BuffIndex, int>();
        private readonly List<KeyValuePair<BuffIndex, float>> timedBuffs = new List<KeyValuePair<BuffIndex, float>>();

        private void Awake() => On.RoR2.CharacterBody.Run(On.RoR2.CharacterBody.awake, self => self.AwakeBody(), this);

        private void AwakeBody()
        {
            healthComponent = GetComponent<HealthComponent>();
            teamComponent = GetComponent<TeamComponent>();
            skillLocator = GetComponent<SkillLocator>();
            inputBank = GetComponent<InputBankTest>();
            characterDirection = GetComponent<CharacterDirection>();
            modelLocator = GetComponent<ModelLocator>();
            RecalculateStats();
            if (healthComponent) healthComponent.health = maxHealth;
        }

        private void FixedUpdate() => On.RoR2.CharacterBody.Run(On.RoR2.CharacterBody.fixedUpdate, self => self.FixedUpdateBody(), this);

        private void FixedUpdateBody()
        {
            outOfDangerStopwatch += Time.fixedDeltaTime;
            aimTimer = Mathf.Max(0f, aimTimer - Time.fixedDeltaTime);
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var timed = timedBuffs[i];
                timedBuffs[i] = new KeyValuePair<BuffIndex, float>(timed.Key, timed.Value - Time.fixedDeltaTime);
                if (timed.Value - Time.fixedDeltaTime > 0f) continue;
                timedBuffs.RemoveAt(i);
                SetBuffCount(timed.Key, GetBuffCount(timed.Key) - 1);
            }
        }

        public void RecalculateStats() => On.RoR2.CharacterBody.Run(On.RoR2.CharacterBody.recalculateStats, self => self.RecalculateStatsBody(), this);

        private void RecalculateStatsBody()
        {
            // Stats are copied straight from the base values, ignoring level, items and buffs, all
            // of which the game adds in; barrier decays over 30 seconds of max health here, where
            // the game also counts shield.
            maxHealth = baseMaxHealth;
            regen = baseRegen;
            damage = baseDamage;
            attackSpeed = baseAttackSpeed;
            armor = baseArmor;
            crit = baseCrit;
            barrierDecayRate = maxHealth / 30f;
        }

        public void OnBuffFirstStackGained(BuffDef buffDef) => On.RoR2.CharacterBody.Run(On.RoR2.CharacterBody.onBuffFirstStackGained, (self, def) => { }, this, buffDef);
        public void OnBuffFinalStackLost(BuffDef buffDef) => On.RoR2.CharacterBody.Run(On.RoR2.CharacterBody.onBuffFinalStackLost, (self, def) => { }, this, buffDef);

        public int GetBuffCount(BuffIndex buffType) => buffs.TryGetValue(buffType, out var count) ? count : 0;
        public int GetBuffCount(BuffDef buffDef) => buffDef ? GetBuffCount(buffDef.buffIndex) : 0;
        public bool HasBuff(BuffDef buffDef) => GetBuffCount(buffDef) > 0;

        public void SetBuffCount(BuffIndex buffType, int newCount)
        {
            int old = GetBuffCount(buffType);
            newCount = Math.Max(0, newCount);
            if (old == newCount) return;
            buffs[buffType] = newCount;
            if (old == 0) OnBuffFirstStackGained(BuffCatalog.GetBuffDef(buffType));
            if (newCount == 0) OnBuffFinalStackLost(BuffCatalog.GetBuffDef(buffType));
            // Stats are recalculated at once on every count change, whereas the game only marks
            // them dirty and recalculates on its next update.
            RecalculateStats();
        }

        // Makes the buff exactly `stacks` timed stacks of `duration` seconds, without passing through zero.
        internal void SetTimedBuff(BuffIndex buffType, int stacks, float duration)
        {
            timedBuffs.RemoveAll(t => t.Key == buffType);
            for (int i = 0; i < stacks; i++) timedBuffs.Add(new KeyValuePair<BuffIndex, float>(buffType, duration));
            SetBuffCount(buffType, stacks);
        }

        public void SetAimTimer(float duration) => aimTimer = duration;
        private static readonly System.Random random = new System.Random();
        /// <summary>
        /// Rolls with System.Random against crit as a percentage, e.g. crit 1 succeeds about 1 roll
        /// in 100; luck from the master, which the game's roll applies, is ignored.
        /// </summary>
        public bool RollCrit() => random.NextDouble() * 100.0 < crit;
    }

    public class HealthComponent : MonoBehaviour
    {
        public static class AssetReferences
        {
            public static GameObject damageRejectedPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/DamageRejected");
            public static GameObject pulverizedEffectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/PulverizedEffect");
        }

        public float health;
        public float barrier;
        public CharacterBody body { get; private set; }
        public float fullHealth => body.maxHealth;
        public float fullBarrier => fullHealth;
        public bool alive => health > 0f;

        private void Awake() => body = GetComponent<CharacterBody>();

        private void FixedUpdate()
        {
            if (!alive) return;
            if (body.regen > 0f) Heal(body.regen * Time.fixedDeltaTime, default, false);
            barrier = Mathf.Max(0f, barrier - body.barrierDecayRate * Time.fixedDeltaTime);
        }

        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Run(On.RoR2.HealthComponent.takeDamage, (self, info) => self.TakeDamageBody(info), this, damageInfo);

        private void TakeDamageBody(DamageInfo damageInfo)
        {
            if (damageInfo.rejected || !alive) return;
            float armor = body.armor;
            // The armor factor matches the game (armor 50 gives 100/150, so 12 damage becomes 8;
            // armor -50 gives 2 - 100/150, about 1.33), but here crit does not double the damage,
            // there is no shield, and reaching zero health only clamps without any death handling,
            // all unlike the game's HealthComponent.
            float amount = damageInfo.damage * (armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor));
            float fromBarrier = Mathf.Min(barrier, amount);
            barrier -= fromBarrier;
            health = Mathf.Max(0f, health - (amount - fromBarrier));
            body.outOfDangerStopwatch = 0f;
        }

        public float Heal(float amount, ProcChainMask procChainMask, bool nonRegen = true)
        {
            if (!alive || amount <= 0f) return 0f;
            float healed = Mathf.Min(amount, fullHealth - health);
            health += healed;
            return healed;
        }

        public void AddBarrier(float value)
        {
            if (alive) barrier = Mathf.Min(barrier + value, fullBarrier);
        }
    }

    public enum TeamIndex : sbyte { None = -1, Neutral, Player, Monster }

    public struct TeamMask
    {
        public byte a;
        /// <summary>
        /// Only three teams exist here, so bits 0 to 2 (value 7) cover all of them; the game's
        /// TeamIndex also has Lunar and Void, whose bits this mask lacks.
        /// </summary>
        public static TeamMask all => new TeamMask { a = 7 };
        public bool HasTeam(TeamIndex teamIndex) => teamIndex >= 0 && (a & (1 << (int)teamIndex)) != 0;
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
        public static TeamIndex GetObjectTeam(GameObject gameObject) =>
            gameObject && gameObject.GetComponent<TeamComponent>() ? gameObject.GetComponent<TeamComponent>().teamIndex : TeamIndex.None;
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState { public bool down; }
        public ButtonState skill1, skill2, skill3, skill4;
        public Vector3 aimOrigin => transform.position;
        public Vector3 aimDirection { get; set; } = Vector3.forward;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward = Vector3.forward;
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
    }

    public class ItemDisplayRuleSet : ScriptableObject { }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair { public string name; public Transform transform; }
        public NameTransformPair[] transformPairs = new NameTransformPair[0];
        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
        public GameObject FindChildGameObject(string childName) => FindChild(childName) ? FindChild(childName).gameObject : null;
    }

    public class CharacterModel : MonoBehaviour
    {
        public struct RendererInfo
        {
            public Material defaultMaterial;
            public Renderer renderer;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public ItemDisplayRuleSet itemDisplayRuleSet;
        public List<TemporaryOverlay> temporaryOverlays = new List<TemporaryOverlay>();
        public List<Material> currentOverlays = new List<Material>();
        public ChildLocator childLocator { get; private set; }

        private void Awake() => On.RoR2.CharacterModel.Run(On.RoR2.CharacterModel.awake, self => self.childLocator = self.GetComponent<ChildLocator>(), this);
        private void FixedUpdate() => UpdateOverlays();
        private void UpdateOverlays() => On.RoR2.CharacterModel.Run(On.RoR2.CharacterModel.updateOverlays,
            self => self.currentOverlays = self.temporaryOverlays.Where(o => o).Select(o => o.originalMaterial).ToList(), this);
    }

    public class TemporaryOverlay : MonoBehaviour
    {
        public float duration = 1f;
        public AnimationCurve alphaCurve;
        public bool animateShaderAlpha;
        public bool destroyComponentOnEnd;
        public Material originalMaterial;
        private CharacterModel model;
        private float stopwatch;

        public void AddToCharacerModel(CharacterModel characterModel)
        {
            model = characterModel;
            model.temporaryOverlays.Add(this);
            model.currentOverlays.Add(originalMaterial);
        }

        private void FixedUpdate()
        {
            // Only the lifetime is tracked; alphaCurve and animateShaderAlpha are unused here,
            // while the game fades the overlay material along the curve over the duration.
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= duration && destroyComponentOnEnd) Destroy(this);
        }

        private void OnDestroy()
        {
            if (!model) return;
            model.temporaryOverlays.Remove(this);
            model.currentOverlays.Remove(originalMaterial);
        }
    }

    public class HurtBox : MonoBehaviour
    {
        internal static readonly List<HurtBox> live = new List<HurtBox>();
        public HealthComponent healthComponent;
        public TeamIndex teamIndex => healthComponent && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
        private void OnEnable() => live.Add(this);
        private void OnDisable() => live.Remove(this);
    }

    public struct HurtBoxReference
    {
        public NetworkInstanceId rootObjectId;
        public byte hurtBoxIndexPlusOne;

        public static HurtBoxReference FromHurtBox(HurtBox hurtBox)
        {
            if (!hurtBox || !hurtBox.healthComponent) return default;
            var hurtBoxes = hurtBox.healthComponent.GetComponentsInChildren<HurtBox>();
            return new HurtBoxReference
            {
                rootObjectId = hurtBox.healthComponent.GetComponent<NetworkIdentity>().netId,
                hurtBoxIndexPlusOne = (byte)(Array.IndexOf(hurtBoxes, hurtBox) + 1)
            };
        }

        public void Write(NetworkWriter writer) { writer.Write(rootObjectId); writer.Write(hurtBoxIndexPlusOne); }
        public void Read(NetworkReader reader) { rootObjectId = reader.ReadNetworkId(); hurtBoxIndexPlusOne = reader.ReadByte(); }

        public GameObject ResolveGameObject()
        {
            var root = Util.FindNetworkObject(rootObjectId);
            if (!root || hurtBoxIndexPlusOne == 0) return root;
            var hurtBoxes = root.GetComponentsInChildren<HurtBox>();
            return hurtBoxIndexPlusOne <= hurtBoxes.Length ? hurtBoxes[hurtBoxIndexPlusOne - 1].gameObject : null;
        }
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class CharacterMaster : MonoBehaviour
    {
        public GameObject bodyPrefab;
        public TeamIndex teamIndex = TeamIndex.Player;
        private CharacterBody body;

        public CharacterBody SpawnBody(Vector3 position, Quaternion rotation)
        {
            var bodyObject = Instantiate(bodyPrefab, position, rotation);
            body = bodyObject.GetComponent<CharacterBody>();
            body.master = this;
            body.teamComponent.teamIndex = teamIndex;
            NetworkServer.Spawn(bodyObject);
            return body;
        }

        public CharacterBody GetBody() => body;
    }

    [Flags]
    public enum DamageType : uint { Generic = 0 }
    public enum DamageColorIndex { Default, Poison, Bleed, Heal, CritHeal, DeathMark }
    public struct ProcChainMask { }

    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public bool rejected;
        public float procCoefficient = 1f;
        public DamageType damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }
}
