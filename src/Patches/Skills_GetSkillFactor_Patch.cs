/*
 * Replaces the skill factor calculation. None gives 0. Non-negative levels give level divided by
 * MaximumSkillLevel, clamped to 0..1. Negative levels go through NegativeSkillMath.ToSignedFactor.
 */
using TalsaRix.Core;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "GetSkillFactor", new[] { typeof(Skills.SkillType) })]
    internal static class Skills_GetSkillFactor_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static bool Prefix(Skills __instance, Skills.SkillType skillType, ref float __result)
        {
            if (!Launch.IsEnabled)
            {
                return true; // vanilla
            }

            if (skillType == Skills.SkillType.None)
            {
                __result = 0f;
                return false;
            }

            // The clamp means a level above MaximumSkillLevel still yields exactly 1.
            float level = __instance.GetSkillLevel(skillType);
            // Non-negative skills keep the original vanilla semantics. Only
            // negative skills receive the signed 100-point extension.
            __result = level >= 0f ? Mathf.Clamp01(level / NegativeSkillMath.MaximumSkillLevel) : NegativeSkillMath.ToSignedFactor(level);
            return false;
        }
    }
}
