/*
 * Hands Humanoid.GetAttackDrawPercentage to TranspilerHelpers.ReplaceLerp, which is told, under
 * this class's name, to find exactly one Mathf.Lerp call in it.
 */
using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Humanoid), "GetAttackDrawPercentage")]
    internal static class Humanoid_GetAttackDrawPercentage_Patch
    {
        // Negative Bows makes the draw take longer than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Humanoid_GetAttackDrawPercentage_Patch), 1);
    }
}
