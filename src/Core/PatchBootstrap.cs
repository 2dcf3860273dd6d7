/*
 * Applies every Harmony patch class listed in PatchTypes and treats any failure as fatal. Each
 * class is patched on its own inside a try block, so a failing class is logged and the loop still
 * tries the rest. Only after the loop does the method throw, reporting how many classes failed.
 * The returned number counts classes that patched without error.
 */
using System;
using System.Collections.Generic;
using TalsaRix.Patches;
using HarmonyLib;

namespace TalsaRix.Core
{
    internal static class PatchBootstrap
    {
        /// <summary>
        /// Throws on a null harmony; when it throws after the loop, classes that already patched
        /// are not undone here.
        /// </summary>
        internal static int Apply(Harmony harmony)
        {
            if (harmony == null)
            {
                throw new ArgumentNullException(nameof(harmony));
            }

            List<string>? failures = null;
            var applied = 0;
            for (var i = 0; i < PatchTypes.Length; i++)
            {
                var patchType = PatchTypes[i];
                try
                {
                    harmony.CreateClassProcessor(patchType).Patch();
                    applied++;
                }
                catch (Exception exception)
                {
                    // The list is created only on the first failure, so a null list after the loop
                    // means every class applied.
                    failures ??= new List<string>();
                    var failure = patchType.FullName + ": " + exception.GetType().Name + " - " + exception.Message;
                    failures.Add(failure);
                    Launch.LogWarning("Harmony patch failed: " + failure);
                }
            }

            if (failures != null)
            {
                throw new InvalidOperationException("TalsaRix refused to run with a partial Harmony patch set. Failed " + failures.Count + " of " + PatchTypes.Length + " patch classes. See previous log entries.");
            }

            return applied;
        }

        /// <summary>
        /// Apply patches in this order, and a patch class not listed here is never applied by it.
        /// </summary>
        private static readonly Type[] PatchTypes =
        {
            typeof(Skills_GetSkillFactor_Patch),
            typeof(Skill_Raise_Patch),
            typeof(Skill_GetLevelPercentage_Patch),
            typeof(Skills_Load_Patch),
            typeof(Skills_Save_Patch),
            typeof(Skills_LowerAllSkills_Patch),
            typeof(Skills_GetTotalSkill_Patch),
            typeof(Skills_CheatRaiseSkill_Patch),
            typeof(Skills_GetRandomSkillRange_Patch),
            typeof(Skills_GetRandomSkillFactor_Patch),
            typeof(Player_CheckRun_Patch),
            typeof(Player_OnSwimming_Patch),
            typeof(Player_GetDodgeStaminaUse_Patch),
            typeof(Player_OnSneaking_Patch),
            typeof(Player_UpdateStealth_Patch),
            typeof(Humanoid_GetAttackDrawPercentage_Patch),
            typeof(ItemData_GetWeaponLoadingTime_Patch),
            typeof(Sadle_UpdateRiding_Patch),
            typeof(FishingFloat_FixedUpdate_Patch),
            typeof(Piece_Awake_Patch),
            typeof(Piece_OnPlaced_Patch),
            typeof(Attack_DoMeleeAttack_Patch),
            typeof(Attack_FireProjectileBurst_Patch),
            typeof(SpawnAbility_Setup_BloodMagic_Patch),
            typeof(SE_Shield_SetLevel_BloodMagic_Patch),
            typeof(SkillsDialog_Setup_Patch)
        };
    }
}
