using UnityEngine;

namespace TF2MedicMod.Modules
{
    internal static class Materials
    {
        /// <summary>
        /// Puts the material on the game's standard shader.
        /// </summary>
        internal static Material SetHopooMaterial(Material tempMat)
        {
            tempMat.shader = Assets.hotpoo;
            return tempMat;
        }
    }
}
