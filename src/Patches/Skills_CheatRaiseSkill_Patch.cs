/*
 * Takes over the single-skill cheat command when the value is negative or the skill is already
 * negative, which vanilla would otherwise reject with its 0..100 guard. Empty names, "all",
 * unknown names and purely non-negative changes go to vanilla. A name is matched
 * case-insensitively against the enum names. On a match the level is shifted and clamped, progress
 * is cleared, skills are rebalanced under the skill cap, and feedback is optionally shown.
 */
using TalsaRix.Core;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "CheatRaiseSkill", new[] { typeof(string), typeof(float), typeof(bool) })]
    internal static class Skills_CheatRaiseSkill_Patch
    {
        // Cached once because Enum.GetValues allocates a new array on every call.
        private static readonly Skills.SkillType[] SkillTypes = (Skills.SkillType[])System.Enum.GetValues(typeof(Skills.SkillType));

        [HarmonyPrefix]
        private static bool Prefix(Skills __instance, string name, float value, bool showMessage)
        {
            if (!Launch.IsEnabled || string.IsNullOrEmpty(name) || name.Equals("all", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            for (int i = 0; i < SkillTypes.Length; i++)
            {
                Skills.SkillType skillType = SkillTypes[i];
                // All and None are not real skills, so a name matching them is never handled here.
                if (skillType == Skills.SkillType.All || skillType == Skills.SkillType.None ||
                    !skillType.ToString().Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                Skills.Skill skill = __instance.GetSkill(skillType);
                // A skill that is missing or has no definition is left for vanilla to handle.
                if (skill == null || skill.m_info == null)
                {
                    return true;
                }

                // Non-negative levels are handled by vanilla code; this patch owns
                // every negative-value or negative-current-level cheat command.
                if (value >= 0f && skill.m_level >= 0f)
                {
                    return true;
                }

                float before = skill.m_level;
                // Example: level 5 with value -20 becomes -15, provided ClampRawLevel leaves it
                // unchanged.
                skill.m_level = NegativeSkillMath.ClampRawLevel(skill.m_level + value);
                // Clears the progress toward the next level so it does not carry over into the new
                // level.
                skill.m_accumulator = 0f;

                // Rebalance only when vanilla total-skill-cap mode is active and
                // the skill has actually gained value.
                if (__instance.m_useSkillCap && skill.m_level > before)
                {
                    __instance.RebalanceSkills(skillType);
                }

                if (showMessage)
                {
                    Player player = __instance.m_player;
                    if (player != null)
                    {
                        // The on-screen message uses the floored level, while the console line
                        // below prints it with three decimals.
                        player.Message(MessageHud.MessageType.TopLeft,
                            "Skill changed " + skillType + ": " + Mathf.FloorToInt(skill.m_level),
                            0, skill.m_info.m_icon);
                    }
                    if (Console.instance != null)
                    {
                        Console.instance.Print("Skill " + skillType + " = " + skill.m_level.ToString("0.###"));
                    }
                }

                return false; // Do not let vanilla reject it with the 0..100 guard.
            }

            // No enum name matched, so vanilla handles the command.
            return true;
        }
    }
}
