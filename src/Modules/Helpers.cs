using RoR2;

namespace TF2MedicMod.Modules
{
    internal static class Helpers
    {
        /// <summary>
        /// Shows the crossbow model and hides the medigun.
        /// </summary>
        internal static void SwapToPrimary(CharacterBody body)
        {
            ShowWeapon(body, "CrossbowModel", "MedigunModel");
        }

        /// <summary>
        /// Shows the medigun model and hides the crossbow.
        /// </summary>
        internal static void SwapToSecondary(CharacterBody body)
        {
            ShowWeapon(body, "MedigunModel", "CrossbowModel");
        }

        private static void ShowWeapon(CharacterBody body, string shownChild, string hiddenChild)
        {
            ChildLocator childLocator = body.modelLocator.modelTransform.GetComponent<ChildLocator>();
            childLocator.FindChildGameObject(shownChild).SetActive(true);
            childLocator.FindChildGameObject(hiddenChild).SetActive(false);
        }
    }
}
