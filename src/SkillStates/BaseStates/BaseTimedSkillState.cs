using EntityStates;

namespace TF2MedicMod.SkillStates.BaseStates
{
    /// <summary>
    /// A skill state of fixed length: OnCastEnter runs at the cast start, and the state returns to
    /// main at its end. Both scale with attack speed.
    /// </summary>
    public class BaseTimedSkillState : BaseSkillState
    {
        protected float duration;
        protected float castStartTime;
        protected float castEndTime;
        protected bool hasFired;

        protected void InitDurationValues(float baseDuration, float baseCastStartTime, float baseCastEndTime = 1f)
        {
            duration = baseDuration / attackSpeedStat;
            castStartTime = baseCastStartTime * duration;
            castEndTime = baseCastEndTime * duration;
        }

        protected virtual void OnCastEnter()
        {
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!hasFired && fixedAge >= castStartTime)
            {
                hasFired = true;
                OnCastEnter();
            }

            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
