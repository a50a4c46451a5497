/*
 * Builds the Medic survivor by cloning the Commando body, swapping its model for Medic's own and
 * giving it four skills. Each skill has a family with a single variant. Initialize then registers
 * the body and a new SurvivorDef through Content. Order matters: bodyPrefab must be set before
 * CreateSkills adds its GenericSkill components to it. ItemDisplays.itemDisplayRuleSet is copied
 * when the body is built, so it is null on this model unless PopulateDisplays has run first.
 */
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using System;
using TF2MedicMod.SkillStates;
using UnityEngine;

namespace TF2MedicMod.Modules.Survivors
{
    /// <summary>
    /// Builds Medic's body, model, display and skills from a base body and registers the survivor.
    /// </summary>
    internal class Medic
    {
        internal const string bodyName = "MedicBody";
        /// <summary>
        /// Every token below is built from this prefix. Tokens.AddTokens builds the same string, so
        /// the two stay in step.
        /// </summary>
        internal const string prefix = TF2MedicPlugin.DEVELOPER_PREFIX + "_TF2MEDIC_BODY_";

        /// <summary>
        /// Set only by Initialize. They stay null when the character is disabled in the config.
        /// </summary>
        internal static GameObject bodyPrefab;
        internal static GameObject displayPrefab;
        internal static SurvivorDef survivorDef;

        internal void Initialize()
        {
            // A disabled character adds nothing to the game.
            if (!Config.CharacterEnableConfig("Medic").Value)
            {
                return;
            }

            // The body must exist before CreateSkills, which reads bodyPrefab.
            bodyPrefab = CreateBodyPrefab();
            displayPrefab = CreateDisplayPrefab();
            CreateSkills();

            survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.displayNameToken = prefix + "NAME";
            survivorDef.descriptionToken = prefix + "DESCRIPTION";

            // These go to the game only if ContentPacks copies the lists after this point.
            Content.AddCharacterBodyPrefab(bodyPrefab);
            Content.AddSurvivorDef(survivorDef);
        }

        private static GameObject CreateBodyPrefab()
        {
            // The clone keeps Commando's components, such as the health component and skill
            // locator, which the lines below reuse.
            GameObject newBody = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), bodyName);
            CharacterBody body = newBody.GetComponent<CharacterBody>();
            body.baseNameToken = prefix + "NAME";
            body.portraitIcon = Assets.LoadCharacterIconGeneric("Medic");
            body._defaultCrosshairPrefab = Assets.LoadCrosshair("Standard");

            // Medic's own model takes the place of the base body's.
            ModelLocator modelLocator = newBody.GetComponent<ModelLocator>();
            // Unity destroys the object at the end of the frame, but the model locator is pointed
            // at the new model right away.
            UnityEngine.Object.Destroy(modelLocator.modelTransform.gameObject);
            GameObject model = Assets.LoadSurvivorModel("mdlMedic");
            // Parenting the model under the body makes it move with the body.
            model.transform.SetParent(newBody.transform);
            modelLocator.modelTransform = model.transform;

            CharacterModel characterModel = model.AddComponent<CharacterModel>();
            characterModel.body = body;
            characterModel.baseRendererInfos = Assets.SetupRendererInfos(model);
            characterModel.itemDisplayRuleSet = ItemDisplays.itemDisplayRuleSet;

            // The first HurtBox in the model is tied to the body's health, so hits on it damage
            // the body. The model must contain one, or the next line throws.
            HurtBox hurtBox = model.GetComponentInChildren<HurtBox>();
            hurtBox.healthComponent = newBody.GetComponent<HealthComponent>();
            body.mainHurtBox = hurtBox;

