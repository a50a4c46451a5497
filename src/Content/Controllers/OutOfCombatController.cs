/*
 * Steps a character through three out-of-combat heal buffs (light, medium and heavy), one step per
 * 7 seconds of physics time, and holds at heavy. ResetBuff drops medium or heavy back to light and
 * restarts the count, so the next step comes a full 7 seconds later. Buffs are swapped through
 * NetworkingHelpers by setting the old buff's count to 0 and the new one's to 1.
 */
using UnityEngine;
using RoR2;
using RoR2.Projectile;
using R2API;
using UnityEngine.Networking;
using R2API.Networking.Interfaces;
using R2API.Networking;
using EntityStates;
using TF2MedicMod.Modules;

namespace TF2MedicMod.Content.Controllers
{
    [RequireComponent(typeof(CharacterBody))]
    public class OutOfCombatController : MonoBehaviour
    {
        private CharacterBody mybody;
        private float buffStopwatch;
        private float noDamageRequirement;

        // Start is called before the first frame update
        void Start()
        {
            this.mybody = base.GetComponent<CharacterBody>();
            // Seconds between steps. After a reset at 2 s, light becomes medium at 9 s and heavy
            // at 16 s, unless another reset comes first.
            this.noDamageRequirement = 7f;
            // Light is granted only when none of the three tiers is present, so a body that
            // already carries a tier keeps it.
            if (this.mybody && !mybody.HasBuff(Buffs.lightCombatHealBuff) && !mybody.HasBuff(Buffs.mediumCombatHealBuff) && !mybody.HasBuff(Buffs.heavyCombatHealBuff)) //A "hack" so the stuff doesnt miss states
			{
                NetworkingHelpers.ApplyBuff(this.mybody, Buffs.lightCombatHealBuff.buffIndex, 1, -1f);
            }
            buffStopwatch = 0f;
        }

        private void FixedUpdate()
        {
            this.buffStopwatch += Time.fixedDeltaTime;

            // The stopwatch restarts on every step, even at heavy, where UpgradeBuff changes
            // nothing.
            if (this.buffStopwatch >= this.noDamageRequirement)
			{
                this.buffStopwatch = 0f;
                UpgradeBuff();
            }
        }

        private void UpgradeBuff()
		{
            if (mybody)
			{
                if (mybody.HasBuff(Buffs.lightCombatHealBuff))
				{
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.lightCombatHealBuff.buffIndex, 0, -1f);
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.mediumCombatHealBuff.buffIndex, 1, -1f);
                }
                else if (mybody.HasBuff(Buffs.mediumCombatHealBuff))
                {
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.mediumCombatHealBuff.buffIndex, 0, -1f);
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.heavyCombatHealBuff.buffIndex, 1, -1f);
                }
            }
		}
        public void ResetBuff()
        {
            buffStopwatch = 0f;

            if (mybody)
            {
                // With light or no tier buff present, only the timer restarts.
                if (mybody.HasBuff(Buffs.mediumCombatHealBuff))
                {
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.mediumCombatHealBuff.buffIndex, 0, -1f);
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.lightCombatHealBuff.buffIndex, 1, -1f);
                }
                else if (mybody.HasBuff(Buffs.heavyCombatHealBuff))
                {
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.heavyCombatHealBuff.buffIndex, 0, -1f);
                    NetworkingHelpers.ApplyBuff(mybody, Buffs.lightCombatHealBuff.buffIndex, 1, -1f);
                }
            }
        }
    }
}
