/*
 * Base state for using uber. On entry it gives the body isUberingBuff for 1.5 s and clears the
 * stopwatch. On its first fixed tick it returns to the main state, and any interrupt priority may
 * cut it short.
 */
using EntityStates;
using R2API.Networking;
using RoR2;
using TF2MedicMod.Content.Controllers;
using TF2MedicMod.Modules;
using UnityEngine;
using UnityEngine.Networking;

namespace TF2MedicMod.SkillStates.BaseStates
{
    public class BaseUseUber : BaseSkillState
    {
		public int stocksPerTick;
		public BuffDef isUberingBuff;
		public BuffDef uberBuff;

		private float stopwatch;
		public float tickInterval;

		public override void OnEnter()
        {
            base.OnEnter();
			NetworkingHelpers.ApplyBuff(base.characterBody, isUberingBuff.buffIndex, 1, 1.5f);
			stopwatch = 0;
		}

        public override void FixedUpdate()
        {
			base.FixedUpdate();
			outer.SetNextStateToMain();

		}


        public override void OnExit()
        {
			base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Any;
        }

	}
}
