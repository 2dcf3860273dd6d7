/*
 * Replaces vanilla death skill loss when DeathCanCrossZero is on and the factor is positive,
 * letting levels fall below zero. For each skill, the level is clamped first, the loss comes from
 * NegativeSkillMath.GetDeathLoss, the result is clamped again and the accumulator is cleared.
 * Afterwards the player gets the vanilla lowered message, and an open skills dialog is rebuilt
 * with SkillsDialog.Setup, which also runs the dialog postfix that relabels negative rows. A
 * summary log line follows.
 */
using TalsaRix.Core;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "LowerAllSkills", new[] { typeof(float) })]
    internal static class Skills_LowerAllSkills_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static bool Prefix(Skills __instance, float factor)
        {
            if (!Launch.IsEnabled || !Launch.Settings.DeathCanCrossZero.Value || factor <= 0f)
            {
                return true; // original behavior: positive skills still cannot be negative
            }

            // Without skill data, vanilla runs instead.
            if (__instance.m_skillData == null)
            {
                return true;
            }

            int changed = 0;
            int negative = 0;
            foreach (Skills.Skill skill in __instance.m_skillData.Values)
            {
                if (skill == null)
                {
                    continue;
                }

                // Clamping first means GetDeathLoss always sees an in-range level, even from bad
                // data.
                float before = NegativeSkillMath.ClampRawLevel(skill.m_level);
                float loss = NegativeSkillMath.GetDeathLoss(before, factor);
                // Example: before 10 with loss 15 gives -5, provided ClampRawLevel leaves it
                // unchanged.
                float after = NegativeSkillMath.ClampRawLevel(before - loss);

                skill.m_level = after;
                // Progress toward the next level is dropped for every skill, changed or not.
                skill.m_accumulator = 0f;

                // Approximately keeps float noise from counting as a change.
                if (!Mathf.Approximately(before, after))
                {
                    changed++;
                }
                if (after < 0f)
                {
                    negative++;
                }

                if (Launch.Settings.Diagnostics.Value && !Mathf.Approximately(before, after))
                {
                    string name = skill.m_info == null ? "<unknown>" : skill.m_info.m_skill.ToString();
                    Launch.LogInfo("Death skill loss: " + name + " " + before.ToString("0.###") + " -> " + after.ToString("0.###") +
                                   " (loss " + loss.ToString("0.###") + ").");
                }
            }

            Player player = __instance.m_player;
            if (player != null)
            {
                player.Message(MessageHud.MessageType.TopLeft, "$msg_skills_lowered", 0, null);
                // The Skills UI may be open when the player respawns/dies. The original method
                // changed the data model but not the already-built element texts until the UI
                // was reopened. Refresh the live dialog when it exists.
                RefreshSkillsDialogIfOpen(player);
            }

            // Written on every handled death regardless of Diagnostics.
            Launch.LogInfo("Applied hard-death skill loss: factor=" + factor.ToString("0.###") +
                           ", minimumNegativeLoss=" + Launch.Settings.MinimumNegativeDeathLoss.Value.ToString("0.###") +
                           ", changedSkills=" + changed + ", negativeSkills=" + negative + ".");
            // Skipping vanilla prevents a second loss from being applied on top of this one.
            return false;
        }

        private static void RefreshSkillsDialogIfOpen(Player player)
        {
            try
            {
                // Nothing to refresh when the inventory GUI or its skills dialog does not exist.
                if (InventoryGui.instance == null || InventoryGui.instance.m_skillsDialog == null)
                {
                    return;
                }

                SkillsDialog dialog = InventoryGui.instance.m_skillsDialog;
                // Rebuilt only when the dialog is visible; a closed dialog is set up again when it
                // is next opened.
                if (dialog.gameObject.activeInHierarchy)
                {
                    dialog.Setup(player);
                }
            }
            catch (System.Exception exception)
            {
                // Errors are swallowed, and logged only with Diagnostics on, so a UI failure
                // cannot abort death handling.
                if (Launch.Settings.Diagnostics.Value)
                {
                    Launch.LogWarning("Could not refresh the open Skills dialog after skill loss: " + exception.Message);
                }
            }
        }
    }
}
