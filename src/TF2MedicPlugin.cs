/*
 * BepInEx entry point for the Medic survivor mod. Awake runs setup in order: logging, assets,
 * config, states, buffs, the networked heal trail, projectiles, tokens, item displays, the
 * survivor and content pack. It then installs game hooks, reserves a damage type, registers
 * network messages and adds keyword text. The hooks wrap game methods to attach Medic controllers
 * and block damage while uber buffs are active. They also detonate Experimental Treatment stacks
 * on crossbow hits, add Aftercare stacks, adjust armor, regen and barrier decay, draw the uber
 * overlay and play uber sounds.
 */
using BepInEx;
using UnityEngine;
using UnityEngine.Rendering;
using R2API.Utils;
using System;
using System.Linq;
using EntityStates;
using RoR2;
using RoR2.Projectile;
using R2API;
using R2API.Networking;
using UnityEngine.AddressableAssets;
using R2API.Networking.Interfaces;
using UnityEngine.Networking;
using TF2MedicMod.Modules;
using TF2MedicMod.Content.Controllers;

namespace TF2MedicMod
{
    [BepInDependency(R2API.R2API.PluginGUID, BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(R2API.Utils.CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    [R2APISubmoduleDependency(nameof(PrefabAPI), nameof(LanguageAPI), nameof(SoundAPI), nameof(NetworkingAPI), nameof(DotAPI), nameof(DamageAPI))]
    public class TF2MedicPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.Rentavo.TF2MedicMod";
        public const string MODNAME = "TF2MedicMod";
        public const string MODVERSION = "0.1.0";

        // a prefix for name tokens to prevent conflicts- please capitalize all name tokens for convention
        public const string DEVELOPER_PREFIX = "SYTAVIO";

        internal static GameObject CentralNetworkObj;
        private static GameObject _centralNetworkObjSpawned;
        public static GameObject healCrossTrail;
        public static DamageAPI.ModdedDamageType CrossbowHit;

        /// <summary>
        /// Set at the start of Awake so other code can reach the running plugin.
        /// </summary>
        public static TF2MedicPlugin instance;

        /// <summary>
        /// A single plugin field, not per body: every body with isUberingBuff adds to this same
        /// stopwatch in CharacterBody_FixedUpdate.
        /// </summary>
        private float stopwatch = 0f;
        /// <summary>
        /// Seconds between special-stock deductions while ubering, so at most ten stocks are spent
        /// per second.
        /// </summary>
        private float tickInterval = 0.1f;

        private void Awake()
        {
            instance = this;

            // Done first so the Log helper has a source for all setup that follows.
            Log.Init(Logger);
            Assets.Initialize();
            Modules.Config.ReadConfig();
            States.RegisterStates();
            Buffs.RegisterBuffs();
            registerHealTrail();
            Projectiles.RegisterProjectiles(); 
            Tokens.AddTokens();
            ItemDisplays.PopulateDisplays();
            
            // survivor initialization
            new Modules.Survivors.Medic().Initialize();

            // now make a content pack and add it
            new ContentPacks().Initialize();

            //Hook
            Hook(); 

            // The hooks read CrossbowHit only when damage is dealt, so reserving it after Hook
            // still happens before they use it.
            CrossbowHit = DamageAPI.ReserveDamageType();
            SetupNetworkMessages();

            // English strings for the keyword tokens; the style tags are the game's rich-text
            // classes for keyword names and highlights.
            LanguageAPI.Add("KEYWORD_OVERHEAL", "<style=cKeywordName><style=cIsHealing>Overheal</style></style><style=cSub>If health is full, healing recieved from this " +
                "ability is instead <style=cIsHealing>applied as a barrier.</style> " +
                "Barrier amount is capped at 50% of the maximum.</style>");

            LanguageAPI.Add("KEYWORD_AFTERCARE", "<style=cKeywordName><style=cIsHealing>Aftercare</style></style><style=cSub>Barrier decay is significantly slowed. Allies also apply" +
                "<style=cIsDamage> Experimental Treatment</style> to enemies.</style>");

            LanguageAPI.Add("KEYWORD_INVERSEFALLOFF", "<style=cKeywordName><style=cIsHealing>Inverse Falloff</style></style><style=cSub>Damage and healing from this ability " +
                "increases with distance.</style>");

            LanguageAPI.Add("KEYWORD_EXPERIMENTAL", "<style=cKeywordName><style=cIsDamage>Experimental Treatment</style></style><style=cSub>Does nothing on its own, but hits from " +
                "Medic's Secondary Skill consumes the buff for various effects.</style>");

            LanguageAPI.Add("KEYWORD_EX_DETONATION", "<style=cKeywordName><style=cIsDamage>Experimental Detonation</style></style><style=cSub>Enemies that have stacks of Experimental Treatment " +
                "explode in a small radius for <style=cIsDamage>2% of their missing health</style> per stack.</style>");
        }

        //Registers the healing trails. Needed for uber chain healing
        private void registerHealTrail()
        {
            // Clones the bundle asset under a new name so the bundle's own prefab is not changed.
            healCrossTrail =
            PrefabAPI.InstantiateClone(Assets.mainAssetBundle.LoadAsset<GameObject>("HealCrossTrail"), "HealCrossTrailClone", true);

            // A network prefab needs a NetworkIdentity, so one is added if the asset lacks it.
            var networkIdentity = healCrossTrail.GetComponent<NetworkIdentity>();
            if (!networkIdentity)
            {
                networkIdentity = healCrossTrail.AddComponent<NetworkIdentity>();
            }
            // The tracker is handed the ParticleSystem on the clone's root object; GetComponent
            // returns null if the root has none.
            healCrossTrail.AddComponent<TrailMovementTracker>().particleSys = healCrossTrail.GetComponent<ParticleSystem>();

            PrefabAPI.RegisterNetworkPrefab(healCrossTrail);
        }
        private void registerMedicShield()
        {
        }

        private void Hook()
        {
            // Each handler wraps the game method and calls orig, so the game's own behavior still
            // runs.
            On.RoR2.CharacterBody.RecalculateStats += CharacterBody_RecalculateStats;
            On.RoR2.CharacterModel.Awake += CharacterModel_Awake;
            On.RoR2.CharacterModel.UpdateOverlays += CharacterModel_UpdateOverlays;
            On.RoR2.CharacterBody.Awake += CharacterBody_Awake;
            On.RoR2.HealthComponent.TakeDamage += HealthComponent_TakeDamage;
            On.RoR2.CharacterBody.FixedUpdate += CharacterBody_FixedUpdate;
            On.RoR2.CharacterBody.OnBuffFirstStackGained += CharacterBody_OnBuffFirstStackGained;
            On.RoR2.CharacterBody.OnBuffFinalStackLost += CharacterBody_OnBuffFinalStackLost;
        }
        private void SetupNetworkMessages()
        {
            // Registers SyncBeamStuff so instances of it can be sent and received over the
            // network.
            NetworkingAPI.RegisterMessageType<Content.NetworkStuff.SyncBeamStuff>();
        }

        //Material overlay for Uber
        private void CharacterModel_UpdateOverlays(On.RoR2.CharacterModel.orig_UpdateOverlays orig, CharacterModel self)
        {
            // orig runs first, so the uber overlay is added after the game's own overlay update.
            orig(self);
            if (self)
            {
                // Either uber buff qualifies; an existing UberChargeOverlayController is what
                // stops a new overlay from being stacked on every update.
                if (self.body && (self.body.HasBuff(Buffs.uberBuff) || self.body.HasBuff(Buffs.isUberingBuff)))
                {
                    UberChargeOverlayController uberController = self.body.GetComponent<UberChargeOverlayController>();

                    if (!uberController)
                    {
                        uberController = self.body.gameObject.AddComponent<UberChargeOverlayController>();
                        uberController.body = self.body;

                        TemporaryOverlay temporaryOverlay = self.gameObject.AddComponent<TemporaryOverlay>();
                        // Infinite duration means the overlay never times out on its own; the
                        // controller is given a reference to it below.
                        temporaryOverlay.duration = float.PositiveInfinity;
                        // Alpha goes from 1 at the start of the curve to 0 at its end.
                        temporaryOverlay.alphaCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
                        temporaryOverlay.animateShaderAlpha = true;
                        temporaryOverlay.destroyComponentOnEnd = true;
                        temporaryOverlay.originalMaterial = Assets.mainAssetBundle.LoadAsset<Material>("matUber");
                        // Copies the render queue and global illumination flags from the game's
                        // doppelganger material so the uber material draws in the same order.
                        temporaryOverlay.originalMaterial.renderQueue = RoR2.LegacyResourcesAPI.Load<Material>("Materials/matDoppelganger").renderQueue;
                        temporaryOverlay.originalMaterial.globalIlluminationFlags = RoR2.LegacyResourcesAPI.Load<Material>("Materials/matDoppelganger").globalIlluminationFlags;
                        temporaryOverlay.AddToCharacerModel(self);
                        uberController.overlay = temporaryOverlay;
                    }

                    return;
                }
            }
        }

        //Attach things to Medic upon his awakening
        private void CharacterBody_Awake(On.RoR2.CharacterBody.orig_Awake orig, CharacterBody self)
        {
            orig(self);
            // Controllers attach only to bodies with the Medic name token, and each is added only
            // if missing, so running Awake again adds no duplicates.
            if (self.baseNameToken.Equals("SYTAVIO_TF2MEDIC_BODY_NAME"))
            {
                //Add the Patient tracker
                if (!(self.gameObject.GetComponent<PatientTracker>()))
                {
                    self.gameObject.AddComponent<PatientTracker>();
                }

                //Add controller to give stacks of Out of Combat.
                if (!(self.gameObject.GetComponent<OutOfCombatController>()))
                {
                    self.gameObject.AddComponent<OutOfCombatController>();
                }

                //Add Medic Healing Controller
                if (!(self.gameObject.GetComponent<MedicHealController>()))
                {
                    self.gameObject.AddComponent<MedicHealController>();
                }

                //Add Medic Shielding Controller
                if (!(self.gameObject.GetComponent<MedicShieldController>()))
                {
                    self.gameObject.AddComponent<MedicShieldController>();
                }
            }
        }

        //Keeps the ubering buff going by consuming special stock while the player is ubering.
        private void CharacterBody_FixedUpdate(On.RoR2.CharacterBody.orig_FixedUpdate orig, CharacterBody self)
        {
            orig(self);

            //While the player is charging uber, make them consume uber charge to apply uber.
            if (self.HasBuff(Buffs.isUberingBuff))
            {
                // Time builds up only while the buff is present.
                stopwatch += Time.fixedDeltaTime;
                // Each tick with stock left reapplies the buff with a duration argument of 1.5 and
                // spends one stock. Once stock runs out the reapplying stops and the buff is left
                // to expire. Example: 20 stock lasts 20 ticks, about 2 s.
                if (stopwatch >= tickInterval && self.skillLocator.special.stock > 0)
                {
                    NetworkingHelpers.ApplyBuff(self, Buffs.isUberingBuff.buffIndex, 1, 1.5f);
                    self.skillLocator.special.DeductStock(1);

                    // Reset to zero rather than reduced, so any time past the interval is dropped.
                    stopwatch = 0;
                }
            }
        }

        //Prevents incoming damage while Medic is in his special state.
        private void HealthComponent_TakeDamage(On.RoR2.HealthComponent.orig_TakeDamage orig, HealthComponent self, DamageInfo damageInfo)
        {
            // Runs before orig so the game sees the hit as rejected; the rejection effect spawns
            // at the hit position.
            if (self.body.HasBuff(Buffs.uberBuff) || self.body.HasBuff(Buffs.isUberingBuff))
            {
                EffectManager.SpawnEffect(HealthComponent.AssetReferences.damageRejectedPrefab, new EffectData
                {
                    origin = damageInfo.position
                }, transmit: true);

                damageInfo.rejected = true;
            }

            // Detonation needs a crossbow-tagged hit that was not rejected, so a target protected
            // by uber never detonates.
            if (DamageAPI.HasModdedDamageType(damageInfo, CrossbowHit) && !damageInfo.rejected)
            {
                //Experimental Treatment explosions
                if (self.body && self.body.HasBuff(Buffs.experimentalTreatmentDebuff))
                {
                    int debuffCount = self.body.GetBuffCount(Buffs.experimentalTreatmentDebuff);
                    // Holds missing health taken before this hit's damage is applied, because orig
                    // runs later.
                    float damageMultiplier = self.fullHealth - self.health;
                    // Blast damage is 2% of missing health per stack. For example, 3 stacks on a
                    // target missing 400 health deal 3 * 2 * 400 / 100 = 24 damage.
                    float actualDamageMultiplier = debuffCount * 2f * (damageMultiplier / 100f);
                    // The blast is on the attacker's team, with zero proc coefficient, no crit and
                    // no falloff, so every target in the 10-unit radius takes the full amount.
                    BlastAttack blastAttack = new BlastAttack
                    {
                        attacker = damageInfo.attacker.gameObject,
                        inflictor = damageInfo.attacker.gameObject,
                        teamIndex = TeamComponent.GetObjectTeam(damageInfo.attacker.gameObject),
                        position = self.body.corePosition,
                        procCoefficient = 0,
                        radius = 10f,
                        baseForce = 0f,
                        baseDamage = actualDamageMultiplier,
                        falloffModel = BlastAttack.FalloffModel.None,
                        crit = false,
                        damageColorIndex = DamageColorIndex.DeathMark,
                        attackerFiltering = AttackerFiltering.NeverHitSelf
                    };

                    blastAttack.Fire();
                    // Called with a count of 0 to clear the consumed stacks, so each set of stacks
                    // explodes once.
                    NetworkingHelpers.ApplyBuff(self.body, Buffs.experimentalTreatmentDebuff.buffIndex, 0, -1f);
                    EffectManager.SpawnEffect(HealthComponent.AssetReferences.pulverizedEffectPrefab, new EffectData
                    {
                        origin = damageInfo.position
                    }, transmit: true);
                }
            }

            orig(self, damageInfo);

            //Reset's the player's Out of Combat buff upon taking a hit
            if (self.body && self.body.GetComponent<OutOfCombatController>() && !damageInfo.rejected)
            {
                self.body.GetComponent<OutOfCombatController>().ResetBuff();
            }

            //Aftercare. Give experimental treatment to enemies if they get hit by an attacker that has the Aftercare buff
            if (damageInfo.attacker && damageInfo.attacker.gameObject.GetComponent<CharacterBody>() &&
                damageInfo.attacker.gameObject.GetComponent<CharacterBody>().HasBuff(Buffs.aftercareBuff))
            {
                NetworkingHelpers.ApplyBuff(self.body, Buffs.experimentalTreatmentDebuff.buffIndex, 
                    self.body.GetBuffCount(Buffs.experimentalTreatmentDebuff.buffIndex) + 1, -1f);
            }
        }

        //Plays a sound effect when Medic's idle menu appears
        private void CharacterModel_Awake(On.RoR2.CharacterModel.orig_Awake orig, CharacterModel self)
        {
            orig(self);
            // Matches a substring of the GameObject name, so clones whose names have extra text
            // still match.
            if (self.gameObject.name.Contains("MedicTF2Display"))
            {
                Util.PlaySound("MedicMenuNote", self.gameObject);
            }
        }

        //This hook is used to change Medic's stats. Such as giving Ubercharge 300 armor and Aftercare 1.5 barrier decay
        private void CharacterBody_RecalculateStats(On.RoR2.CharacterBody.orig_RecalculateStats orig, CharacterBody self)
        {
            // orig computes the stats first and the changes below are applied afterward, so they
            // are made again on every recalculation.
            orig(self);

            if (self)
            {
                //Uber armor increase
                if (self.HasBuff(Buffs.armorBuff))
                {
                    self.armor += 300f;
                }

                //Aftercare barrier decay rate change
                if (self.HasBuff(Buffs.aftercareBuff))
                {
                    // Sets the decay rate outright, replacing whatever orig computed.
                    self.barrierDecayRate = 1.5f;
                }

                //Combat Armor healing
                if (self.HasBuff(Buffs.lightCombatHealBuff))
                {
                    // Each tier adds a share of max health as regen; with 1000 max health, light
                    // adds 10, medium 15 and heavy 20. Tiers add together if more than one buff is
                    // present.
                    self.regen += self.maxHealth * 0.01f;
                }
                //Combat Armor healing
                if (self.HasBuff(Buffs.mediumCombatHealBuff))
                {
                    self.regen += self.maxHealth * 0.015f;
                }
                //Combat Armor healing
                if (self.HasBuff(Buffs.heavyCombatHealBuff))
                {
                    self.regen += self.maxHealth * 0.02f;
                }


                if (self.HasBuff(Buffs.isHealingOtherBuff))
                {
                    // Doubling comes after the tier bonuses, so they are doubled too. Example: 5
                    // base regen plus 10 from the light tier becomes 30.
                    self.regen *= 2;
                }
            }
        }

        //Hook used to trigger sound effects when uber is depleted.
        private void CharacterBody_OnBuffFinalStackLost(On.RoR2.CharacterBody.orig_OnBuffFinalStackLost orig, CharacterBody self, BuffDef buffDef)
        {
            orig(self, buffDef);
            // Sounds play only on the final stack lost and the first stack gained, so refreshing
            // the buff on every tick doesn't replay them.
            if (buffDef == Buffs.uberBuff || buffDef == Buffs.isUberingBuff)
            {
                Util.PlaySound("UberDeactivated", self.gameObject);
            }
            if (buffDef == Buffs.isShieldingBuff)
            {
            }
        }

        //Hook used to trigger sound effects when uber is activated.
        private void CharacterBody_OnBuffFirstStackGained(On.RoR2.CharacterBody.orig_OnBuffFirstStackGained orig, CharacterBody self, BuffDef buffDef)
        {
            orig(self, buffDef);

            if (buffDef == Buffs.uberBuff || buffDef == Buffs.isUberingBuff)
            {
                Util.PlaySound("UberActivated", self.gameObject);
            }
            if (buffDef == Buffs.isShieldingBuff)
            {
            }
        }
    }
}