            return newBody;
        }

        private static GameObject CreateDisplayPrefab()
        {
            // The false argument leaves this clone unregistered with the network, since it is used
            // only for display.
            GameObject display = PrefabAPI.InstantiateClone(Assets.mainAssetBundle.LoadAsset<GameObject>("MedicTF2Display"), "MedicTF2Display", false);
            CharacterModel characterModel = display.AddComponent<CharacterModel>();
            // The display model gets renderer infos but no body link.
            characterModel.baseRendererInfos = Assets.SetupRendererInfos(display);
            return display;
        }

        private static void CreateSkills()
        {
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();

            // The beam is held, never spent and never waits.
            skillLocator.primary = AddSkill(NewSkillDef("PRIMARY_MEDIGUN", typeof(Medigun), "Weapon", InterruptPriority.Any, 0f, 1, 0, 0,
                new string[] { "KEYWORD_OVERHEAL", "KEYWORD_AFTERCARE", "KEYWORD_EXPERIMENTAL" }));
            // Crossbow: one stock, needed and spent on each shot, and recharged after 1 s.
            skillLocator.secondary = AddSkill(NewSkillDef("SECONDARY_CROSSBOW", typeof(CrossbowShoot), "Weapon", InterruptPriority.Skill, 1f, 1, 1, 1,
                new string[] { "KEYWORD_INVERSEFALLOFF", "KEYWORD_EX_DETONATION" }));
            // Shield: one stock, spent on use, with a 20 s recharge.
            skillLocator.utility = AddSkill(NewSkillDef("UTILITY_SHIELD", typeof(MediShield), "Weapon", InterruptPriority.Skill, 20f, 1, 1, 1,
                new string[0]));

            // Charge is the special's stock: built by the beam, needed in full, and spent by the
            // FixedUpdate hook while ubering rather than on use.
            SkillDef uberSkillDef = NewSkillDef("SPECIAL_UBER", typeof(UseUber), "Body", InterruptPriority.Skill, 0f, 100, 100, 0, new string[0]);
            // With rechargeStock at 0, time never adds charge. With fullRestockOnAssign false,
            // Medic starts at 0 of 100 instead of full.
            uberSkillDef.rechargeStock = 0;
            uberSkillDef.fullRestockOnAssign = false;
            skillLocator.special = AddSkill(uberSkillDef);
        }

        /// <summary>
        /// For the token "PRIMARY_MEDIGUN" this sets the skill name and its name token to prefix +
        /// "PRIMARY_MEDIGUN_NAME", and the description token to prefix +
        /// "PRIMARY_MEDIGUN_DESCRIPTION". The three weapon skills run on the "Weapon" state
        /// machine, while uber runs on "Body".
        /// </summary>
        private static SkillDef NewSkillDef(string token, Type state, string stateMachine, InterruptPriority priority, float rechargeInterval,
            int maxStock, int requiredStock, int stockToConsume, string[] keywordTokens)
        {
            SkillDef skillDef = ScriptableObject.CreateInstance<SkillDef>();
            skillDef.skillName = prefix + token + "_NAME";
            skillDef.skillNameToken = prefix + token + "_NAME";
            skillDef.skillDescriptionToken = prefix + token + "_DESCRIPTION";
            skillDef.keywordTokens = keywordTokens;
            skillDef.activationState = new SerializableEntityStateType(state);
            skillDef.activationStateMachineName = stateMachine;
            skillDef.interruptPriority = priority;
            skillDef.baseRechargeInterval = rechargeInterval;
            skillDef.baseMaxStock = maxStock;
            skillDef.requiredStock = requiredStock;
            skillDef.stockToConsume = stockToConsume;
            return skillDef;
        }

        private static GenericSkill AddSkill(SkillDef skillDef)
        {
            // Each call adds a separate GenericSkill to the body prefab, and the caller assigns it
            // to its slot.
            GenericSkill skill = bodyPrefab.AddComponent<GenericSkill>();
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.variants = new SkillFamily.Variant[] { new SkillFamily.Variant { skillDef = skillDef } };
            // The family is set straight on the component's field, and both the def and the family
            // are registered so they reach the content pack.
            skill._skillFamily = family;

            Content.AddSkillDef(skillDef);
            Content.AddSkillFamily(family);
            return skill;
        }
    }
}
