/*
 * Registers the English text for Medic's name, subtitle, description and the name and description
 * of each skill, through R2API's LanguageAPI. Each key has to equal a token that Medic's body or
 * SkillDefs set, such as prefix + "PRIMARY_MEDIGUN_NAME", so the prefix here is built exactly as
 * Medic.prefix is.
 */
using R2API;

namespace TF2MedicMod.Modules
{
    internal static class Tokens
    {
        internal static void AddTokens()
        {
            // Gives SYTAVIO_TF2MEDIC_BODY_, the prefix CharacterBody_Awake matches the name token by.
            string prefix = TF2MedicPlugin.DEVELOPER_PREFIX + "_TF2MEDIC_BODY_";

            LanguageAPI.Add(prefix + "NAME", "Medic");
            LanguageAPI.Add(prefix + "SUBTITLE", "Field Surgeon");
            LanguageAPI.Add(prefix + "DESCRIPTION", "Medic keeps his allies alive with his Medigun and Crossbow, and turns the charge he builds into Ubercharge.");

            LanguageAPI.Add(prefix + "PRIMARY_MEDIGUN_NAME", "Medigun");
            // The style tags are RoR2's rich-text styles, which colour the words they enclose.
            LanguageAPI.Add(prefix + "PRIMARY_MEDIGUN_DESCRIPTION", "Beam an ally to <style=cIsHealing>heal</style> them, or an enemy to harm it and apply <style=cIsDamage>Experimental Treatment</style>. " +
                "Healed allies receive <style=cIsHealing>Overheal</style> and <style=cIsHealing>Aftercare</style>. Builds Ubercharge.");
            LanguageAPI.Add(prefix + "SECONDARY_CROSSBOW_NAME", "Crusader's Crossbow");
            LanguageAPI.Add(prefix + "SECONDARY_CROSSBOW_DESCRIPTION", "Fire a bolt that <style=cIsHealing>heals</style> allies or damages enemies with <style=cIsHealing>Inverse Falloff</style>. " +
                "Enemy hits cause <style=cIsDamage>Experimental Detonation</style>.");
            LanguageAPI.Add(prefix + "UTILITY_SHIELD_NAME", "Projectile Shield");
            LanguageAPI.Add(prefix + "UTILITY_SHIELD_DESCRIPTION", "Raise a shield in front of you that damages enemies it touches for <style=cIsDamage>125% damage</style>.");
            LanguageAPI.Add(prefix + "SPECIAL_UBER_NAME", "Ubercharge");
            LanguageAPI.Add(prefix + "SPECIAL_UBER_DESCRIPTION", "At full charge, become <style=cIsUtility>invulnerable</style> together with your Medigun's patient while the charge drains.");
        }
    }
}
