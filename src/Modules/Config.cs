/*
 * Configuration helpers: CharacterEnableConfig binds a switch in the General section that is on by
 * default, keyed for example Enable Medic for Medic.
 */
using BepInEx.Configuration;

namespace TF2MedicMod.Modules
{
    public static class Config
    {
        public static void ReadConfig()
        {
        }

        public static ConfigEntry<bool> CharacterEnableConfig(string characterName, string description = "Set to false to disable this character", bool enabledDefault = true)
        {
            // TF2MedicPlugin.instance must be set before this is called.
            return TF2MedicPlugin.instance.Config.Bind<bool>("General", "Enable " + characterName, enabledDefault, description);
        }
    }
}
