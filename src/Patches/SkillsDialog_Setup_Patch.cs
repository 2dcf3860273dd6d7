/*
 * After vanilla builds the skills dialog, rewrites the level text of each negative skill row to
 * show its signed level. Rows are matched to skills by index in GetSkillList, so the dialog
 * elements must be in the same order as that list.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(SkillsDialog), "Setup", new[] { typeof(Player) })]
    internal static class SkillsDialog_Setup_Patch
    {
        // Runs as late as possible among postfixes, so this text is the last one written.
        [HarmonyPostfix]
        [HarmonyPriority(Priority.Last)]
        private static void Postfix(SkillsDialog __instance, Player player)
        {
            if (!Launch.IsEnabled || __instance == null || player == null)
            {
                return;
            }

            Skills skills = player.GetSkills();
            if (skills == null)
            {
                return;
            }

            List<Skills.Skill> list = skills.GetSkillList();
            // Walking only the shorter of the two lists avoids an index error if the counts
            // differ.
            int count = Mathf.Min(list.Count, __instance.m_elements.Count);
            for (int i = 0; i < count; i++)
            {
                Skills.Skill skill = list[i];
                // Rows for non-negative skills keep the text vanilla wrote.
                if (skill == null || skill.m_level >= 0f)
                {
                    continue;
                }

                GameObject element = __instance.m_elements[i];
                if (element == null)
                {
                    continue;
                }

                Transform textTransform = Utils.FindChild(element.transform, "leveltext");
                if (textTransform == null)
                {
                    continue;
                }

                TMPro.TMP_Text text = textTransform.GetComponent<TMPro.TMP_Text>();
                if (text != null)
                {
                    // FloorToInt rounds toward negative infinity, so a level of -3.4 is shown as
                    // -4.
                    text.text = Mathf.FloorToInt(skill.m_level).ToString();
                }
            }
        }
    }
}
