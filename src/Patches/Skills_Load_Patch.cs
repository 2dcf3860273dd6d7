/*
 * After a load, every skill level is clamped through NegativeSkillMath.ClampRawLevel. The save
 * prefix reuses the same routine before writing. With Diagnostics on, each actual change is logged
 * with its source label.
 */
using TalsaRix.Core;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "Load", new[] { typeof(ZPackage) })]
    internal static class Skills_Load_Patch
    {
        [HarmonyPostfix]
        [HarmonyPriority(Priority.Last)]
        private static void Postfix(Skills __instance)
        {
            ClampAll(__instance, "load");
        }

        // Internal so the save patch can call it; source only changes the log text.
        internal static void ClampAll(Skills skills, string source)
        {
            if (!Launch.IsEnabled || skills == null || skills.m_skillData == null)
            {
                return;
            }

            foreach (Skills.Skill skill in skills.m_skillData.Values)
            {
                if (skill == null)
                {
                    continue;
                }

                float original = skill.m_level;
                // Only the level is clamped; the accumulator is left as it was.
                skill.m_level = NegativeSkillMath.ClampRawLevel(original);
                if (Launch.Settings.Diagnostics.Value && !Mathf.Approximately(original, skill.m_level))
                {
                    Launch.LogInfo("Clamped skill " + (skill.m_info == null ? "<unknown>" : skill.m_info.m_skill.ToString()) +
                                   " from " + original + " to " + skill.m_level + " during " + source + ".");
                }
            }
        }
    }
}
