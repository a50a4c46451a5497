/*
 * Creates and registers the mod's buffs and its damage-over-time. RegisterBuffs loads icons from
 * the game's addressable buffs, from legacy resources and from Assets.mainAssetBundle, so that
 * bundle must be loaded first. Each buff is made by AddNewBuff and handed to Content. The
 * damage-over-time is registered last because it refers to the experimental treatment debuff,
 * which must already exist.
 */
using RoR2;
using R2API;
using UnityEngine;
using R2API.Networking;
using UnityEngine.Networking;

namespace TF2MedicMod.Modules
{
    public static class Buffs
    {
        internal static BuffDef armorBuff;
        internal static BuffDef isHealingOtherBuff;
        internal static BuffDef aftercareBuff;
        internal static BuffDef isUberingBuff;
        internal static BuffDef uberBuff;
        internal static BuffDef isShieldingBuff;
        internal static BuffDef lightCombatHealBuff;
        internal static BuffDef mediumCombatHealBuff;
        internal static BuffDef heavyCombatHealBuff;
        internal static BuffDef experimentalTreatmentDebuff;
        /// <summary>
        /// Index returned by DotAPI for the debuff's damage-over-time.
        /// </summary>
        internal static DotController.DotIndex experimentalTreatmentDot;
        internal static void RegisterBuffs()
        {
            armorBuff = AddNewBuff("HenryArmorBuff", LegacyResourcesAPI.Load<Sprite>("Textures/BuffIcons/texBuffGenericShield"), Color.white, false, false);
            var aftercareBuffIcon = Assets.mainAssetBundle.LoadAsset<Sprite>("texAfterCareBuffIcon");
            aftercareBuff = AddNewBuff("AfterCareBuff", aftercareBuffIcon, Color.white, false, false);

            var uberingBuffIcon = Assets.mainAssetBundle.LoadAsset<Sprite>("texUberBuffIcon");
            // The ubering and uber buffs share one icon and differ only in colour.
            isUberingBuff = AddNewBuff("IsUberingBuff", uberingBuffIcon, Color.black, false, false);
            var uberBuffIcon = Assets.mainAssetBundle.LoadAsset<Sprite>("texUberBuffIcon");
            uberBuff = AddNewBuff("UberBuff", uberBuffIcon, Color.white, false, false);


            var isShieldingBuffIcon = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<BuffDef>("RoR2/Junk/Common/bdBodyArmor.asset").WaitForCompletion().iconSprite;
            isShieldingBuff = AddNewBuff("IsShieldingBuff", isShieldingBuffIcon, Color.blue, false, false);

            // All three out-of-combat tiers share one icon and differ only by colour: gray, yellow
            // and green.
            var combatBuffIcon = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/Croco/bdCrocoRegen.asset").WaitForCompletion().iconSprite;
            lightCombatHealBuff = AddNewBuff("LightOutOfCombatBuff", combatBuffIcon, Color.gray, false, false);
            mediumCombatHealBuff = AddNewBuff("MediumOutOfCombatBuff", combatBuffIcon, Color.yellow, false, false);
            heavyCombatHealBuff = AddNewBuff("HeavyOutOfCombatBuff", combatBuffIcon, Color.green, false, false);

            // The same body-armor icon as the shielding buff, loaded a second time.
            var healingBuffIcon = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<BuffDef>("RoR2/Junk/Common/bdBodyArmor.asset").WaitForCompletion().iconSprite;
            isHealingOtherBuff = AddNewBuff("IsHealingOtherBuff", healingBuffIcon, Color.green, false, false);

            var experimentalTreatmentDebuffIcon = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<BuffDef>("RoR2/Base/Bandit2/bdSuperBleed.asset").WaitForCompletion().iconSprite;
            // The only buff here that stacks and counts as a debuff, so repeated applications add
            // stacks.
            experimentalTreatmentDebuff = AddNewBuff("ExperimentalTreatmentDebuff", experimentalTreatmentDebuffIcon, Color.black, true, true);

            // Called after the debuff exists, because the dot definition reads that field as its
            // associated buff.
            experimentalTreatmentDot = AddMedicDot();
        }

        internal static BuffDef AddNewBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;
            // No buff made here belongs to an elite.
            buffDef.eliteDef = null;
            buffDef.iconSprite = buffIcon;

            Content.AddBuffDef(buffDef);
            return buffDef;
        }

        internal static DotController.DotIndex AddMedicDot()
		{
            // A 0.25-second interval gives four ticks per second, and the damage numbers show in
            // the crit-heal colour.
            DotController.DotDef medicDot = new DotController.DotDef
            {
                interval = 0.25f,
                damageCoefficient = 0.02f,
                associatedBuff = experimentalTreatmentDebuff,
                damageColorIndex = DamageColorIndex.CritHeal,
                resetTimerOnAdd = true
            };

            return DotAPI.RegisterDotDef(medicDot);
        }
    }
}
