using RoR2;
using System.Collections.Generic;
using UnityEngine;

namespace TF2MedicMod.Modules
{
    internal static class Prefabs
    {
        /// <summary>
        /// A HitBox on each transform, grouped in one HitBoxGroup named hitboxName on the prefab.
        /// </summary>
        internal static void SetupHitbox(GameObject prefab, string hitboxName, params Transform[] hitboxTransforms)
        {
            HitBoxGroup hitBoxGroup = prefab.AddComponent<HitBoxGroup>();
            List<HitBox> hitBoxes = new List<HitBox>();

            foreach (Transform i in hitboxTransforms)
            {
                hitBoxes.Add(i.gameObject.AddComponent<HitBox>());
            }

            hitBoxGroup.hitBoxes = hitBoxes.ToArray();
            hitBoxGroup.groupName = hitboxName;
        }
    }
}
