using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills.Skill), "Raise", new[] { typeof(float) })]
    internal static class Skill_Raise_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static bool Prefix(Skills.Skill __instance, float factor, ref bool __result)
        {
            // Only negative levels are taken over; level 0 and above keep the original
            // progression.
            if (!Launch.IsEnabled || __instance.m_level >= 0f)
            {
                return true;
            }

            // Protect against save data or another mod having pushed the value
            // beyond the intended band.
            __instance.m_level = NegativeSkillMath.ClampRawLevel(__instance.m_level);

            if (__instance.m_info == null)
            {
                __result = false;
                Launch.LogWarning("Prevented negative skill Raise() because SkillDef is missing.");
                return false;
            }

            // Same gain formula as the original, including the global gain rate, but checked
            // against the negative-band requirement.
            __instance.m_accumulator += __instance.m_info.m_increseStep * factor * Game.m_skillGainRate;
            float nextRequirement = NegativeSkillMath.GetNegativeNextLevelRequirement(__instance.m_level);
            if (__instance.m_accumulator < nextRequirement)
            {
                __result = false;
            }
            else
            {
                // A level like -0.4 plus 1 would pass zero, so it stops at exactly 0 and the
                // original code takes over from there.
                float nextLevel = __instance.m_level + 1f;
                __instance.m_level = nextLevel > 0f
                    ? 0f
                    : NegativeSkillMath.ClampRawLevel(nextLevel);

                // Preserve vanilla semantics: returning true tells the caller
                // that the skill has leveled up. Unlike vanilla, we never carry
                // any positive remainder into the negative range.
                __instance.m_accumulator = 0f;
                __result = true;
            }

            return false;
        }
    }
}
