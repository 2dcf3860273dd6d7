/*
 * When the skill cap is in use and PreventNegativeSkillCapCredit is on, totals only the positive
 * part of each level, so a negative skill counts as zero toward the cap.
 */
using TalsaRix.Core;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "GetTotalSkill")]
    internal static class Skills_GetTotalSkill_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static bool Prefix(Skills __instance, ref float __result)
        {
            if (!Launch.IsEnabled || !Launch.Settings.PreventNegativeSkillCapCredit.Value)
            {
                return true;
            }

            if (!__instance.m_useSkillCap)
            {
                return true;
            }

            // A missing skill dictionary reports a total of 0 instead of throwing.
            if (__instance.m_skillData == null)
            {
                __result = 0f;
                return false;
            }

            float total = 0f;
            foreach (Skills.Skill skill in __instance.m_skillData.Values)
            {
                // A deeply negative skill must not subtract capacity used by positive skills.
                if (skill != null)
                {
                    // Example: levels 40 and -30 total 40, not 10.
                    total += Mathf.Max(0f, skill.m_level);
                }
            }
            __result = total;
            return false;
        }
    }
}
