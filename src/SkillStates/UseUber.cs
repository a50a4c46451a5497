using TF2MedicMod.Modules;
using TF2MedicMod.SkillStates.BaseStates;

namespace TF2MedicMod.SkillStates
{
    /// <summary>
    /// Medic's special: a BaseUseUber with the plug-in's ubering and uber buffs.
    /// </summary>
    public class UseUber : BaseUseUber
    {
        public override void OnEnter()
        {
            isUberingBuff = Buffs.isUberingBuff;
            uberBuff = Buffs.uberBuff;
            base.OnEnter();
        }
    }
}
