/*
 * For negative levels, computes the progress fraction as accumulator divided by
 * NegativeSkillMath's next-level requirement, clamped to 0..1, and skips vanilla.
 */
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills.Skill), "GetLevelPercentage")]
    internal static class Skill_GetLevelPercentage_Patch
    {
        [HarmonyPrefix]
        private static bool Prefix(Skills.Skill __instance, ref float __result)
        {
            if (!Launch.IsEnabled || __instance.m_level >= 0f)
            {
                return true;
            }

            float nextRequirement = NegativeSkillMath.GetNegativeNextLevelRequirement(__instance.m_level);
            // A requirement of zero or less yields 0 instead of dividing; for example, accumulator
            // 5 over requirement 20 gives 0.25.
            __result = nextRequirement <= 0f ? 0f : UnityEngine.Mathf.Clamp01(__instance.m_accumulator / nextRequirement);
            return false;
        }
    }
}
