using TF2MedicMod.Modules;
using EntityStates;

namespace TF2MedicMod.SkillStates.BaseStates
{
    public class ExampleDelayedSkillState : BaseTimedSkillState
    {
        /// <summary>
        /// Scaled by attack speed through InitDurationValues.
        /// </summary>
        public static float SkillBaseDuration = 1.5f; //duration of input lock thing
        public static float SkillStartTime = 0.2f; //Time skill takes to actually activate, this is used for things like animation or charging

        public override void OnEnter()
        {
            base.OnEnter();
            InitDurationValues(SkillBaseDuration, SkillStartTime, 1f);
        }
        protected override void OnCastEnter()
        {
        }
    }
}
