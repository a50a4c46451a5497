using TF2MedicMod.SkillStates;

namespace TF2MedicMod.Modules
{
    public static class States
    {
        /// <summary>
        /// Registers the states Medic's skills and his shield projectile run.
        /// </summary>
        internal static void RegisterStates()
        {
            Content.AddEntityState(typeof(Medigun));
            Content.AddEntityState(typeof(CrossbowShoot));
            Content.AddEntityState(typeof(MediShield));
            Content.AddEntityState(typeof(ActiveMedicShield));
            Content.AddEntityState(typeof(FadingMedicShield));
            Content.AddEntityState(typeof(UseUber));
        }
    }
}
