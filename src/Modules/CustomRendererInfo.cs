/*
 * Plain data holder naming a child, its optional material and two flags that default to false.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace TF2MedicMod.Modules
{
    public class CustomRendererInfo
    {
        public string childName;
        public Material material = null;

        public bool dontHotpoo = false;
        public bool ignoreOverlays = false;
    }
}
