using RoR2;
using UnityEngine;

namespace TF2MedicMod.Modules
{
    internal static class ItemDisplays
    {
        internal static ItemDisplayRuleSet itemDisplayRuleSet;

        /// <summary>
        /// Borrows the base Commando model's item display rules for Medic's model.
        /// </summary>
        internal static void PopulateDisplays()
        {
            GameObject commandoBody = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody");
            itemDisplayRuleSet = commandoBody.GetComponent<ModelLocator>().modelTransform.GetComponent<CharacterModel>().itemDisplayRuleSet;
        }
    }
}
